/*
 * Keeps the subscriber lists for the client's public events and the options of the current
 * session. Each event's add and remove accessors route to one private delegate field through
 * AddHandler or RemoveHandler. Those helpers update the field with a compare-and-swap retry loop
 * instead of a lock, so concurrent subscribes and unsubscribes do not overwrite each other.
 * Endpoint is derived from Options each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// A chat client able to connect to a Twitch chat channel and serve as an interface for communication.
/// </summary>
public partial class StoreClient : CacheBase
{
    #region Private Fields

    private const int threadLimiter = 50;

    private const int DefaultQueueLength = 50;

    private BadgeSet options;

    private EventHandler<MessageEventArgs3> statusChanged;

    private EventHandler<MessageEventArgs4> dataReceived;

    private EventHandler<ErrorRaisedEventArgs> errorRaised;

    private EventHandler<MessageReceivedEventArgs> errorHandler;

    private EventHandler<UserStateEventArgs> userStateReceived;

    private EventHandler<MessageEventArgs2> messageReceived;

    private EventHandler<WhisperEventArgs> whisperReceived;

    private EventHandler<NoticeEventArgs> noticeReceived;

    private EventHandler<ResourcePair> progressHandler;

    private EventHandler<List<UserChannelEventArgs>> viewersUpdated;

    private EventHandler<List<UserChannelEventArgs>> batchSentHandler;

    private EventHandler<DurationPayload> entryChangedHandler;

    private EventHandler<SettingUpdatedArgs> settingUpdatedHandler;

    private EventHandler<RequestIssuedEventArgs> requestIssuedHandler;

    private EventHandler stateRefreshedHandler;

    private EventHandler<SubscriptionChatMessage> clearChatReceived;

    private EventHandler<UserNoticeEventArgs> userNoticeReceived;

    private EventHandler<PageLoadedArgs> pageLoadedHandler;

    private bool isConnected2;

    private bool isAuthenticated;

    private bool isClosed;

    private int retryCount;

    private int attemptCount;

    #endregion Private Fields

    #region Public Events

    /// <summary>
    /// Event that fires when a connection to Twitch is initiated.
    /// </summary>
    public event EventHandler<MessageEventArgs3> Connected
    {
        // Handlers for Connected are stored in statusChanged, so whatever raises this event must
        // invoke that field.
        add { AddHandler(ref statusChanged, value); }
        remove { RemoveHandler(ref statusChanged, value); }
    }

    /// <summary>
    /// Event that fires when a connection to Twitch is lost.
    /// </summary>
    public event EventHandler<MessageEventArgs4> Disconnected
    {
        add { AddHandler(ref dataReceived, value); }
        remove { RemoveHandler(ref dataReceived, value); }
    }

    public event EventHandler<ErrorRaisedEventArgs> MessageReceived2
    {
        add { AddHandler(ref errorRaised, value); }
        remove { RemoveHandler(ref errorRaised, value); }
    }

    public event EventHandler<MessageReceivedEventArgs> ErrorOccurred
    {
        add { AddHandler(ref errorHandler, value); }
        remove { RemoveHandler(ref errorHandler, value); }
    }

    public event EventHandler<UserStateEventArgs> Reconnecting
    {
        add { AddHandler(ref userStateReceived, value); }
        remove { RemoveHandler(ref userStateReceived, value); }
    }

    public event EventHandler<MessageEventArgs2> Reconnected
    {
        add { AddHandler(ref messageReceived, value); }
        remove { RemoveHandler(ref messageReceived, value); }
    }

    public event EventHandler<WhisperEventArgs> Closed2
    {
        add { AddHandler(ref whisperReceived, value); }
        remove { RemoveHandler(ref whisperReceived, value); }
    }

    public event EventHandler<NoticeEventArgs> Authenticated
    {
        add { AddHandler(ref noticeReceived, value); }
        remove { RemoveHandler(ref noticeReceived, value); }
    }

    public event EventHandler<ResourcePair> ProgressChanged
    {
        add { AddHandler(ref progressHandler, value); }
        remove { RemoveHandler(ref progressHandler, value); }
    }

    #endregion Public Events

    #region Public Properties

    /// <summary>
    /// The options of the current session.
    /// </summary>
    public BadgeSet Options
    {
        get { return options; }
        // The setter is private, so only this class can replace the session options; outside code
        // can only read them.
        private set { options = value; }
    }

    /// <summary>
    /// Not cached: every read calls ReadSessionState with the current Options, so replacing Options
    /// changes the next Endpoint value.
    /// </summary>
    private string Endpoint => ReadSessionState(Options);

    #endregion Public Properties

    #region Private Methods

    /// <summary>
    /// Adds value to the delegate held in handler without locking, retrying until the write is
    /// based on the latest stored delegate.
    /// </summary>
    private void AddHandler<T>(ref EventHandler<T> handler, EventHandler<T> value)
    {
        // Takes a snapshot of the field; the combined delegate is built from this snapshot, not
        // from the live field.
        EventHandler<T> current = handler;
        EventHandler<T> previous;

        do
        {
            previous = current;
            EventHandler<T> combined = (EventHandler<T>)CombineDelegates2(previous, value);
            // CompareExchange stores combined only if handler still equals previous, and it
            // returns whatever it found. For example, if thread A snapshots X and thread B stores
            // X+b first, A gets back X+b, the loop repeats, and A combines its handler with X+b,
            // so b is kept.
            current = Interlocked.CompareExchange(ref handler, combined, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Mirror of AddHandler: builds the delegate without value from a snapshot and retries whenever
    /// another thread changed the field in between.
    /// </summary>
    private void RemoveHandler<T>(ref EventHandler<T> handler, EventHandler<T> value)
    {
        EventHandler<T> current = handler;
        EventHandler<T> previous;

        do
        {
            previous = current;
            EventHandler<T> remaining = (EventHandler<T>)RemoveDelegate2(previous, value);
            // As in AddHandler, a returned value that differs from previous means the removal was
            // computed from a stale list, so the loop runs again on the newer one.
            current = Interlocked.CompareExchange(ref handler, remaining, previous);
        }
        while (current != previous);
    }

    #endregion Private Methods
}
