/*
 * Exposes the client's events through explicit accessors and holds a set of plain state
 * properties. Each public event passes add and remove to its own private delegate field with +=
 * and -=, which combine or detach handlers; the code here only stores handlers and never raises
 * them. The properties read and write private fields directly. HasCurrentIndex and HasItems are
 * computed from CurrentIndex and MaxReconnectAttempts, which both start at -1, so both begin
 * false.
 */
using System;
using System.Collections.Generic;

public partial class TwitchIrcClient : IrcClientBase
{
    private EventHandler<List<UserChannelEventArgs>>? itemsAddedHandler;
    private EventHandler<List<UserChannelEventArgs>>? itemsRemovedHandler;
    private EventHandler<DurationInfo>? messageReceived;
    private EventHandler<EmptyNotice>? channelUpdated;
    private EventHandler<ReplyMessageRequest>? charityProgressed;
    private EventHandler? opened;
    private EventHandler<RecordArgs>? RecordHandler;
    private EventHandler<ClearChat>? ResultHandler;
    private EventHandler<ChatMessage2>? FailureHandler;
    private bool isBusy;
    private bool isBusy2;
    /// <summary>
    /// -1 means there is no current index, so HasCurrentIndex stays false until this is set to 0 or
    /// higher.
    /// </summary>
    private int currentIndex = -1;
    private int itemCount = -1;
    /// <summary>
    /// Names returns this same list object, so a caller who changes it changes the client's list;
    /// derived types can swap it out through the protected setter.
    /// </summary>
    private List<string> pendingLines = [];
    private bool autoReconnect;
    private bool keepAlive;

    public event EventHandler<List<UserChannelEventArgs>>? ItemsAdded
    {
        add => itemsAddedHandler += value;
        remove => itemsAddedHandler -= value;
    }

    public event EventHandler<List<UserChannelEventArgs>>? ItemsRemoved
    {
        add => itemsRemovedHandler += value;
        remove => itemsRemovedHandler -= value;
    }

    /// <summary>
    /// Opened handlers are stored in messageReceived, Closed handlers in channelUpdated, and
    /// Refreshed handlers in opened, so find a backing field by its event's accessors and not by
    /// its name.
    /// </summary>
    public event EventHandler<DurationInfo>? Opened
    {
        add => messageReceived += value;
        remove => messageReceived -= value;
    }

    public event EventHandler<EmptyNotice>? Closed
    {
        add => channelUpdated += value;
        remove => channelUpdated -= value;
    }

    public event EventHandler<ReplyMessageRequest>? Loading
    {
        add => charityProgressed += value;
        remove => charityProgressed -= value;
    }

    public event EventHandler? Refreshed
    {
        add => opened += value;
        remove => opened -= value;
    }

    public event EventHandler<RecordArgs>? Saved
    {
        add => RecordHandler += value;
        remove => RecordHandler -= value;
    }

    public event EventHandler<ClearChat>? Failed
    {
        add => ResultHandler += value;
        remove => ResultHandler -= value;
    }

    public event EventHandler<ChatMessage2>? Changed
    {
        add => FailureHandler += value;
        remove => FailureHandler -= value;
    }

    public List<string> Names
    {
        get => pendingLines;
        protected set => pendingLines = value;
    }

    public bool IsReadOnly
    {
        get => autoReconnect;
        set => autoReconnect = value;
    }

    public bool IsDirty
    {
        get => keepAlive;
        set => keepAlive = value;
    }

    public bool IsOpen
    {
        get => isBusy;
        set => isBusy = value;
    }

    public bool IsBusy
    {
        get => isBusy2;
        set => isBusy2 = value;
    }

    public bool HasCurrentIndex => CurrentIndex >= 0;

    public int CurrentIndex
    {
        get => currentIndex;
        set => currentIndex = value;
    }

    /// <summary>
    /// MaxReconnectAttempts 3 gives true, while 0 or the starting -1 gives false.
    /// </summary>
    public bool HasItems => MaxReconnectAttempts > 0;

    public int MaxReconnectAttempts
    {
        get => itemCount;
        set => itemCount = value;
    }
}
