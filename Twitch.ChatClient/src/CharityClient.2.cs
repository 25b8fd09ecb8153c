/*
 * Exposes nine events whose add and remove accessors update their backing delegate fields with a
 * lock-free compare-and-swap loop, plus plain properties over fields declared elsewhere in the
 * class. Each accessor reads the field once and builds a new delegate from that snapshot with
 * CombineDelegates or RemoveDelegate. It then installs the new delegate with
 * Interlocked.CompareExchange only if the field still holds the snapshot, and otherwise retries
 * with the newer value. Most event names differ from their backing fields, so code that raises an
 * event must invoke the field named in its accessor. HasSelection and HasItems are computed from
 * SelectedIndex and Count on every read.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class CharityClient : IrcClientBase
{
    /// <summary>
    /// Subscribers to ItemsAdded are kept in viewerListHandler, so raising this event means
    /// invoking that field.
    /// </summary>
    public event EventHandler<List<CacheItem>> ItemsAdded
    {
        add
        {
            // Snapshot of the field taken before the loop; each retry replaces it with whatever
            // value CompareExchange found there.
            EventHandler<List<CacheItem>> current = viewerListHandler;
            EventHandler<List<CacheItem>> previous;
            do
            {
                previous = current;
                // The new delegate is built from the snapshot rather than by changing the field in
                // place, so a handler list installed by another thread is never overwritten
                // unseen.
                var combined = (EventHandler<List<CacheItem>>)CombineDelegates(previous, value);
                // CompareExchange returns the field's value from before the call and writes
                // combined only when that value equals previous. For example, thread A reads X,
                // thread B installs Y, then A's exchange finds Y, writes nothing, returns Y, and
                // the loop runs again starting from Y.
                current = Interlocked.CompareExchange(ref viewerListHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            // Removal follows the same snapshot and retry pattern as add, so concurrent adds and
            // removes on this field cannot lose each other's changes.
            EventHandler<List<CacheItem>> current = viewerListHandler;
            EventHandler<List<CacheItem>> previous;
            do
            {
                previous = current;
                // The reduced delegate comes from the snapshot; if the field changed meanwhile,
                // the loop runs RemoveDelegate again on the newer value.
                var reduced = (EventHandler<List<CacheItem>>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref viewerListHandler, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// ItemsRemoved is backed by itemsRemovedHandler, using the same compare-and-swap accessors as
    /// ItemsAdded.
    /// </summary>
    public event EventHandler<List<CacheItem>> ItemsRemoved
    {
        add
        {
            EventHandler<List<CacheItem>> current = itemsRemovedHandler;
            EventHandler<List<CacheItem>> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<List<CacheItem>>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref itemsRemovedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<List<CacheItem>> current = itemsRemovedHandler;
            EventHandler<List<CacheItem>> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<List<CacheItem>>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref itemsRemovedHandler, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// ItemSelected carries a TimedNotice and is backed by the onMessage field.
    /// </summary>
    public event EventHandler<TimedNotice> ItemSelected
    {
        add
        {
            EventHandler<TimedNotice> current = onMessage;
            EventHandler<TimedNotice> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<TimedNotice>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref onMessage, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<TimedNotice> current = onMessage;
            EventHandler<TimedNotice> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<TimedNotice>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref onMessage, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// IndexChanged carries StatusEventArgs and is backed by onStatus; the SelectedIndex setter
    /// below does not raise it.
    /// </summary>
    public event EventHandler<StatusEventArgs> IndexChanged
    {
        add
        {
            EventHandler<StatusEventArgs> current = onStatus;
            EventHandler<StatusEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<StatusEventArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref onStatus, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<StatusEventArgs> current = onStatus;
            EventHandler<StatusEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<StatusEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref onStatus, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// ErrorOccurred2 carries a MessageReply and is backed by onNotification.
    /// </summary>
    public event EventHandler<MessageReply> ErrorOccurred2
    {
        add
        {
            EventHandler<MessageReply> current = onNotification;
            EventHandler<MessageReply> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<MessageReply>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref onNotification, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<MessageReply> current = onNotification;
            EventHandler<MessageReply> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<MessageReply>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref onNotification, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Cleared uses the non-generic EventHandler and is backed by onCompleted, so the cast below is
    /// to EventHandler.
    /// </summary>
    public event EventHandler Cleared
    {
        add
        {
            EventHandler current = onCompleted;
            EventHandler previous;
            do
            {
                previous = current;
                var combined = (EventHandler)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref onCompleted, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler current = onCompleted;
            EventHandler previous;
            do
            {
                previous = current;
                var reduced = (EventHandler)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref onCompleted, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// CountChanged is backed by the field WriteRequested, which is passed by ref below. The Count
    /// setter does not raise this event.
    /// </summary>
    public event EventHandler<WriteRequestedEventArgs> CountChanged
    {
        add
        {
            EventHandler<WriteRequestedEventArgs> current = WriteRequested;
            EventHandler<WriteRequestedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<WriteRequestedEventArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref WriteRequested, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<WriteRequestedEventArgs> current = WriteRequested;
            EventHandler<WriteRequestedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<WriteRequestedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref WriteRequested, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// StateChanged carries QueryCompletedEventArgs and is backed by the field QueryCompleted.
    /// </summary>
    public event EventHandler<QueryCompletedEventArgs> StateChanged
    {
        add
        {
            EventHandler<QueryCompletedEventArgs> current = QueryCompleted;
            EventHandler<QueryCompletedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<QueryCompletedEventArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref QueryCompleted, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<QueryCompletedEventArgs> current = QueryCompleted;
            EventHandler<QueryCompletedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<QueryCompletedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref QueryCompleted, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Validating carries StatsUpdatedEventArgs and is backed by the field StatsUpdated.
    /// </summary>
    public event EventHandler<StatsUpdatedEventArgs> Validating
    {
        add
        {
            EventHandler<StatsUpdatedEventArgs> current = StatsUpdated;
            EventHandler<StatsUpdatedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<StatsUpdatedEventArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref StatsUpdated, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<StatsUpdatedEventArgs> current = StatsUpdated;
            EventHandler<StatsUpdatedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<StatsUpdatedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref StatsUpdated, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// The getter hands out the pendingNames list itself, so a caller who adds or removes entries
    /// changes the client's own list; only derived classes can swap in a new list.
    /// </summary>
    public List<string> Tags
    {
        get { return pendingNames; }
        protected set { pendingNames = value; }
    }

    /// <summary>
    /// HasChanges reads and writes isEnabled, while IsEnabled uses the separate field isEnabled2,
    /// so setting one never affects the other.
    /// </summary>
    public bool HasChanges
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }

    /// <summary>
    /// IsLoaded is stored in shouldReconnect, with no logic beyond the assignment.
    /// </summary>
    public bool IsLoaded
    {
        get { return shouldReconnect; }
        set { shouldReconnect = value; }
    }

    public bool IsEnabled
    {
        get { return isEnabled2; }
        set { isEnabled2 = value; }
    }

    /// <summary>
    /// Plain pass-through to isReadOnly; the setter applies no checks and raises no event.
    /// </summary>
    public bool IsReadOnly
    {
        get { return isReadOnly; }
        set { isReadOnly = value; }
    }

    /// <summary>
    /// Any nonnegative index counts as a selection. For example, 0 gives true and -1 gives false,
    /// and the value never goes stale because it is read from SelectedIndex each time.
    /// </summary>
    public bool HasSelection => SelectedIndex >= 0;

    /// <summary>
    /// The setter takes any int, including negatives or values at or above Count, without a range
    /// check and without raising IndexChanged.
    /// </summary>
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set { selectedIndex = value; }
    }

    /// <summary>
    /// HasItems is true only when Count is at least 1, so a Count set to 0 or to a negative value
    /// reads as empty.
    /// </summary>
    public bool HasItems => Count > 0;

    /// <summary>
    /// Count is a stored number in itemCount rather than a size computed from a collection, so it
    /// is only as current as the last assignment made through this setter or to the field.
    /// </summary>
    public int Count
    {
        get { return itemCount; }
        set { itemCount = value; }
    }
}
