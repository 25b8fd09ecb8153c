/*
 * Exposes public events whose add and remove accessors store subscribers in private delegate
 * fields, one field per event, and also holds the current user and several flags and counters.
 * Each subscribe or unsubscribe goes through AddHandler or RemoveHandler, which swap the field
 * with a compare-and-swap loop. Concurrent calls on the same event therefore cannot overwrite each
 * other's change. Several delegate fields have no event accessor and are not touched by the code
 * here.
 */
using System;
using System.Threading;
using System.Threading.Channels;

using Twitch.Common.Models;
using System.Collections.Generic;

public partial class ShieldModeService
    : IChatClient
{
    private TwitchUser user;

    private EventHandler<UserStateEventArgs> UserStateChanged;
    private EventHandler<MessageEventArgs2> MessageReceived;
    private EventHandler<NoticeEventArgs> NoticeReceived;
    private EventHandler<FollowEventArgs> chatClearedHandler;
    private EventHandler<ModeChangedEventArgs> PageLoaded;
    private EventHandler<PageEvictedArgs> PageEvicted;
    private EventHandler<PageRequestedArgs> PageRequested;
    private EventHandler<PageMissedArgs> PageMissed;
    private EventHandler<HostEventArgs> hostReceivedHandler;
    private EventHandler<List<PendingItem>> ViewersUpdated;
    private EventHandler<List<PendingItem>> messagesUpdatedHandler;
    private EventHandler<PageLoadedEventArgs> pageLoadedHandler;
    private EventHandler<PageUpdatedEventArgs> pageUpdatedHandler;
    private EventHandler<ReplyRequest> pageRemovedHandler;
    private EventHandler stateChangedHandler;
    private EventHandler<PageFailedArgs> PageFailed;
    private EventHandler<PageTimedArgs> PageTimed;
    private EventHandler<PageErroredArgs> PageErrored;

    public TwitchUser User
    {
        get { return user; }
        private set { user = value; }
    }

    /// <summary>
    /// Recomputed through GetUserName on every read, so it reflects whatever User holds at that
    /// moment.
    /// </summary>
    private string DisplayName => GetUserName(User);

    /// <summary>
    /// Subscribers to UserJoined land in the UserStateChanged field; every event below pairs with
    /// its own field in the same way, and the field names need not match the event names.
    /// </summary>
    public event EventHandler<UserStateEventArgs> UserJoined
    {
        add { AddHandler(ref UserStateChanged, value); }
        remove { RemoveHandler(ref UserStateChanged, value); }
    }

    public event EventHandler<MessageEventArgs2> UserLeft
    {
        add { AddHandler(ref MessageReceived, value); }
        remove { RemoveHandler(ref MessageReceived, value); }
    }

    public event EventHandler<NoticeEventArgs> MessageReceived2
    {
        add { AddHandler(ref NoticeReceived, value); }
        remove { RemoveHandler(ref NoticeReceived, value); }
    }

    public event EventHandler<FollowEventArgs> ChatCleared
    {
        add { AddHandler(ref chatClearedHandler, value); }
        remove { RemoveHandler(ref chatClearedHandler, value); }
    }

    public event EventHandler<ModeChangedEventArgs> ModeChanged
    {
        add { AddHandler(ref PageLoaded, value); }
        remove { RemoveHandler(ref PageLoaded, value); }
    }

    public event EventHandler<PageEvictedArgs> FollowReceived
    {
        add { AddHandler(ref PageEvicted, value); }
        remove { RemoveHandler(ref PageEvicted, value); }
    }

    public event EventHandler<PageRequestedArgs> ItemRequested
    {
        add { AddHandler(ref PageRequested, value); }
        remove { RemoveHandler(ref PageRequested, value); }
    }

    public event EventHandler<PageMissedArgs> RaidReceived
    {
        add { AddHandler(ref PageMissed, value); }
        remove { RemoveHandler(ref PageMissed, value); }
    }

    public event EventHandler<HostEventArgs> HostReceived
    {
        add { AddHandler(ref hostReceivedHandler, value); }
        remove { RemoveHandler(ref hostReceivedHandler, value); }
    }

    private bool isConnected = false;

    private bool isEnabled = false;

    private bool isRunning2 = false;

    /// <summary>
    /// Both counters start at 50, the same value as the two constants below.
    /// </summary>
    private int pageIndex = 50;

    private int activeCount = 50;

    private const int MaxMessages = 50;
    private const int MaxHistory = 50;

    /// <summary>
    /// CompareExchange writes combined only if handler still equals previous, and it returns the
    /// value it found. A mismatch means another thread changed the field in between, so the loop
    /// rebuilds from that newer value.
    /// </summary>
    private void AddHandler<T>(ref T handler, T value) where T : class
    {
        T current = handler;
        T previous;
        do
        {
            previous = current;
            T combined = (T)(object)CombineDelegates((Delegate)(object)previous, (Delegate)(object)value);
            // Example: this thread reads D1, another thread stores D2 first; the exchange sees D2,
            // not D1, and returns D2. The next pass combines value into D2, keeping both
            // subscribers.
            current = Interlocked.CompareExchange(ref handler, combined, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Mirrors AddHandler: the removal is recomputed from the latest field value whenever the
    /// exchange loses a race, so a concurrent add made meanwhile is preserved.
    /// </summary>
    private void RemoveHandler<T>(ref T handler, T value) where T : class
    {
        T current = handler;
        T previous;
        do
        {
            previous = current;
            T remaining = (T)(object)RemoveDelegate((Delegate)(object)previous, (Delegate)(object)value);
            current = Interlocked.CompareExchange(ref handler, remaining, previous);
        }
        while (current != previous);
    }
}
