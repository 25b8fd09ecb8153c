/*
 * Holds the state of a chat client class: the current user, public events that each store their
 * subscribers in a private delegate field, further private handler fields with no public event,
 * three flags, two counters and two size limits. Every event's add and remove accessors change
 * their field without a lock. Each reads the field, builds a new delegate with CombineDelegates2
 * or RemoveDelegate2, and publishes it with Interlocked.CompareExchange. If another thread changed
 * the field in between, the accessor retries.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading;
using Twitch.Common.Models;

#endregion

public partial class ActivityReporter : TwitchChatClientBase
{
    /// <summary>
    /// Backing store for CurrentUser; the private setter means only this class can replace the
    /// user.
    /// </summary>
    private TwitchUser currentUserValue;

    public TwitchUser CurrentUser
    {
        get => currentUserValue;
        private set => currentUserValue = value;
    }

    /// <summary>
    /// This is recomputed through GetUserName on every read, so it follows any later change to
    /// CurrentUser instead of keeping an old login.
    /// </summary>
    private string CurrentUserLogin => GetUserName(CurrentUser);
    /// <summary>
    /// Subscriber list behind the Connected event. Use the event accessors rather than assigning
    /// this field, so that concurrent subscriptions are not lost.
    /// </summary>
    private EventHandler<SessionEventArgs> sessionChanged;

    public event EventHandler<SessionEventArgs> Connected
    {
        // CompareExchange writes combined only if the field still holds previous, and it returns
        // what it found. For example, thread A reads handler H1 and builds H1+A. Meanwhile thread
        // B stores H1+B. A's exchange then returns H1+B, which is not H1, so A loops and rebuilds
        // from H1+B to get H1+B+A.
        add { EventHandler<SessionEventArgs> previous, combined; var current = sessionChanged; do { previous = current; combined = (EventHandler<SessionEventArgs>)CombineDelegates2(previous, value); current = Interlocked.CompareExchange(ref sessionChanged, combined, previous); } while (current != previous); }
        // Removal uses the same retry loop, so an unsubscribe that races with another add or
        // remove still applies to the latest list.
        remove { EventHandler<SessionEventArgs> previous, remaining; var current = sessionChanged; do { previous = current; remaining = (EventHandler<SessionEventArgs>)RemoveDelegate2(previous, value); current = Interlocked.CompareExchange(ref sessionChanged, remaining, previous); } while (current != previous); }
    }

    /// <summary>
    /// Subscriber list behind the Disconnected event; it is updated through the same retry loop as
    /// Connected.
    /// </summary>
    private EventHandler<MessageEventArgs> statusChanged;

    public event EventHandler<MessageEventArgs> Disconnected
    {
        add { EventHandler<MessageEventArgs> previous, combined; var current = statusChanged; do { previous = current; combined = (EventHandler<MessageEventArgs>)CombineDelegates2(previous, value); current = Interlocked.CompareExchange(ref statusChanged, combined, previous); } while (current != previous); }
        remove { EventHandler<MessageEventArgs> previous, remaining; var current = statusChanged; do { previous = current; remaining = (EventHandler<MessageEventArgs>)RemoveDelegate2(previous, value); current = Interlocked.CompareExchange(ref statusChanged, remaining, previous); } while (current != previous); }
    }
    /// <summary>
    /// Subscriber list behind the MessageReceived3 event.
    /// </summary>
    private EventHandler<ErrorEventArgs> errorRaised;

    public event EventHandler<ErrorEventArgs> MessageReceived3
    {
        add { EventHandler<ErrorEventArgs> previous, combined; var current = errorRaised; do { previous = current; combined = (EventHandler<ErrorEventArgs>)CombineDelegates2(previous, value); current = Interlocked.CompareExchange(ref errorRaised, combined, previous); } while (current != previous); }
        remove { EventHandler<ErrorEventArgs> previous, remaining; var current = errorRaised; do { previous = current; remaining = (EventHandler<ErrorEventArgs>)RemoveDelegate2(previous, value); current = Interlocked.CompareExchange(ref errorRaised, remaining, previous); } while (current != previous); }
    }

    /// <summary>
    /// Subscriber list behind the UserJoined event.
    /// </summary>
    private EventHandler<UserJoinedEventArgs> userJoinedHandler;

    public event EventHandler<UserJoinedEventArgs> UserJoined
    {
        add { EventHandler<UserJoinedEventArgs> previous, combined; var current = userJoinedHandler; do { previous = current; combined = (EventHandler<UserJoinedEventArgs>)CombineDelegates2(previous, value); current = Interlocked.CompareExchange(ref userJoinedHandler, combined, previous); } while (current != previous); }
        remove { EventHandler<UserJoinedEventArgs> previous, remaining; var current = userJoinedHandler; do { previous = current; remaining = (EventHandler<UserJoinedEventArgs>)RemoveDelegate2(previous, value); current = Interlocked.CompareExchange(ref userJoinedHandler, remaining, previous); } while (current != previous); }
    }
    /// <summary>
    /// Subscriber list behind the UserLeft event.
    /// </summary>
    private EventHandler<ChatEventArgs> chatMessageHandler;

    public event EventHandler<ChatEventArgs> UserLeft
    {
        add { EventHandler<ChatEventArgs> previous, combined; var current = chatMessageHandler; do { previous = current; combined = (EventHandler<ChatEventArgs>)CombineDelegates2(previous, value); current = Interlocked.CompareExchange(ref chatMessageHandler, combined, previous); } while (current != previous); }
        remove { EventHandler<ChatEventArgs> previous, remaining; var current = chatMessageHandler; do { previous = current; remaining = (EventHandler<ChatEventArgs>)RemoveDelegate2(previous, value); current = Interlocked.CompareExchange(ref chatMessageHandler, remaining, previous); } while (current != previous); }
    }
    /// <summary>
    /// Subscriber list behind the ModeChanged event.
    /// </summary>
    private EventHandler<ModeChangedEventArgs> moderationHandler;

    public event EventHandler<ModeChangedEventArgs> ModeChanged
    {
        add { EventHandler<ModeChangedEventArgs> previous, combined; var current = moderationHandler; do { previous = current; combined = (EventHandler<ModeChangedEventArgs>)CombineDelegates2(previous, value); current = Interlocked.CompareExchange(ref moderationHandler, combined, previous); } while (current != previous); }
        remove { EventHandler<ModeChangedEventArgs> previous, remaining; var current = moderationHandler; do { previous = current; remaining = (EventHandler<ModeChangedEventArgs>)RemoveDelegate2(previous, value); current = Interlocked.CompareExchange(ref moderationHandler, remaining, previous); } while (current != previous); }
    }
    /// <summary>
    /// Subscriber list behind the ErrorOccurred2 event.
    /// </summary>
    private EventHandler<UserStateEventArgs> userStateHandler;

    public event EventHandler<UserStateEventArgs> ErrorOccurred2
    {
        add { EventHandler<UserStateEventArgs> previous, combined; var current = userStateHandler; do { previous = current; combined = (EventHandler<UserStateEventArgs>)CombineDelegates2(previous, value); current = Interlocked.CompareExchange(ref userStateHandler, combined, previous); } while (current != previous); }
        remove { EventHandler<UserStateEventArgs> previous, remaining; var current = userStateHandler; do { previous = current; remaining = (EventHandler<UserStateEventArgs>)RemoveDelegate2(previous, value); current = Interlocked.CompareExchange(ref userStateHandler, remaining, previous); } while (current != previous); }
    }
    /// <summary>
    /// Subscriber list behind the WhisperReceived event.
    /// </summary>
    private EventHandler<UserJoinEventArgs> userJoinHandler;

    public event EventHandler<UserJoinEventArgs> WhisperReceived
    {
        add { EventHandler<UserJoinEventArgs> previous, combined; var current = userJoinHandler; do { previous = current; combined = (EventHandler<UserJoinEventArgs>)CombineDelegates2(previous, value); current = Interlocked.CompareExchange(ref userJoinHandler, combined, previous); } while (current != previous); }
        remove { EventHandler<UserJoinEventArgs> previous, remaining; var current = userJoinHandler; do { previous = current; remaining = (EventHandler<UserJoinEventArgs>)RemoveDelegate2(previous, value); current = Interlocked.CompareExchange(ref userJoinHandler, remaining, previous); } while (current != previous); }
    }
    /// <summary>
    /// Subscriber list behind the NoticeReceived event.
    /// </summary>
    private EventHandler<EmoteEventArgs> noticeHandler2;

    public event EventHandler<EmoteEventArgs> NoticeReceived
    {
        add { EventHandler<EmoteEventArgs> previous, combined; var current = noticeHandler2; do { previous = current; combined = (EventHandler<EmoteEventArgs>)CombineDelegates2(previous, value); current = Interlocked.CompareExchange(ref noticeHandler2, combined, previous); } while (current != previous); }
        remove { EventHandler<EmoteEventArgs> previous, remaining; var current = noticeHandler2; do { previous = current; remaining = (EventHandler<EmoteEventArgs>)RemoveDelegate2(previous, value); current = Interlocked.CompareExchange(ref noticeHandler2, remaining, previous); } while (current != previous); }
    }
    /// <summary>
    /// From here to timeoutHandler the handler fields have no public event, so only code inside
    /// this class can attach to them. Plain assignment to one of them replaces its whole subscriber
    /// list and skips the compare-exchange loop.
    /// </summary>
    private EventHandler<List<ChatRequest>> viewersListHandler;

    private EventHandler<List<ChatRequest>> itemsRemovedHandler;
    private EventHandler<DurationModel> MessageReceived2;
    private EventHandler<MessageEventArgs2> ErrorRaised;
    private EventHandler<TargetedMessage> RecordUpdated;
    private EventHandler StateChanged;
    private EventHandler<NoticeEventArgs> noticeHandler;

    private EventHandler<TimeoutEventArgs> timeoutHandler;

    /// <summary>
    /// Plain bool fields with no locking or Interlocked use here, so reads from other threads carry
    /// no ordering guarantee.
    /// </summary>
    private bool isConnected;
    private bool isLoaded;
    private bool isAuthenticated;

    /// <summary>
    /// Starts at zero like every int field; no range is enforced here.
    /// </summary>
    private int position;

    /// <summary>
    /// Also starts at zero with no bounds checked here.
    /// </summary>
    private int count;

    /// <summary>
    /// Both limits are compile-time constants of 50, so changing either one means rebuilding, not
    /// setting a value at runtime.
    /// </summary>
    private const int maxBacklogSize = 50;
    private const int maxBatchSize = 50;

    /// <summary>
    /// Ban handler field; like the fields above it, it has no public event and is only reachable
    /// inside the class.
    /// </summary>
    private EventHandler<BanEventArgs> banHandler;
}
