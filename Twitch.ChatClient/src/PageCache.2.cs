/*
 * Exposes nine events whose handlers are stored in private delegate fields, plus simple properties
 * over private state fields. Every add and remove accessor follows one lock-free pattern: it takes
 * a snapshot of the field, builds a new delegate with CombineDelegates2 or RemoveDelegate2, and
 * publishes it with Interlocked.CompareExchange. It retries until no other thread has changed the
 * field in between. Each event's backing field has a name different from the event, so the
 * accessor is where to see which field holds which handlers. The properties read and write their
 * fields directly, and HasIndex and HasCount derive booleans from Index and Count.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class PageCache : IrcClientBase
{
    /// <summary>
    /// ItemsChanged keeps its handlers in viewerListHandler.
    /// </summary>
    public event EventHandler<List<PageItem>> ItemsChanged
    {
        add
        {
            // The field is read once, and the loop works on this snapshot, so each candidate
            // delegate is built from one consistent value even while other threads subscribe.
            EventHandler<List<PageItem>> current = viewerListHandler;
            EventHandler<List<PageItem>> previous;
            // The loop condition casts to object so that it compares references. Delegate equality
            // compares invocation lists, so it could treat a different but equal delegate as
            // unchanged and end the loop although the exchange failed.
            do
            {
                previous = current;
                // The candidate is built from the snapshot without touching the field; nothing is
                // published until the exchange below succeeds.
                var combined = (EventHandler<List<PageItem>>)CombineDelegates2(previous, value);
                // CompareExchange stores combined only if viewerListHandler still equals previous,
                // and it returns what the field held. If another thread swapped in a different
                // delegate first, the returned value differs and the loop retries from it, so
                // neither subscription is lost.
                current = Interlocked.CompareExchange(ref viewerListHandler, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            // Removal uses the same retry loop. If another thread's add or remove replaces the
            // field before the exchange, RemoveDelegate2 is applied again to the newer value.
            EventHandler<List<PageItem>> current = viewerListHandler;
            EventHandler<List<PageItem>> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<List<PageItem>>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref viewerListHandler, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    /// <summary>
    /// ItemsReset keeps its handlers in itemsRemovedHandler and repeats the pattern above
    /// unchanged.
    /// </summary>
    public event EventHandler<List<PageItem>> ItemsReset
    {
        add
        {
            EventHandler<List<PageItem>> current = itemsRemovedHandler;
            EventHandler<List<PageItem>> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<List<PageItem>>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref itemsRemovedHandler, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            EventHandler<List<PageItem>> current = itemsRemovedHandler;
            EventHandler<List<PageItem>> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<List<PageItem>>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref itemsRemovedHandler, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    /// <summary>
    /// StateChanged2 keeps its handlers in pageLoaded.
    /// </summary>
    public event EventHandler<StateChangedArgs> StateChanged2
    {
        add
        {
            EventHandler<StateChangedArgs> current = pageLoaded;
            EventHandler<StateChangedArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<StateChangedArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref pageLoaded, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            EventHandler<StateChangedArgs> current = pageLoaded;
            EventHandler<StateChangedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<StateChangedArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref pageLoaded, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    /// <summary>
    /// Failed carries PageUpdatedArgs and keeps its handlers in pageUpdated.
    /// </summary>
    public event EventHandler<PageUpdatedArgs> Failed
    {
        add
        {
            EventHandler<PageUpdatedArgs> current = pageUpdated;
            EventHandler<PageUpdatedArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<PageUpdatedArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref pageUpdated, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            EventHandler<PageUpdatedArgs> current = pageUpdated;
            EventHandler<PageUpdatedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<PageUpdatedArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref pageUpdated, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    /// <summary>
    /// Completed carries PageFailedArgs and keeps its handlers in pageFailed.
    /// </summary>
    public event EventHandler<PageFailedArgs> Completed
    {
        add
        {
            EventHandler<PageFailedArgs> current = pageFailed;
            EventHandler<PageFailedArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<PageFailedArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref pageFailed, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            EventHandler<PageFailedArgs> current = pageFailed;
            EventHandler<PageFailedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<PageFailedArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref pageFailed, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    /// <summary>
    /// Started uses the non-generic EventHandler, so the refreshed field holds handlers that take
    /// plain EventArgs, and each cast in its accessors matches that type.
    /// </summary>
    public event EventHandler Started
    {
        add
        {
            EventHandler current = refreshed;
            EventHandler previous;
            do
            {
                previous = current;
                var combined = (EventHandler)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref refreshed, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            EventHandler current = refreshed;
            EventHandler previous;
            do
            {
                previous = current;
                var reduced = (EventHandler)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref refreshed, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    /// <summary>
    /// Progress keeps its handlers in completedHandler.
    /// </summary>
    public event EventHandler<ProgressArgs> Progress
    {
        add
        {
            EventHandler<ProgressArgs> current = completedHandler;
            EventHandler<ProgressArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ProgressArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref completedHandler, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            EventHandler<ProgressArgs> current = completedHandler;
            EventHandler<ProgressArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ProgressArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref completedHandler, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    /// <summary>
    /// Closed carries a CharityDonation and keeps its handlers in progressedHandler.
    /// </summary>
    public event EventHandler<CharityDonation> Closed
    {
        add
        {
            EventHandler<CharityDonation> current = progressedHandler;
            EventHandler<CharityDonation> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<CharityDonation>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref progressedHandler, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            EventHandler<CharityDonation> current = progressedHandler;
            EventHandler<CharityDonation> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<CharityDonation>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref progressedHandler, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    /// <summary>
    /// Updated carries CancellationEventArgs and keeps its handlers in cancelledHandler.
    /// </summary>
    public event EventHandler<CancellationEventArgs> Updated
    {
        add
        {
            EventHandler<CancellationEventArgs> current = cancelledHandler;
            EventHandler<CancellationEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<CancellationEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref cancelledHandler, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            EventHandler<CancellationEventArgs> current = cancelledHandler;
            EventHandler<CancellationEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<CancellationEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref cancelledHandler, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    /// <summary>
    /// The getter returns the subscribedChannels list itself, so callers can change its contents,
    /// but only this class and derived types can replace the list.
    /// </summary>
    public List<string> Names
    {
        get => subscribedChannels;
        protected set => subscribedChannels = value;
    }

    /// <summary>
    /// IsReady reads and writes autoReconnect directly, with no check or notification.
    /// </summary>
    public bool IsReady
    {
        get => autoReconnect;
        set => autoReconnect = value;
    }

    /// <summary>
    /// IsVisible reads and writes keepAlive directly.
    /// </summary>
    public bool IsVisible
    {
        get => keepAlive;
        set => keepAlive = value;
    }

    /// <summary>
    /// Plain access to isEnabled; setting it triggers nothing here.
    /// </summary>
    public bool IsEnabled
    {
        get => isEnabled;
        set => isEnabled = value;
    }

    /// <summary>
    /// Plain access to isActive; setting it triggers nothing here.
    /// </summary>
    public bool IsActive
    {
        get => isActive;
        set => isActive = value;
    }

    /// <summary>
    /// HasIndex is true for any Index of zero or more. For example, Index -1 gives false and Index
    /// 0 gives true, so a negative value reads as having no index.
    /// </summary>
    public bool HasIndex => Index >= 0;

    /// <summary>
    /// The setter accepts any int, including negatives, and a negative value flips HasIndex to
    /// false.
    /// </summary>
    public int Index
    {
        get => currentPage;
        set => currentPage = value;
    }

    /// <summary>
    /// HasCount is true only for a Count of at least one. For example, Count 0 gives false and
    /// Count 1 gives true.
    /// </summary>
    public bool HasCount => Count > 0;

    /// <summary>
    /// The setter does no validation; a negative Count makes HasCount false, the same as zero.
    /// </summary>
    public int Count
    {
        get => count;
        set => count = value;
    }
}
