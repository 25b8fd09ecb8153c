/*
 * Holds the state of this part of PageCache: the current envelope, private delegate fields that
 * back its events, and several flags, counters and size limits. Nine public events use explicit
 * add and remove accessors that attach handlers to, or detach them from, a matching private field.
 * Because the accessors are custom, code that raises one of these events must invoke that field
 * rather than the event.
 */
using System;
using System.Collections.Generic;

public partial class PageCache : IrcClientBase
{
    #region Private Fields

    /// <summary>
    /// Only code inside the class can set this, and TargetLabel reads it on each access.
    /// </summary>
    public Envelope CurrentEnvelope { get; private set; }

    private EventHandler<MessageEventArgs4> stateChanged;
    private EventHandler<MessageEventArgs3> dataReceived;
    private EventHandler<ErrorEventArgs2> errorRaised;
    private EventHandler<RemovedArgs> removedHandler;
    private EventHandler<CounterUpdateArgs> CountUpdated;
    private EventHandler<ViewerEventArgs> ViewerLeft;
    private EventHandler<RoomStateEventArgs> RoomStateChanged;
    private EventHandler<MessageEventArgs2> MessageReceived2;
    private EventHandler<PageRequest> refreshedHandler;
    private EventHandler<List<UserChannelEventArgs>> ViewerListChanged;
    private EventHandler<List<UserChannelEventArgs>> completedBatchHandler;
    private EventHandler<ItemEventArgs> ItemUpdated;
    private EventHandler<KeyEventArgs> KeyUpdated;
    private EventHandler<ReplyMessage> messageHandler;
    private EventHandler Refreshed;
    private EventHandler<NoticeEventArgs> NoticeReceived;
    private EventHandler<LatencyEventArgs> LatencyMeasured;
    private EventHandler<StateEventArgs> StateChanged;

    private bool isDispatching;
    private bool isEnabled2;
    private bool isBusy;
    private int index = 0;
    private int count = 0;

    private const int DefaultCapacity = 50;

    private const int MaxBatchSize = 50;


    #endregion

    #region Client Methods

    private string TargetLabel
    {
        // Computed from CurrentEnvelope on every read, so it follows the latest envelope and keeps
        // no cached label.
        get => DescribeTarget(CurrentEnvelope);
    }
    #endregion

    #region Events

    /// <summary>
    /// Event names differ from their backing fields: Changed stores handlers in stateChanged, so
    /// its subscribers run only when stateChanged is invoked.
    /// </summary>
    public event EventHandler<MessageEventArgs4> Changed
    {
        // Subscribing the same handler twice makes it run twice, and -= removes one instance and
        // does nothing if the handler is absent.
        add { stateChanged += value; }
        remove { stateChanged -= value; }
    }

    public event EventHandler<MessageEventArgs3> Loaded
    {
        add { dataReceived += value; }
        remove { dataReceived -= value; }
    }

    /// <summary>
    /// Updated is backed by errorRaised and carries ErrorEventArgs2.
    /// </summary>
    public event EventHandler<ErrorEventArgs2> Updated
    {
        add { errorRaised += value; }
        remove { errorRaised -= value; }
    }

    public event EventHandler<RemovedArgs> Removed
    {
        add { removedHandler += value; }
        remove { removedHandler -= value; }
    }

    /// <summary>
    /// Saved is backed by CountUpdated, which is a private delegate field despite its event-like
    /// name.
    /// </summary>
    public event EventHandler<CounterUpdateArgs> Saved
    {
        add { CountUpdated += value; }
        remove { CountUpdated -= value; }
    }

    public event EventHandler<ViewerEventArgs> Closed22
    {
        add { ViewerLeft += value; }
        remove { ViewerLeft -= value; }
    }

    public event EventHandler<RoomStateEventArgs> Opened2
    {
        add { RoomStateChanged += value; }
        remove { RoomStateChanged -= value; }
    }

    /// <summary>
    /// Faulted is backed by MessageReceived2 and carries MessageEventArgs2.
    /// </summary>
    public event EventHandler<MessageEventArgs2> Faulted
    {
        add { MessageReceived2 += value; }
        remove { MessageReceived2 -= value; }
    }

    public event EventHandler<PageRequest> Refreshed2
    {
        add { refreshedHandler += value; }
        remove { refreshedHandler -= value; }
    }
    #endregion

}
