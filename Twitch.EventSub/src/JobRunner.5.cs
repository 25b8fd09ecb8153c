/*
 * Lets callers subscribe to and unsubscribe from ten events without taking a lock. Each event
 * keeps its handlers in one delegate field of the class, and every accessor runs the same loop. It
 * reads the field, builds a new delegate from that snapshot with CombineHandlers or RemoveHandler,
 * and publishes it with Interlocked.CompareExchange. The new delegate is stored only if no other
 * thread changed the field in between. Otherwise the loop repeats on the value that thread stored,
 * so concurrent subscribers never overwrite each other.
 */
using System;
using System.Threading;

public partial class JobRunner
{
    /// <summary>
    /// Raises nothing itself; only the add and remove accessors are defined here, and they keep the
    /// handler list in openedHandler2. This accessor pair is commented in detail; the other nine
    /// events repeat it with their own field and argument type.
    /// </summary>
    public event EventHandler<OpenedArgs> Opened
    {
        add
        {
            // An unlocked snapshot of the field, which may already be stale when it is used. The
            // loop below detects that instead of preventing it.
            var current = openedHandler2;
            EventHandler<OpenedArgs> original;
            // Each pass builds its result only from original, which is the value this thread
            // believes is current, so a failed pass discards nothing shared.
            do
            {
                original = current;
                // The helper's result is cast back to the event's handler type before it is
                // stored. A null result casts to null and would leave the event with no
                // subscribers.
                var combined = (EventHandler<OpenedArgs>)CombineHandlers(original, value);
                // CompareExchange always returns what the field held just before the call, but
                // writes combined only if that was the same reference as original. For example,
                // thread A reads H1 and thread B then stores H1+H2. A's exchange returns H1+H2,
                // which is not H1, so A loops and combines onto H1+H2, keeping B's handler.
                current = Interlocked.CompareExchange(ref openedHandler2, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        // Mirrors add: whatever RemoveHandler returns for the snapshot is swapped in under the
        // same compare-and-retry rule. The loop ends on the first pass where the field was
        // untouched.
        remove
        {
            var current = openedHandler2;
            EventHandler<OpenedArgs> original;
            do
            {
                original = current;
                // Works on the snapshot only, so a handler added by another thread after the read
                // is not lost. The exchange fails and the removal is redone on the newer list.
                var reduced = (EventHandler<OpenedArgs>)RemoveHandler(original, value);
                // The comparison after this line uses reference identity rather than delegate
                // equality. A different delegate instance with the same targets still counts as a
                // concurrent change and forces a retry.
                current = Interlocked.CompareExchange(ref openedHandler2, reduced, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same lock-free pattern as Opened, keeping its handlers in closedHandler2.
    /// </summary>
    public event EventHandler<ClosedArgs> Closed
    {
        add
        {
            var current = closedHandler2;
            EventHandler<ClosedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<ClosedArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref closedHandler2, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            var current = closedHandler2;
            EventHandler<ClosedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ClosedArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref closedHandler2, reduced, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, over updatedHandler2 with UpdatedArgs.
    /// </summary>
    public event EventHandler<UpdatedArgs> Updated2
    {
        add
        {
            var current = updatedHandler2;
            EventHandler<UpdatedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<UpdatedArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref updatedHandler2, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            var current = updatedHandler2;
            EventHandler<UpdatedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<UpdatedArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref updatedHandler2, reduced, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, but its backing field is refreshedHandler, without the 2 suffix used by
    /// Opened, Closed, Updated2, Started2 and Stopped2.
    /// </summary>
    public event EventHandler<RefreshedArgs3> Refreshed2
    {
        add
        {
            var current = refreshedHandler;
            EventHandler<RefreshedArgs3> original;
            do
            {
                original = current;
                var combined = (EventHandler<RefreshedArgs3>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref refreshedHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            var current = refreshedHandler;
            EventHandler<RefreshedArgs3> original;
            do
            {
                original = current;
                var reduced = (EventHandler<RefreshedArgs3>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref refreshedHandler, reduced, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, over startedHandler2.
    /// </summary>
    public event EventHandler<StartedArgs> Started2
    {
        add
        {
            var current = startedHandler2;
            EventHandler<StartedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<StartedArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref startedHandler2, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            var current = startedHandler2;
            EventHandler<StartedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<StartedArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref startedHandler2, reduced, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, over stoppedHandler2.
    /// </summary>
    public event EventHandler<StoppedArgs> Stopped2
    {
        add
        {
            var current = stoppedHandler2;
            EventHandler<StoppedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<StoppedArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref stoppedHandler2, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            var current = stoppedHandler2;
            EventHandler<StoppedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<StoppedArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref stoppedHandler2, reduced, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, over savedHandler with SavedArgs.
    /// </summary>
    public event EventHandler<SavedArgs> Saved
    {
        add
        {
            var current = savedHandler;
            EventHandler<SavedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<SavedArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref savedHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            var current = savedHandler;
            EventHandler<SavedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<SavedArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref savedHandler, reduced, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, over deletedHandler.
    /// </summary>
    public event EventHandler<DeletedArgs> Deleted
    {
        add
        {
            var current = deletedHandler;
            EventHandler<DeletedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<DeletedArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref deletedHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            var current = deletedHandler;
            EventHandler<DeletedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<DeletedArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref deletedHandler, reduced, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, over loadedHandler.
    /// </summary>
    public event EventHandler<LoadedArgs> Loaded
    {
        add
        {
            var current = loadedHandler;
            EventHandler<LoadedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<LoadedArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref loadedHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            var current = loadedHandler;
            EventHandler<LoadedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<LoadedArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref loadedHandler, reduced, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, over clearedHandler; it is the last event whose accessors follow this loop.
    /// </summary>
    public event EventHandler<ClearedArgs> Cleared
    {
        add
        {
            var current = clearedHandler;
            EventHandler<ClearedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<ClearedArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref clearedHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            var current = clearedHandler;
            EventHandler<ClearedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ClearedArgs>)RemoveHandler(original, value);
                // As in every other accessor, the swap succeeds only when clearedHandler still
                // equals original. Removing a handler therefore takes as many passes as there were
                // interfering writes.
                current = Interlocked.CompareExchange(ref clearedHandler, reduced, original);
            } while (!ReferenceEquals(current, original));
        }
    }
}
