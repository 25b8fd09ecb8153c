/*
 * Exposes eleven public events on AsyncStateHolder, each backed by its own handler field and each
 * with custom add and remove accessors instead of compiler-generated ones. Every accessor runs the
 * same lock-free retry loop. It reads the field, builds a new delegate from that snapshot with
 * CombineHandlers or RemoveHandler, and publishes it with Interlocked.CompareExchange only if the
 * field still holds the snapshot. If another thread changed the field in between, the loop starts
 * again from the value it found, so concurrent subscribers and unsubscribers do not overwrite each
 * other's changes.
 */
using System;
using System.Threading;

public partial class AsyncStateHolder
{
    /// <summary>
    /// Opened2 stores its subscribers in openedHandler2. Every later event in this file copies
    /// these add and remove accessors, changing only the field and the argument type.
    /// </summary>
    public event EventHandler<OpenedArgs2> Opened2
    {
        add
        {
            // The snapshot is taken once, before the loop. Later passes reuse the value
            // CompareExchange hands back instead of reading the field again.
            EventHandler<OpenedArgs2> current = openedHandler2;
            EventHandler<OpenedArgs2> previous;
            // The loop ends only when the value returned by CompareExchange compares equal to the
            // snapshot, which means the swap was made. Under contention it may run several times
            // before that happens.
            do
            {
                previous = current;
                // The combined delegate is built from the snapshot, not the live field, so it is
                // valid only while the field still equals previous. The cast turns
                // CombineHandlers's result back into the event's delegate type.
                EventHandler<OpenedArgs2> combined = (EventHandler<OpenedArgs2>)CombineHandlers(previous, value);
                // CompareExchange writes combined only if openedHandler2 still holds previous, and
                // it returns whatever the field held at that moment. For example, with the field
                // null, threads adding A and B both take null as their snapshot. The first swap
                // succeeds. The second returns the first thread's delegate rather than null, so
                // that thread loops and combines B onto it, leaving both subscribed.
                current = Interlocked.CompareExchange(ref openedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            // Removal mirrors add: it takes a snapshot of the field, derives the reduced delegate
            // and publishes it only if no other thread has changed the field in the meantime.
            EventHandler<OpenedArgs2> current = openedHandler2;
            EventHandler<OpenedArgs2> previous;
            do
            {
                previous = current;
                // The reduced delegate is RemoveHandler applied to the snapshot. If the field has
                // moved on, this result is discarded and recomputed on the next pass, so a handler
                // added by another thread in the meantime is not lost.
                EventHandler<OpenedArgs2> removed = (EventHandler<OpenedArgs2>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref openedHandler2, removed, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Closed3 keeps its subscribers in closedHandler2 and uses the same compare-and-swap loop. A
    /// change here never touches openedHandler2 or any other event's field.
    /// </summary>
    public event EventHandler<ClosedArgs3> Closed3
    {
        add
        {
            EventHandler<ClosedArgs3> current = closedHandler2;
            EventHandler<ClosedArgs3> previous;
            do
            {
                previous = current;
                EventHandler<ClosedArgs3> combined = (EventHandler<ClosedArgs3>)CombineHandlers(previous, value);
                // As with Opened2, a failed swap returns the newer closedHandler2 value, and that
                // value becomes the next snapshot.
                current = Interlocked.CompareExchange(ref closedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ClosedArgs3> current = closedHandler2;
            EventHandler<ClosedArgs3> previous;
            do
            {
                previous = current;
                EventHandler<ClosedArgs3> removed = (EventHandler<ClosedArgs3>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref closedHandler2, removed, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Saved carries PollBeginEvent arguments and is backed by savedHandler2. Its add and remove
    /// may run on different threads at once without a lock.
    /// </summary>
    public event EventHandler<PollBeginEvent> Saved
    {
        add
        {
            EventHandler<PollBeginEvent> current = savedHandler2;
            EventHandler<PollBeginEvent> previous;
            do
            {
                previous = current;
                EventHandler<PollBeginEvent> combined = (EventHandler<PollBeginEvent>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<PollBeginEvent> current = savedHandler2;
            EventHandler<PollBeginEvent> previous;
            do
            {
                previous = current;
                EventHandler<PollBeginEvent> removed = (EventHandler<PollBeginEvent>)RemoveHandler(previous, value);
                // If the retry finds that another thread already changed savedHandler2,
                // RemoveHandler runs again on that newer value rather than on the stale snapshot.
                current = Interlocked.CompareExchange(ref savedHandler2, removed, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Loaded3 carries PollProgressEvent arguments and is backed by loadedHandler2, with the same
    /// retry-until-swapped accessors.
    /// </summary>
    public event EventHandler<PollProgressEvent> Loaded3
    {
        add
        {
            EventHandler<PollProgressEvent> current = loadedHandler2;
            EventHandler<PollProgressEvent> previous;
            do
            {
                previous = current;
                EventHandler<PollProgressEvent> combined = (EventHandler<PollProgressEvent>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<PollProgressEvent> current = loadedHandler2;
            EventHandler<PollProgressEvent> previous;
            do
            {
                previous = current;
                EventHandler<PollProgressEvent> removed = (EventHandler<PollProgressEvent>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandler2, removed, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Changed carries PollEndedEvent arguments and is backed by changedHandler2.
    /// </summary>
    public event EventHandler<PollEndedEvent> Changed
    {
        add
        {
            EventHandler<PollEndedEvent> current = changedHandler2;
            EventHandler<PollEndedEvent> previous;
            do
            {
                previous = current;
                EventHandler<PollEndedEvent> combined = (EventHandler<PollEndedEvent>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref changedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<PollEndedEvent> current = changedHandler2;
            EventHandler<PollEndedEvent> previous;
            do
            {
                previous = current;
                EventHandler<PollEndedEvent> removed = (EventHandler<PollEndedEvent>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref changedHandler2, removed, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Reset carries ResetArgs and is backed by resetHandler, with the identical loop in both
    /// accessors.
    /// </summary>
    public event EventHandler<ResetArgs> Reset
    {
        add
        {
            EventHandler<ResetArgs> current = resetHandler;
            EventHandler<ResetArgs> previous;
            do
            {
                previous = current;
                EventHandler<ResetArgs> combined = (EventHandler<ResetArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref resetHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ResetArgs> current = resetHandler;
            EventHandler<ResetArgs> previous;
            do
            {
                previous = current;
                EventHandler<ResetArgs> removed = (EventHandler<ResetArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref resetHandler, removed, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Started carries PollClosedEvent arguments and is backed by startedHandler2.
    /// </summary>
    public event EventHandler<PollClosedEvent> Started
    {
        add
        {
            EventHandler<PollClosedEvent> current = startedHandler2;
            EventHandler<PollClosedEvent> previous;
            do
            {
                previous = current;
                EventHandler<PollClosedEvent> combined = (EventHandler<PollClosedEvent>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref startedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<PollClosedEvent> current = startedHandler2;
            EventHandler<PollClosedEvent> previous;
            do
            {
                previous = current;
                EventHandler<PollClosedEvent> removed = (EventHandler<PollClosedEvent>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref startedHandler2, removed, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Stopped3 carries PredictionLockScheduledEvent arguments and is backed by stoppedHandler2.
    /// </summary>
    public event EventHandler<PredictionLockScheduledEvent> Stopped3
    {
        add
        {
            EventHandler<PredictionLockScheduledEvent> current = stoppedHandler2;
            EventHandler<PredictionLockScheduledEvent> previous;
            do
            {
                previous = current;
                EventHandler<PredictionLockScheduledEvent> combined = (EventHandler<PredictionLockScheduledEvent>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<PredictionLockScheduledEvent> current = stoppedHandler2;
            EventHandler<PredictionLockScheduledEvent> previous;
            do
            {
                previous = current;
                EventHandler<PredictionLockScheduledEvent> removed = (EventHandler<PredictionLockScheduledEvent>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandler2, removed, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Renamed carries PredictionProgressEvent arguments and is backed by renamedHandler.
    /// </summary>
    public event EventHandler<PredictionProgressEvent> Renamed
    {
        add
        {
            EventHandler<PredictionProgressEvent> current = renamedHandler;
            EventHandler<PredictionProgressEvent> previous;
            do
            {
                previous = current;
                EventHandler<PredictionProgressEvent> combined = (EventHandler<PredictionProgressEvent>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref renamedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<PredictionProgressEvent> current = renamedHandler;
            EventHandler<PredictionProgressEvent> previous;
            do
            {
                previous = current;
                EventHandler<PredictionProgressEvent> removed = (EventHandler<PredictionProgressEvent>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref renamedHandler, removed, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Moved carries PredictionLockedEvent arguments and is backed by movedHandler.
    /// </summary>
    public event EventHandler<PredictionLockedEvent> Moved
    {
        add
        {
            EventHandler<PredictionLockedEvent> current = movedHandler;
            EventHandler<PredictionLockedEvent> previous;
            do
            {
                previous = current;
                EventHandler<PredictionLockedEvent> combined = (EventHandler<PredictionLockedEvent>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref movedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<PredictionLockedEvent> current = movedHandler;
            EventHandler<PredictionLockedEvent> previous;
            do
            {
                previous = current;
                EventHandler<PredictionLockedEvent> removed = (EventHandler<PredictionLockedEvent>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref movedHandler, removed, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Resized carries PredictionEnd arguments and is backed by resizedHandler. As with every event
    /// here, its accessors write only the single field named in their CompareExchange calls.
    /// </summary>
    public event EventHandler<PredictionEnd> Resized
    {
        add
        {
            EventHandler<PredictionEnd> current = resizedHandler;
            EventHandler<PredictionEnd> previous;
            do
            {
                previous = current;
                EventHandler<PredictionEnd> combined = (EventHandler<PredictionEnd>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref resizedHandler, combined, previous);
            }
            while (current != previous);
        }
        // The remove accessor follows the same order as every other remove here: it reads
        // resizedHandler, applies RemoveHandler to that snapshot and swaps only if the field is
        // unchanged.
        remove
        {
            EventHandler<PredictionEnd> current = resizedHandler;
            EventHandler<PredictionEnd> previous;
            do
            {
                previous = current;
                EventHandler<PredictionEnd> removed = (EventHandler<PredictionEnd>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref resizedHandler, removed, previous);
            }
            while (current != previous);
        }
    }
}
