/*
 * Declares ten events on EventSubClient whose add and remove accessors update a backing delegate
 * field without taking a lock. Each accessor reads the field once and builds a new delegate from
 * that snapshot and the handler through CombineDelegates or RemoveDelegate. It then publishes the
 * result with Interlocked.CompareExchange. If another thread changed the field in the meantime, it
 * retries with the fresh value. Every event follows this same pattern, differing only in its
 * argument type and backing field.
 */
using System;
using System.Threading;

public partial class EventSubClient
{
    /// <summary>
    /// Handlers receive ImportFinishedEventArgs; subscriptions are stored in changedHandler2.
    /// </summary>
    public event EventHandler<ImportFinishedEventArgs> Changed2
    {
        add
        {
            // The field is read once here; later iterations take their snapshot from the value
            // CompareExchange returns instead of rereading the field.
            EventHandler<ImportFinishedEventArgs> current = changedHandler2;
            EventHandler<ImportFinishedEventArgs> previous;
            do
            {
                previous = current;
                // A new delegate is built from the snapshot and the field is not touched yet; the
                // explicit cast throws InvalidCastException if the helper returns a delegate of
                // another type, and lets null through.
                var combined = (EventHandler<ImportFinishedEventArgs>)CombineDelegates(previous, value);
                // CompareExchange stores combined only if the field still holds previous, and
                // returns whatever the field held at that moment. Example: threads A and B both
                // snapshot null, and B's exchange succeeds first; A's exchange then returns B's
                // delegate, which differs from A's null snapshot, so A loops and combines its
                // handler with B's delegate, and both stay subscribed.
                current = Interlocked.CompareExchange(ref changedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        // Mirrors add, with RemoveDelegate producing the reduced delegate from the current
        // snapshot.
        remove
        {
            EventHandler<ImportFinishedEventArgs> current = changedHandler2;
            EventHandler<ImportFinishedEventArgs> previous;
            do
            {
                previous = current;
                // Removing from a stale snapshot and storing that result would discard a handler
                // added concurrently; the retry below recomputes from the value actually in the
                // field.
                var reduced = (EventHandler<ImportFinishedEventArgs>)RemoveDelegate(previous, value);
                // The loop ends only when the exchange replaced exactly the snapshot that reduced
                // was computed from.
                current = Interlocked.CompareExchange(ref changedHandler2, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Updated passes CacheMissEventArgs and is backed by updatedHandler, using the same
    /// compare-and-swap loop.
    /// </summary>
    public event EventHandler<CacheMissEventArgs> Updated
    {
        add
        {
            EventHandler<CacheMissEventArgs> current = updatedHandler;
            EventHandler<CacheMissEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<CacheMissEventArgs>)CombineDelegates(previous, value);
                // The loop test uses ReferenceEquals because CompareExchange also compares by
                // reference, and delegate equality compares invocation lists by value, which could
                // treat a different but equal delegate as the snapshot.
                current = Interlocked.CompareExchange(ref updatedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            // The snapshot taken here is refreshed from the exchange result on each failed
            // attempt.
            EventHandler<CacheMissEventArgs> current = updatedHandler;
            EventHandler<CacheMissEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<CacheMissEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref updatedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Loaded passes ConnectionOpenedEventArgs and is backed by loadedHandler2.
    /// </summary>
    public event EventHandler<ConnectionOpenedEventArgs> Loaded
    {
        add
        {
            EventHandler<ConnectionOpenedEventArgs> current = loadedHandler2;
            EventHandler<ConnectionOpenedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ConnectionOpenedEventArgs>)CombineDelegates(previous, value);
                // The write to loadedHandler2 happens only here, and only when no other thread
                // replaced it since the snapshot.
                current = Interlocked.CompareExchange(ref loadedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ConnectionOpenedEventArgs> current = loadedHandler2;
            EventHandler<ConnectionOpenedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ConnectionOpenedEventArgs>)RemoveDelegate(previous, value);
                // A failed exchange leaves loadedHandler2 unchanged, so retrying has no partial
                // effect to undo.
                current = Interlocked.CompareExchange(ref loadedHandler2, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Saved passes ContentUpdatedEventArgs and is backed by savedHandler2.
    /// </summary>
    public event EventHandler<ContentUpdatedEventArgs> Saved
    {
        add
        {
            EventHandler<ContentUpdatedEventArgs> current = savedHandler2;
            EventHandler<ContentUpdatedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ContentUpdatedEventArgs>)CombineDelegates(previous, value);
                // The same retry rule applies: a lost race means combining again with the delegate
                // the exchange returned.
                current = Interlocked.CompareExchange(ref savedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ContentUpdatedEventArgs> current = savedHandler2;
            EventHandler<ContentUpdatedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ContentUpdatedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler2, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Connected passes ExportStartedEventArgs and is backed by connectedHandler.
    /// </summary>
    public event EventHandler<ExportStartedEventArgs> Connected
    {
        add
        {
            EventHandler<ExportStartedEventArgs> current = connectedHandler;
            EventHandler<ExportStartedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ExportStartedEventArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref connectedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ExportStartedEventArgs> current = connectedHandler;
            EventHandler<ExportStartedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ExportStartedEventArgs>)RemoveDelegate(previous, value);
                // The removal is published only if connectedHandler still holds the delegate it
                // was computed from.
                current = Interlocked.CompareExchange(ref connectedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Started passes SyncStartedEventArgs and is backed by startedHandler2.
    /// </summary>
    public event EventHandler<SyncStartedEventArgs> Started
    {
        add
        {
            EventHandler<SyncStartedEventArgs> current = startedHandler2;
            EventHandler<SyncStartedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<SyncStartedEventArgs>)CombineDelegates(previous, value);
                // Each successful exchange installs a new delegate object, so a reader holding the
                // old one keeps a consistent invocation list.
                current = Interlocked.CompareExchange(ref startedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<SyncStartedEventArgs> current = startedHandler2;
            EventHandler<SyncStartedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<SyncStartedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref startedHandler2, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Stopped passes FocusChangedEventArgs and is backed by stoppedHandler2.
    /// </summary>
    public event EventHandler<FocusChangedEventArgs> Stopped
    {
        add
        {
            EventHandler<FocusChangedEventArgs> current = stoppedHandler2;
            EventHandler<FocusChangedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<FocusChangedEventArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<FocusChangedEventArgs> current = stoppedHandler2;
            EventHandler<FocusChangedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<FocusChangedEventArgs>)RemoveDelegate(previous, value);
                // The reduced delegate replaces stoppedHandler2 only on a matching snapshot;
                // otherwise the loop recomputes it.
                current = Interlocked.CompareExchange(ref stoppedHandler2, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Failed passes SyncFinishedEventArgs and is backed by failedHandler.
    /// </summary>
    public event EventHandler<SyncFinishedEventArgs> Failed
    {
        add
        {
            EventHandler<SyncFinishedEventArgs> current = failedHandler;
            EventHandler<SyncFinishedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<SyncFinishedEventArgs>)CombineDelegates(previous, value);
                // The combined value is written to failedHandler by this exchange alone; no other
                // statement in the accessor writes the field.
                current = Interlocked.CompareExchange(ref failedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<SyncFinishedEventArgs> current = failedHandler;
            EventHandler<SyncFinishedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<SyncFinishedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref failedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Completed passes ConnectionClosedEventArgs and is backed by completedHandler.
    /// </summary>
    public event EventHandler<ConnectionClosedEventArgs> Completed
    {
        add
        {
            EventHandler<ConnectionClosedEventArgs> current = completedHandler;
            EventHandler<ConnectionClosedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ConnectionClosedEventArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref completedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ConnectionClosedEventArgs> current = completedHandler;
            EventHandler<ConnectionClosedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ConnectionClosedEventArgs>)RemoveDelegate(previous, value);
                // The retry keeps handlers added by other threads during this removal.
                current = Interlocked.CompareExchange(ref completedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Closed passes DataLoadedEventArgs and is backed by closedHandler2.
    /// </summary>
    public event EventHandler<DataLoadedEventArgs> Closed
    {
        add
        {
            EventHandler<DataLoadedEventArgs> current = closedHandler2;
            EventHandler<DataLoadedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<DataLoadedEventArgs>)CombineDelegates(previous, value);
                // A concurrent subscriber that wins the race forces this add to recombine with its
                // delegate.
                current = Interlocked.CompareExchange(ref closedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<DataLoadedEventArgs> current = closedHandler2;
            EventHandler<DataLoadedEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<DataLoadedEventArgs>)RemoveDelegate(previous, value);
                // The loop repeats until closedHandler2 is replaced from an up-to-date snapshot.
                current = Interlocked.CompareExchange(ref closedHandler2, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }
}
