/*
 * Keeps the subscriber lists for the class's page-cache and chat events, plus page-size limits,
 * the settings object and a few state fields. Each event shown stores its handlers in a private
 * delegate field and replaces that field with a compare-and-exchange retry loop, so handlers can
 * be added and removed from several threads at once without a lock. Delegates are immutable, so
 * any reader of a field gets either the whole old chain or the whole new one, never a half-edited
 * list. Store exposes the settings object read-only to callers, and StoreName derives a text value
 * from it on every read.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class PageCache : IrcClientBase
{
    #region Events

    /// <summary>
    /// Each field holds the current handler chain for one event, or null while nobody has
    /// subscribed. Field and event names do not line up: Loaded is backed by viewerJoinedHandler,
    /// Saving by chatMessageHandler, Removing by loadedHandler, Removed by requestedHandler and
    /// Updated2 by startedHandler, so go by the accessor that writes a field, not by its name.
    /// </summary>
    private EventHandler<MessageEventArgs2> channelUpdatedHandler;
    private EventHandler<ViewerJoinedEventArgs> viewerJoinedHandler;
    private EventHandler<ChatMessageEventArgs2> chatMessageHandler;
    private EventHandler<ChatMessageEventArgs> savedHandler;
    private EventHandler<LoadEventArgs> loadedHandler;
    private EventHandler<ReleaseEventArgs> requestedHandler;
    private EventHandler<FaultEventArgs> faultedHandler;
    private EventHandler<StartEventArgs> startedHandler;
    private EventHandler<PageChangedArgs> refreshingHandler;
    private EventHandler<List<ChatUser>> viewerListHandler;
    private EventHandler<List<ChatUser>> itemsRemovedHandler;
    private EventHandler<PageLoadedArgs> pageLoaded;
    private EventHandler<PageUpdatedArgs> pageUpdated;
    private EventHandler<PageFailedArgs> pageFailed;
    private EventHandler refreshed;
    private EventHandler<PageCompletedArgs> completedHandler;
    private EventHandler<CharityDonation> progressedHandler;
    private EventHandler<CancellationEventArgs> cancelledHandler;

    public event EventHandler<MessageEventArgs2> ChannelUpdated
    {
        add
        {
            // Take a snapshot of the field. The new chain is built from this snapshot, not from
            // the live field, so the exchange below can tell whether another thread got in first.
            EventHandler<MessageEventArgs2> current = channelUpdatedHandler;
            EventHandler<MessageEventArgs2> previous;
            do
            {
                previous = current;
                EventHandler<MessageEventArgs2> combined = (EventHandler<MessageEventArgs2>)CombineDelegates2(previous, value);
                // CompareExchange writes combined only if the field still equals previous, and
                // returns whatever it actually found. Example: threads A and B both read null; A
                // installs hA, so B's exchange finds hA instead of null and fails, and B loops to
                // combine hA with hB. Without the loop, B would overwrite A's subscription.
                current = Interlocked.CompareExchange(ref channelUpdatedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<MessageEventArgs2> current = channelUpdatedHandler;
            EventHandler<MessageEventArgs2> previous;
            do
            {
                previous = current;
                // Removal uses the same retry loop. The reduced chain comes from the snapshot, so
                // a subscription added by another thread between the read and the write is not
                // dropped: the exchange fails and the removal is redone against the newer chain.
                EventHandler<MessageEventArgs2> reduced = (EventHandler<MessageEventArgs2>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref channelUpdatedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Same lock-free add and remove pattern as ChannelUpdated, here over viewerJoinedHandler.
    /// </summary>
    public event EventHandler<ViewerJoinedEventArgs> Loaded
    {
        add
        {
            EventHandler<ViewerJoinedEventArgs> current = viewerJoinedHandler;
            EventHandler<ViewerJoinedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<ViewerJoinedEventArgs> combined = (EventHandler<ViewerJoinedEventArgs>)CombineDelegates2(previous, value);
                // The loop exits when the returned value is the same reference as previous, which
                // means our write went in. Delegates are compared by reference here, not by their
                // invocation lists.
                current = Interlocked.CompareExchange(ref viewerJoinedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<ViewerJoinedEventArgs> current = viewerJoinedHandler;
            EventHandler<ViewerJoinedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<ViewerJoinedEventArgs> reduced = (EventHandler<ViewerJoinedEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref viewerJoinedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Saving writes to chatMessageHandler, so code that raises it must read that field.
    /// </summary>
    public event EventHandler<ChatMessageEventArgs2> Saving
    {
        add
        {
            EventHandler<ChatMessageEventArgs2> current = chatMessageHandler;
            EventHandler<ChatMessageEventArgs2> previous;
            do
            {
                previous = current;
                EventHandler<ChatMessageEventArgs2> combined = (EventHandler<ChatMessageEventArgs2>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref chatMessageHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<ChatMessageEventArgs2> current = chatMessageHandler;
            EventHandler<ChatMessageEventArgs2> previous;
            do
            {
                previous = current;
                EventHandler<ChatMessageEventArgs2> reduced = (EventHandler<ChatMessageEventArgs2>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref chatMessageHandler, reduced, previous);
            } while (current != previous);
        }
    }

    public event EventHandler<ChatMessageEventArgs> Saved
    {
        add
        {
            EventHandler<ChatMessageEventArgs> current = savedHandler;
            EventHandler<ChatMessageEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<ChatMessageEventArgs> combined = (EventHandler<ChatMessageEventArgs>)CombineDelegates2(previous, value);
                // If the helper returns null, the cast still succeeds and the field becomes null,
                // which leaves the event with no handlers. A non-null delegate of another type
                // would make the cast throw InvalidCastException.
                current = Interlocked.CompareExchange(ref savedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<ChatMessageEventArgs> current = savedHandler;
            EventHandler<ChatMessageEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<ChatMessageEventArgs> reduced = (EventHandler<ChatMessageEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Removing is backed by loadedHandler, despite the field's name.
    /// </summary>
    public event EventHandler<LoadEventArgs> Removing
    {
        add
        {
            EventHandler<LoadEventArgs> current = loadedHandler;
            EventHandler<LoadEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<LoadEventArgs> combined = (EventHandler<LoadEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<LoadEventArgs> current = loadedHandler;
            EventHandler<LoadEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<LoadEventArgs> reduced = (EventHandler<LoadEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Removed is backed by requestedHandler.
    /// </summary>
    public event EventHandler<ReleaseEventArgs> Removed
    {
        add
        {
            EventHandler<ReleaseEventArgs> current = requestedHandler;
            EventHandler<ReleaseEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<ReleaseEventArgs> combined = (EventHandler<ReleaseEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref requestedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<ReleaseEventArgs> current = requestedHandler;
            EventHandler<ReleaseEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<ReleaseEventArgs> reduced = (EventHandler<ReleaseEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref requestedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Faulted uses a field whose name matches the event. The retry pattern is unchanged.
    /// </summary>
    public event EventHandler<FaultEventArgs> Faulted
    {
        add
        {
            EventHandler<FaultEventArgs> current = faultedHandler;
            EventHandler<FaultEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<FaultEventArgs> combined = (EventHandler<FaultEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref faultedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<FaultEventArgs> current = faultedHandler;
            EventHandler<FaultEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<FaultEventArgs> reduced = (EventHandler<FaultEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref faultedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Updated2 writes to startedHandler and carries StartEventArgs.
    /// </summary>
    public event EventHandler<StartEventArgs> Updated2
    {
        add
        {
            EventHandler<StartEventArgs> current = startedHandler;
            EventHandler<StartEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<StartEventArgs> combined = (EventHandler<StartEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref startedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<StartEventArgs> current = startedHandler;
            EventHandler<StartEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<StartEventArgs> reduced = (EventHandler<StartEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref startedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Refreshing is the last event in this group with accessors. It writes to refreshingHandler
    /// and carries PageChangedArgs.
    /// </summary>
    public event EventHandler<PageChangedArgs> Refreshing
    {
        add
        {
            EventHandler<PageChangedArgs> current = refreshingHandler;
            EventHandler<PageChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<PageChangedArgs> combined = (EventHandler<PageChangedArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref refreshingHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<PageChangedArgs> current = refreshingHandler;
            EventHandler<PageChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<PageChangedArgs> reduced = (EventHandler<PageChangedArgs>)RemoveDelegate2(previous, value);
                // As in every accessor here, a failed exchange feeds the value it found back into
                // current, so the next pass starts from the freshest chain without re-reading the
                // field.
                current = Interlocked.CompareExchange(ref refreshingHandler, reduced, previous);
            } while (current != previous);
        }
    }

    #endregion

    #region Constants

    /// <summary>
    /// Page size used when none is given.
    /// </summary>
    private const int DefaultPageSize = 50;

    /// <summary>
    /// Upper bound on page size. Because both constants are 50, the default already sits at the
    /// maximum, and raising the default alone would push it past the bound.
    /// </summary>
    private const int MaxPageSize = 50;

    #endregion

    #region Globally Accessible

    /// <summary>
    /// Backing field for Store. Reads and writes to it take no lock and no interlocked call, unlike
    /// the handler fields above.
    /// </summary>
    private CacheSettings store;

    /// <summary>
    /// Callers can read the settings, but only code inside this class can replace them, through the
    /// private setter.
    /// </summary>
    public CacheSettings Store
    {
        get { return store; }
        private set { store = value; }
    }

    private bool isInitialized;

    private bool isPending;

    private bool isActive;

    private int currentPage;

    private int count;

    /// <summary>
    /// Computed on every access by passing Store to ReadBuilderText, so the result follows Store
    /// whenever the settings object is replaced. Nothing is cached here.
    /// </summary>
    private string StoreName
    {
        get { return ReadBuilderText(Store); }
    }

    #endregion
}
