/*
 * Routes each parsed incoming line to a handler chosen by its command string, then may write a
 * timing log line. HandleMessage compares the command against a fixed sequence of strings, and
 * only the first match runs. Three of the handlers turn the message into a typed payload and raise
 * one of the three private events. Each of these returns at once when no subscriber is attached.
 * Timing is logged afterward, whether or not any command matched.
 */
using System;
using System.Runtime.CompilerServices;

public partial class PageCache : IrcClientBase
{
    /// <summary>
    /// Backing delegates for the events. Each raise method checks its delegate for null first, so
    /// no payload is built when nothing listens.
    /// </summary>
    private EventHandler<MessageEventArgs4>? stateChanged;
    private EventHandler<MessageEventArgs3>? dataReceived;
    private EventHandler<ErrorEventArgs2>? errorRaised;

    /// <summary>
    /// Compared with the sender's UserName to set IsOwnChannel on state-change snapshots.
    /// </summary>
    public static readonly string ChannelName;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void HandleMessage(CacheOptions b)
    {
        // The command is read once and tested in order. A command matching none of the strings
        // runs no handler but still reaches the timing step below.
        var command = b.Command;

        if (AreEqual(command, Module.o<string>(-350282631)))
        {
            HandleNotice(b);
        }
        else if (AreEqual(command, Module.s<string>(1113882129)))
        {
            RunReloadAsync(b);
        }
        else if (AreEqual(command, Module.p<string>(-280220227)))
        {
            TrackViewer(b);
        }
        else if (AreEqual(command, Module.s<string>(1211624289)))
        {
            RaiseDataReceived(b);
        }
        else if (AreEqual(command, Module.o<string>(1972056906)))
        {
            RaiseItemEvents(b);
        }
        else if (AreEqual(command, Module.o<string>(123911852)))
        {
            HandleUserState(b);
        }
        else if (AreEqual(command, Module.q<string>(621262332)))
        {
            RaiseErrorRaised(b);
        }
        else if (AreEqual(command, Module.o<string>(-325386090)))
        {
            HandleClearChat(b);
        }
        else if (AreEqual(command, Module.o<string>(1572552046)))
        {
            MergeValues(b);
        }
        else if (AreEqual(command, Module.s<string>(-173315186)))
        {
            // This is the only branch that does not pass the message on.
            CloseConnection();
        }
        else if (AreEqual(command, Module.s<string>(-75573026)))
        {
            RaiseStateChanged(b);
        }
        else if (AreEqual(command, Module.o<string>(1197943727)))
        {
            RunLoadAsync(b);
        }
        else if (AreEqual(command, Module.o<string>(-749787491)))
        {
            StartDispatch(b);
        }
        else if (AreEqual(command, Module.p<string>(352790515)))
        {
            ApplyRequestValues(b);
        }
        else if (AreEqual(command, Module.o<string>(523416712)))
        {
            PeekPageKey(b);
        }

        // Logging needs both a non-default SentAt and IsSendingAllowed. The elapsed time is
        // measured from ReceivedAt: a message received 40 ms before GetNow() gives a
        // TotalMilliseconds of 40 for the formatted text.
        if (b.SentAt != default(DateTime) && IsSendingAllowed)
        {
            TimeSpan duration = GetNow() - b.ReceivedAt;
            string durationText = FormatText(Module.p<string>(-1015340581), duration.TotalMilliseconds);
            // The log line is written only when this tag exists. Without it the measured duration
            // is discarded.
            if (b.Tags.TryGetValue(Module.q<string>(1778650957), out var tagValue))
            {
                WriteLog(IrcClientBase.Log, JoinParts(new string[]
                {
                    Module.p<string>(570597578),
                    Username,
                    Module.r<string>(-560546161),
                    tagValue,
                    durationText,
                    Module.s<string>(-606690537)
                }));
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseStateChanged(CacheOptions b)
    {
        if (stateChanged is null)
        {
            return;
        }

        // TryGetValue leaves login null when the tag is absent, so the snapshot is still raised
        // with a null Login.
        b.Tags.TryGetValue(Module.o<string>(-500822081), out var login);
        // IsPrivileged is true for either moderators or broadcasters. IsOwnChannel is true only
        // when UserName matches ChannelName under AreEqual.
        var tmessage = new PageSnapshot
        {
            Timestamp = b.Timestamp,
            Login = login,
            UserName = b.UserName,
            DisplayName = b.DisplayName,
            UserId = b.UserId,
            IsPrivileged = b.IsModerator || b.IsBroadcaster,
            Text = b.Text,
            Color = b.Color,
            Badges = b.Badges,
            Emotes = b.Emotes,
            MessageId = b.MessageId,
            IsSubscriber = b.IsSubscriber,
            IsVip = b.IsVip,
            IsOwnChannel = AreEqual(b.UserName, ChannelName),
            IsFirstMessage = b.IsFirstMessage,
            ReplyParent = b.ReplyParent,
            IsTurbo = b.IsTurbo,
            HasBits = b.HasBits,
            Bits = b.Bits,
            RoomId = b.RoomId,
            IsHighlighted = b.IsHighlighted,
            ChannelId = b.ChannelId,
            RawLine = b.RawLine
        };
        var sender = new MessageEventArgs4(tmessage);
        // The delegate runs synchronously inside HandleMessage, so any exception from a subscriber
        // propagates back through the dispatch. The timing log is then skipped.
        stateChanged.Invoke(this, sender);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseDataReceived(CacheOptions b)
    {
        if (dataReceived is null)
        {
            return;
        }

        // As with state changes, a missing tag gives a null Login rather than skipping the event.
        b.Tags.TryGetValue(Module.o<string>(-2049048439), out var login);
        var cheerEvent = new CheerMessage
        {
            Login = login,
            UserName = b.UserName,
            DisplayName = b.DisplayName,
            Text = b.Text,
            Emotes = b.Emotes,
            Bits = b.Bits,
            IsHighlighted = b.IsHighlighted
        };
        var tevent = new MessageEventArgs3(cheerEvent);
        dataReceived.Invoke(this, tevent);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseErrorRaised(CacheOptions b)
    {
        if (errorRaised is null)
        {
            return;
        }
        // Unlike the login lookups, both tags are read with the indexer, so this handler expects
        // them to be present.
        var months = ParseNumber(b.Tags[Module.s<string>(1491922031)]);
        var plan = b.Tags[Module.q<string>(-473503754)];
        var tsub = new ErrorEventArgs2
        {
            UserName = b.UserName,
            DisplayName = b.DisplayName,
            Text = b.Text,
            Months = months,
            Plan = plan,
            RawLine = b.RawLine
        };
        // The payload is itself the event argument and is passed straight to subscribers.
        errorRaised.Invoke(this, tsub);
    }
}
