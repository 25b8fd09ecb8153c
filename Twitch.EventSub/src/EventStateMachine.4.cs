/*
 * Keeps the subscriber lists for nine events of the state machine, and lets handlers be added and
 * removed from any thread without a lock. Every accessor follows the same pattern: it reads the
 * current delegate from the event's backing field and builds a new delegate from that snapshot
 * with CombineDelegates or RemoveDelegate. It then publishes the result with
 * Interlocked.CompareExchange, retrying until no other thread has changed the field in between.
 * The backing fields are shared with the rest of the partial class, and their names do not always
 * match the event names, so check the mapping before raising or clearing an event.
 */
using System;
using System.Threading;

public partial class EventStateMachine
{
    /// <summary>
    /// Subscribers to Started are stored in messageHandler, not in a field named after the event.
    /// </summary>
    public event EventHandler<StartedEventArgs> Started
    {
        add
        {
            // Snapshot of the field; every new delegate in this accessor is built from a snapshot,
            // never from a fresh read, so the exchange below can tell whether the field moved.
            EventHandler<StartedEventArgs> current = messageHandler;
            EventHandler<StartedEventArgs> previous;
            do
            {
                previous = current;
                // The new chain is built off to the side from the snapshot, and the shared field
                // is untouched until the exchange succeeds; the result is cast back because
                // CombineDelegates is called through a non-generic signature.
                EventHandler<StartedEventArgs> combined = (EventHandler<StartedEventArgs>)CombineDelegates(previous, value);
                // CompareExchange writes combined only if messageHandler still holds previous, and
                // returns whatever the field held. Example: thread A snapshots null; thread B
                // stores handler X first; A's exchange returns X, which differs from null, so A
                // loops, sets previous to X and combines X with its own value, so B's handler is
                // not lost.
                current = Interlocked.CompareExchange(ref messageHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            // Removal mirrors the add accessor: snapshot, compute, then publish only if unchanged.
            EventHandler<StartedEventArgs> current = messageHandler;
            EventHandler<StartedEventArgs> previous;
            do
            {
                previous = current;
                // The reduced chain is computed from the snapshot, so a handler added by another
                // thread after the snapshot is not dropped; on a conflict the loop recomputes from
                // the newer value.
                EventHandler<StartedEventArgs> remaining = (EventHandler<StartedEventArgs>)RemoveDelegate(previous, value);
                // If another thread changed messageHandler since the snapshot, the returned value
                // becomes the next snapshot and removal is tried again.
                current = Interlocked.CompareExchange(ref messageHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Stopped is backed by stoppedHandler and uses the same lock-free add and remove loop as
    /// Started.
    /// </summary>
    public event EventHandler<StoppedEventArgs> Stopped
    {
        add
        {
            EventHandler<StoppedEventArgs> current = stoppedHandler;
            EventHandler<StoppedEventArgs> previous;
            do
            {
                previous = current;
                // Same combine-from-snapshot step; only stoppedHandler is touched by this event.
                EventHandler<StoppedEventArgs> combined = (EventHandler<StoppedEventArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<StoppedEventArgs> current = stoppedHandler;
            EventHandler<StoppedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<StoppedEventArgs> remaining = (EventHandler<StoppedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Paused is backed by the field keepAliveHandler, so any code raising or clearing
    /// keepAliveHandler affects Paused subscribers.
    /// </summary>
    public event EventHandler<PausedEventArgs> Paused
    {
        add
        {
            EventHandler<PausedEventArgs> current = keepAliveHandler;
            EventHandler<PausedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<PausedEventArgs> combined = (EventHandler<PausedEventArgs>)CombineDelegates(previous, value);
                // Publishes into keepAliveHandler only if no concurrent add or remove replaced it
                // first.
                current = Interlocked.CompareExchange(ref keepAliveHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<PausedEventArgs> current = keepAliveHandler;
            EventHandler<PausedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<PausedEventArgs> remaining = (EventHandler<PausedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref keepAliveHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Resumed stores its subscribers in resumedHandler with the same retry loop.
    /// </summary>
    public event EventHandler<ResumedEventArgs> Resumed
    {
        add
        {
            EventHandler<ResumedEventArgs> current = resumedHandler;
            EventHandler<ResumedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<ResumedEventArgs> combined = (EventHandler<ResumedEventArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref resumedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ResumedEventArgs> current = resumedHandler;
            EventHandler<ResumedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<ResumedEventArgs> remaining = (EventHandler<ResumedEventArgs>)RemoveDelegate(previous, value);
                // A failed exchange leaves resumedHandler as the other thread wrote it; the loop
                // then retries from that value.
                current = Interlocked.CompareExchange(ref resumedHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Connected is backed by connectedHandler2.
    /// </summary>
    public event EventHandler<ConnectedEventArgs> Connected
    {
        add
        {
            EventHandler<ConnectedEventArgs> current = connectedHandler2;
            EventHandler<ConnectedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<ConnectedEventArgs> combined = (EventHandler<ConnectedEventArgs>)CombineDelegates(previous, value);
                // Only connectedHandler2 is changed here, so other connection-related fields in
                // the class are unaffected by this subscription.
                current = Interlocked.CompareExchange(ref connectedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ConnectedEventArgs> current = connectedHandler2;
            EventHandler<ConnectedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<ConnectedEventArgs> remaining = (EventHandler<ConnectedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref connectedHandler2, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// The public event is named Disconnected2 but its backing field is disconnectedHandler.
    /// </summary>
    public event EventHandler<DisconnectedEventArgs> Disconnected2
    {
        add
        {
            EventHandler<DisconnectedEventArgs> current = disconnectedHandler;
            EventHandler<DisconnectedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<DisconnectedEventArgs> combined = (EventHandler<DisconnectedEventArgs>)CombineDelegates(previous, value);
                // Retry loop as above; it ends once disconnectedHandler still held the snapshot at
                // the moment of the exchange.
                current = Interlocked.CompareExchange(ref disconnectedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<DisconnectedEventArgs> current = disconnectedHandler;
            EventHandler<DisconnectedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<DisconnectedEventArgs> remaining = (EventHandler<DisconnectedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref disconnectedHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Updated is backed by notificationHandler.
    /// </summary>
    public event EventHandler<UpdatedEventArgs> Updated
    {
        add
        {
            EventHandler<UpdatedEventArgs> current = notificationHandler;
            EventHandler<UpdatedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<UpdatedEventArgs> combined = (EventHandler<UpdatedEventArgs>)CombineDelegates(previous, value);
                // Writes into notificationHandler; a subscriber to Updated is stored here, not in
                // a field named after Updated.
                current = Interlocked.CompareExchange(ref notificationHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<UpdatedEventArgs> current = notificationHandler;
            EventHandler<UpdatedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<UpdatedEventArgs> remaining = (EventHandler<UpdatedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref notificationHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Saved is backed by savedHandler.
    /// </summary>
    public event EventHandler<SavedEventArgs> Saved
    {
        add
        {
            EventHandler<SavedEventArgs> current = savedHandler;
            EventHandler<SavedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<SavedEventArgs> combined = (EventHandler<SavedEventArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<SavedEventArgs> current = savedHandler;
            EventHandler<SavedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<SavedEventArgs> remaining = (EventHandler<SavedEventArgs>)RemoveDelegate(previous, value);
                // A removal that races with an add on savedHandler retries, so both changes end up
                // in the final chain.
                current = Interlocked.CompareExchange(ref savedHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Loaded is backed by loadedHandler.
    /// </summary>
    public event EventHandler<LoadedEventArgs> Loaded
    {
        add
        {
            EventHandler<LoadedEventArgs> current = loadedHandler;
            EventHandler<LoadedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<LoadedEventArgs> combined = (EventHandler<LoadedEventArgs>)CombineDelegates(previous, value);
                // Same publish-if-unchanged step on loadedHandler.
                current = Interlocked.CompareExchange(ref loadedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<LoadedEventArgs> current = loadedHandler;
            EventHandler<LoadedEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<LoadedEventArgs> remaining = (EventHandler<LoadedEventArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandler, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Closed carries ClosedEventArgs2 and is backed by closedHandler3.
    /// </summary>
    public event EventHandler<ClosedEventArgs2> Closed
    {
        add
        {
            EventHandler<ClosedEventArgs2> current = closedHandler3;
            EventHandler<ClosedEventArgs2> previous;
            do
            {
                previous = current;
                EventHandler<ClosedEventArgs2> combined = (EventHandler<ClosedEventArgs2>)CombineDelegates(previous, value);
                // Publishes into closedHandler3 only when no other thread has changed it since the
                // snapshot.
                current = Interlocked.CompareExchange(ref closedHandler3, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ClosedEventArgs2> current = closedHandler3;
            EventHandler<ClosedEventArgs2> previous;
            do
            {
                previous = current;
                EventHandler<ClosedEventArgs2> remaining = (EventHandler<ClosedEventArgs2>)RemoveDelegate(previous, value);
                // The last removal follows the same rule as every other accessor here: a
                // conflicting write makes the loop retry from the returned value.
                current = Interlocked.CompareExchange(ref closedHandler3, remaining, previous);
            }
            while (current != previous);
        }
    }
}
