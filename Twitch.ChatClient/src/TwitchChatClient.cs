/*
 * Exposes a set of public events whose handler lists live in private delegate fields, together
 * with the chat user the client holds. Every add and remove accessor reads a snapshot of its
 * field, builds a new delegate from it with CombineDelegates2 or RemoveDelegate2, and publishes
 * the result with Interlocked.CompareExchange, retrying until no other thread changed the field in
 * between. Subscribing and unsubscribing therefore take no lock and may run on several threads at
 * once. Domain derives a name from User through GetUserName on every read.
 */
using System;
using Twitch.ChatClient;
using System.Collections.Generic;
using System.Threading;
using Twitch.Common.Models;

public partial class TwitchChatClient : TwitchChatClientBase
{
    /// <summary>
    /// Backing store for User; only the private setter writes it, so code outside this class can
    /// read the user but not replace it.
    /// </summary>
    private TwitchUser _user;

    /// <summary>
    /// Backing delegate for Connected; the accessors only ever swap in a whole new value, so a
    /// caller that copies the field once sees one consistent handler list.
    /// </summary>
    private EventHandler<MessageEventArgs2> _connected;
    private EventHandler<DisconnectEventArgs> _disconnected;
    private EventHandler<ViewerStatus> _messageReceived2;
    private EventHandler<RawMessageEventArgs> _userJoined;
    private EventHandler<GiftSubscriptionInfo> _userLeft;
    private EventHandler<SubscriptionGift> _modeChanged;
    private EventHandler<ResubscriptionInfo> _channelUpdated;
    private EventHandler<SubscriptionMessage> _errorOccurred;
    private EventHandler<PlainNotice> _reconnected;
    /// <summary>
    /// _entryListHandler and _entryListHandler2 share one handler type but are separate fields, so
    /// a handler stored in one is not reached through the other.
    /// </summary>
    private EventHandler<List<ChatEntry>> _entryListHandler;
    private EventHandler<List<ChatEntry>> _entryListHandler2;
    private EventHandler<DelayInfo> _delayInfoReceived;
    private EventHandler<PlainAlert> _plainAlertReceived;
    private EventHandler<ReplyMessage> _replyReceived;
    /// <summary>
    /// Plain EventHandler, so its handlers receive EventArgs rather than a typed payload.
    /// </summary>
    private EventHandler _plainEventRaised;
    private EventHandler<SubscriptionMessage2> _subscriptionMessage2Received;
    private EventHandler<CharityDonation> _charityDonationReceived;
    private EventHandler<ChatMessage> _chatMessageReceived;

    public TwitchUser User
    {
        get
        {
            return _user;
        }
        // Private setter: only code inside this partial class can assign User.
        private set
        {
            _user = value;
        }
    }

    /// <summary>
    /// Not cached: each read calls GetUserName with whatever User holds at that moment, so the
    /// result follows any later assignment to User.
    /// </summary>
    private string Domain
    {
        get
        {
            return GetUserName(User);
        }
    }

    private bool _firstFlag;

    public event EventHandler<MessageEventArgs2> Connected
    {
        add
        {
            // The field is read once before the loop; later rounds reuse the value CompareExchange
            // hands back instead of reading the field again.
            EventHandler<MessageEventArgs2> current = _connected;
            EventHandler<MessageEventArgs2> original;
            do
            {
                // original is the expected value for this round; the swap below succeeds only if
                // the field still holds exactly this reference.
                original = current;
                // Built from the snapshot, not the live field, so if another thread has stored a
                // new list meanwhile, this combined value is stale and must not be written.
                var combined = (EventHandler<MessageEventArgs2>)CombineDelegates2(original, value);
                // CompareExchange stores combined only when _connected still refers to original,
                // and always returns the prior content. Trace: thread A snapshots S0 and builds
                // S1, thread B stores T first; A's exchange returns T, T differs from S0, so A
                // retries with original = T. The object casts in the loop test make this a
                // reference comparison, so only a swap that really took place ends the loop.
                current = Interlocked.CompareExchange(ref _connected, combined, original);
            }
            while ((object)current != (object)original);
        }
        remove
        {
            // Removal mirrors add: same snapshot, rebuild and compare-exchange retry, but the new
            // value comes from RemoveDelegate2.
            EventHandler<MessageEventArgs2> current = _connected;
            EventHandler<MessageEventArgs2> original;
            do
            {
                original = current;
                var reduced = (EventHandler<MessageEventArgs2>)RemoveDelegate2(original, value);
                // If another thread changed _connected after the snapshot, nothing is written and
                // the loop retries against the returned value, so a concurrent add is never lost
                // by this removal.
                current = Interlocked.CompareExchange(ref _connected, reduced, original);
            }
            while ((object)current != (object)original);
        }
    }

    private bool _secondFlag;

    public event EventHandler<DisconnectEventArgs> Disconnected
    {
        add
        {
            // Same retry pattern as Connected, applied to _disconnected with DisconnectEventArgs
            // handlers.
            EventHandler<DisconnectEventArgs> current = _disconnected;
            EventHandler<DisconnectEventArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<DisconnectEventArgs>)CombineDelegates2(original, value);
                current = Interlocked.CompareExchange(ref _disconnected, combined, original);
            }
            while ((object)current != (object)original);
        }
        remove
        {
            EventHandler<DisconnectEventArgs> current = _disconnected;
            EventHandler<DisconnectEventArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<DisconnectEventArgs>)RemoveDelegate2(original, value);
                // Retries until the reduced delegate replaces exactly the snapshot it was built
                // from.
                current = Interlocked.CompareExchange(ref _disconnected, reduced, original);
            }
            while ((object)current != (object)original);
        }
    }

    private bool _thirdFlag;

    public event EventHandler<ViewerStatus> MessageReceived2
    {
        add
        {
            // Accessor pair for MessageReceived2, whose handlers receive a ViewerStatus.
            EventHandler<ViewerStatus> current = _messageReceived2;
            EventHandler<ViewerStatus> original;
            do
            {
                original = current;
                var combined = (EventHandler<ViewerStatus>)CombineDelegates2(original, value);
                current = Interlocked.CompareExchange(ref _messageReceived2, combined, original);
            }
            while ((object)current != (object)original);
        }
        remove
        {
            EventHandler<ViewerStatus> current = _messageReceived2;
            EventHandler<ViewerStatus> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ViewerStatus>)RemoveDelegate2(original, value);
                current = Interlocked.CompareExchange(ref _messageReceived2, reduced, original);
            }
            while ((object)current != (object)original);
        }
    }

    private int _firstCounter;

    public event EventHandler<RawMessageEventArgs> UserJoined
    {
        add
        {
            // UserJoined handlers receive RawMessageEventArgs; the loop below guards _userJoined
            // the same way as the other fields.
            EventHandler<RawMessageEventArgs> current = _userJoined;
            EventHandler<RawMessageEventArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<RawMessageEventArgs>)CombineDelegates2(original, value);
                current = Interlocked.CompareExchange(ref _userJoined, combined, original);
            }
            while ((object)current != (object)original);
        }
        remove
        {
            EventHandler<RawMessageEventArgs> current = _userJoined;
            EventHandler<RawMessageEventArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<RawMessageEventArgs>)RemoveDelegate2(original, value);
                current = Interlocked.CompareExchange(ref _userJoined, reduced, original);
            }
            while ((object)current != (object)original);
        }
    }

    private int _secondCounter;

    public event EventHandler<GiftSubscriptionInfo> UserLeft
    {
        add
        {
            // UserLeft stores GiftSubscriptionInfo handlers in _userLeft.
            EventHandler<GiftSubscriptionInfo> current = _userLeft;
            EventHandler<GiftSubscriptionInfo> original;
            do
            {
                original = current;
                var combined = (EventHandler<GiftSubscriptionInfo>)CombineDelegates2(original, value);
                current = Interlocked.CompareExchange(ref _userLeft, combined, original);
            }
            while ((object)current != (object)original);
        }
        remove
        {
            EventHandler<GiftSubscriptionInfo> current = _userLeft;
            EventHandler<GiftSubscriptionInfo> original;
            do
            {
                original = current;
                var reduced = (EventHandler<GiftSubscriptionInfo>)RemoveDelegate2(original, value);
                current = Interlocked.CompareExchange(ref _userLeft, reduced, original);
            }
            while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Compile-time constant 50; _secondLimit holds the same number independently, so changing one
    /// leaves the other as it is.
    /// </summary>
    private const int _firstLimit = 50;

    public event EventHandler<SubscriptionGift> ModeChanged
    {
        add
        {
            // ModeChanged handlers receive a SubscriptionGift.
            EventHandler<SubscriptionGift> current = _modeChanged;
            EventHandler<SubscriptionGift> original;
            do
            {
                original = current;
                var combined = (EventHandler<SubscriptionGift>)CombineDelegates2(original, value);
                current = Interlocked.CompareExchange(ref _modeChanged, combined, original);
            }
            while ((object)current != (object)original);
        }
        remove
        {
            EventHandler<SubscriptionGift> current = _modeChanged;
            EventHandler<SubscriptionGift> original;
            do
            {
                original = current;
                var reduced = (EventHandler<SubscriptionGift>)RemoveDelegate2(original, value);
                current = Interlocked.CompareExchange(ref _modeChanged, reduced, original);
            }
            while ((object)current != (object)original);
        }
    }

    private const int _secondLimit = 50;

    public event EventHandler<ResubscriptionInfo> ChannelUpdated
    {
        add
        {
            // ChannelUpdated keeps ResubscriptionInfo handlers in _channelUpdated.
            EventHandler<ResubscriptionInfo> current = _channelUpdated;
            EventHandler<ResubscriptionInfo> original;
            do
            {
                original = current;
                var combined = (EventHandler<ResubscriptionInfo>)CombineDelegates2(original, value);
                current = Interlocked.CompareExchange(ref _channelUpdated, combined, original);
            }
            while ((object)current != (object)original);
        }
        remove
        {
            EventHandler<ResubscriptionInfo> current = _channelUpdated;
            EventHandler<ResubscriptionInfo> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ResubscriptionInfo>)RemoveDelegate2(original, value);
                current = Interlocked.CompareExchange(ref _channelUpdated, reduced, original);
            }
            while ((object)current != (object)original);
        }
    }

    public event EventHandler<SubscriptionMessage> ErrorOccurred
    {
        add
        {
            // ErrorOccurred handlers receive a SubscriptionMessage.
            EventHandler<SubscriptionMessage> current = _errorOccurred;
            EventHandler<SubscriptionMessage> original;
            do
            {
                original = current;
                var combined = (EventHandler<SubscriptionMessage>)CombineDelegates2(original, value);
                current = Interlocked.CompareExchange(ref _errorOccurred, combined, original);
            }
            while ((object)current != (object)original);
        }
        remove
        {
            EventHandler<SubscriptionMessage> current = _errorOccurred;
            EventHandler<SubscriptionMessage> original;
            do
            {
                original = current;
                var reduced = (EventHandler<SubscriptionMessage>)RemoveDelegate2(original, value);
                // A failed exchange leaves _errorOccurred untouched and hands back its current
                // value for the next round.
                current = Interlocked.CompareExchange(ref _errorOccurred, reduced, original);
            }
            while ((object)current != (object)original);
        }
    }

    public event EventHandler<PlainNotice> Reconnected
    {
        add
        {
            // Reconnected handlers receive a PlainNotice; the same snapshot and compare-exchange
            // loop applies.
            EventHandler<PlainNotice> current = _reconnected;
            EventHandler<PlainNotice> original;
            do
            {
                original = current;
                var combined = (EventHandler<PlainNotice>)CombineDelegates2(original, value);
                current = Interlocked.CompareExchange(ref _reconnected, combined, original);
            }
            while ((object)current != (object)original);
        }
        remove
        {
            EventHandler<PlainNotice> current = _reconnected;
            EventHandler<PlainNotice> original;
            do
            {
                original = current;
                var reduced = (EventHandler<PlainNotice>)RemoveDelegate2(original, value);
                // The loop ends only once the exchange has stored reduced over exactly the
                // snapshot it was built from.
                current = Interlocked.CompareExchange(ref _reconnected, reduced, original);
            }
            while ((object)current != (object)original);
        }
    }
}
