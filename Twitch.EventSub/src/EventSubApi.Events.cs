/*
 * Lets callers subscribe and unsubscribe handlers for ten notifications on the runner without
 * taking a lock. Each event has its own delegate field, and both accessors of every event follow
 * one pattern. They read the field, build a new immutable multicast delegate with the handler
 * combined in or removed, and publish it with an atomic compare-and-swap that succeeds only if the
 * field still holds the value that was read. If another thread changed the field in between, the
 * accessor retries from the fresh value, so one thread's change made through these accessors is
 * not overwritten by another's.
 */
using System;
using System.Threading;

public partial class AsyncTaskRunner
{
    /// <summary>
    /// Because add and remove are written out, += and -= on Opened run the retry loops below
    /// instead of a plain field assignment.
    /// </summary>
    public event EventHandler<OpenedArgs> Opened
    {
        // value is the handler passed with +=. A null value leaves the list as it was, because
        // Delegate.Combine returns the other operand when one is null, and the swap then stores
        // the same reference again.
        add
        {
            EventHandler<OpenedArgs> previous = null;
            EventHandler<OpenedArgs> current;
            // The field is read once before the loop. Later passes reuse the value CompareExchange
            // returns rather than reading the field again.
            current = openedHandler2;
            do
            {
                previous = current;
                EventHandler<OpenedArgs> updated;
                // Combine builds a new list with value appended and leaves previous untouched, so
                // a thread already holding the old list is unaffected. For example, [A] plus B
                // gives a new [A, B], and adding A again gives [A, B, A], so A then runs twice.
                // The cast is needed because Combine returns the base Delegate type.
                updated = (System.EventHandler<OpenedArgs>)System.Delegate.Combine(previous, value);
                // Stores updated only if openedHandler2 is still the same reference as previous,
                // and returns what the field held before. For example, thread 1 reads [A] and
                // builds [A, B] while thread 2 stores [A, C]. Thread 1's swap then fails and
                // returns [A, C], and the next pass rebuilds [A, C, B] from it.
                current = System.Threading.Interlocked.CompareExchange(ref openedHandler2, updated, previous);
            }
            while (current != previous);
        }
        // Removal uses the same read, rebuild and swap loop, with Delegate.Remove in place of
        // Combine.
        remove
        {
            EventHandler<OpenedArgs> previous = null;
            EventHandler<OpenedArgs> current;
            current = openedHandler2;
            do
            {
                previous = current;
                EventHandler<OpenedArgs> updated;
                // Delegate.Remove drops the last occurrence of value. For example, [A, B, A] minus
                // A gives [A, B], and removing the only handler gives null. Removing a handler
                // that is absent returns previous itself, so the swap succeeds at once with no
                // change.
                updated = (System.EventHandler<OpenedArgs>)System.Delegate.Remove(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref openedHandler2, updated, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Closed3 repeats the lock-free pattern against closedHandler2 for ClosedArgs2 handlers.
    /// </summary>
    public event EventHandler<ClosedArgs2> Closed3
    {
        add
        {
            EventHandler<ClosedArgs2> previous = null;
            EventHandler<ClosedArgs2> current;
            current = closedHandler2;
            do
            {
                previous = current;
                EventHandler<ClosedArgs2> updated;
                // The first subscription onto a null field stores value itself, since
                // Combine(null, A) returns A.
                updated = (System.EventHandler<ClosedArgs2>)System.Delegate.Combine(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref closedHandler2, updated, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ClosedArgs2> previous = null;
            EventHandler<ClosedArgs2> current;
            current = closedHandler2;
            do
            {
                previous = current;
                EventHandler<ClosedArgs2> updated;
                updated = (System.EventHandler<ClosedArgs2>)System.Delegate.Remove(previous, value);
                // The loop ends when CompareExchange returns previous, which means the field held
                // exactly the list that updated was built from.
                current = System.Threading.Interlocked.CompareExchange(ref closedHandler2, updated, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Connected keeps its subscribers in connectedHandler, updated only through these two loops.
    /// </summary>
    public event EventHandler<ConnectedArgs> Connected
    {
        add
        {
            EventHandler<ConnectedArgs> previous = null;
            EventHandler<ConnectedArgs> current;
            current = connectedHandler;
            do
            {
                previous = current;
                EventHandler<ConnectedArgs> updated;
                updated = (System.EventHandler<ConnectedArgs>)System.Delegate.Combine(previous, value);
                // The swap compares references, not delegate equality. Two separately built lists
                // with the same handlers are different objects, so any write in between forces one
                // more pass.
                current = System.Threading.Interlocked.CompareExchange(ref connectedHandler, updated, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ConnectedArgs> previous = null;
            EventHandler<ConnectedArgs> current;
            current = connectedHandler;
            do
            {
                previous = current;
                EventHandler<ConnectedArgs> updated;
                updated = (System.EventHandler<ConnectedArgs>)System.Delegate.Remove(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref connectedHandler, updated, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Disconnected uses the same scheme over disconnectedHandler.
    /// </summary>
    public event EventHandler<DisconnectedArgs> Disconnected
    {
        add
        {
            EventHandler<DisconnectedArgs> previous = null;
            EventHandler<DisconnectedArgs> current;
            current = disconnectedHandler;
            do
            {
                previous = current;
                EventHandler<DisconnectedArgs> updated;
                updated = (System.EventHandler<DisconnectedArgs>)System.Delegate.Combine(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref disconnectedHandler, updated, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<DisconnectedArgs> previous = null;
            EventHandler<DisconnectedArgs> current;
            current = disconnectedHandler;
            do
            {
                previous = current;
                EventHandler<DisconnectedArgs> updated;
                // Delegate.Remove(null, value) returns null, so unsubscribing when nobody is
                // subscribed stores null again and exits on the first pass.
                updated = (System.EventHandler<DisconnectedArgs>)System.Delegate.Remove(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref disconnectedHandler, updated, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Updated2 keeps its handlers in updatedHandler, following the same combine-and-swap steps.
    /// </summary>
    public event EventHandler<UpdatedArgs> Updated2
    {
        add
        {
            EventHandler<UpdatedArgs> previous = null;
            EventHandler<UpdatedArgs> current;
            current = updatedHandler;
            do
            {
                previous = current;
                EventHandler<UpdatedArgs> updated;
                updated = (System.EventHandler<UpdatedArgs>)System.Delegate.Combine(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref updatedHandler, updated, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<UpdatedArgs> previous = null;
            EventHandler<UpdatedArgs> current;
            current = updatedHandler;
            do
            {
                previous = current;
                EventHandler<UpdatedArgs> updated;
                updated = (System.EventHandler<UpdatedArgs>)System.Delegate.Remove(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref updatedHandler, updated, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Removed follows the same scheme over removedHandler, whatever its name suggests about the
    /// event it signals.
    /// </summary>
    public event EventHandler<RemovedArgs> Removed
    {
        add
        {
            EventHandler<RemovedArgs> previous = null;
            EventHandler<RemovedArgs> current;
            current = removedHandler;
            do
            {
                previous = current;
                EventHandler<RemovedArgs> updated;
                updated = (System.EventHandler<RemovedArgs>)System.Delegate.Combine(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref removedHandler, updated, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<RemovedArgs> previous = null;
            EventHandler<RemovedArgs> current;
            current = removedHandler;
            do
            {
                previous = current;
                EventHandler<RemovedArgs> updated;
                // If value is itself a multicast delegate, Remove strips its whole invocation list
                // only where that list appears as a contiguous run. For example, [A, B, C] minus
                // [B, C] gives [A], but [A, C, B] minus [B, C] stays unchanged.
                updated = (System.EventHandler<RemovedArgs>)System.Delegate.Remove(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref removedHandler, updated, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Started3 stores its subscribers in startedHandler.
    /// </summary>
    public event EventHandler<StartedArgs> Started3
    {
        add
        {
            EventHandler<StartedArgs> previous = null;
            EventHandler<StartedArgs> current;
            current = startedHandler;
            do
            {
                previous = current;
                EventHandler<StartedArgs> updated;
                updated = (System.EventHandler<StartedArgs>)System.Delegate.Combine(previous, value);
                // The loop has no retry limit. Under contention it keeps rebuilding from the
                // latest list until its own swap wins.
                current = System.Threading.Interlocked.CompareExchange(ref startedHandler, updated, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<StartedArgs> previous = null;
            EventHandler<StartedArgs> current;
            current = startedHandler;
            do
            {
                previous = current;
                EventHandler<StartedArgs> updated;
                updated = (System.EventHandler<StartedArgs>)System.Delegate.Remove(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref startedHandler, updated, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Stopped3 applies the same pattern to stoppedHandler.
    /// </summary>
    public event EventHandler<StoppedArgs> Stopped3
    {
        add
        {
            EventHandler<StoppedArgs> previous = null;
            EventHandler<StoppedArgs> current;
            current = stoppedHandler;
            do
            {
                previous = current;
                EventHandler<StoppedArgs> updated;
                updated = (System.EventHandler<StoppedArgs>)System.Delegate.Combine(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref stoppedHandler, updated, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<StoppedArgs> previous = null;
            EventHandler<StoppedArgs> current;
            current = stoppedHandler;
            do
            {
                previous = current;
                EventHandler<StoppedArgs> updated;
                // Each failed pass discards the list it built, so only the delegate that wins the
                // swap is ever visible in stoppedHandler.
                updated = (System.EventHandler<StoppedArgs>)System.Delegate.Remove(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref stoppedHandler, updated, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Failed2 keeps FailedArgs handlers in failedHandler, using identical add and remove loops.
    /// </summary>
    public event EventHandler<FailedArgs> Failed2
    {
        add
        {
            EventHandler<FailedArgs> previous = null;
            EventHandler<FailedArgs> current;
            current = failedHandler;
            do
            {
                previous = current;
                EventHandler<FailedArgs> updated;
                updated = (System.EventHandler<FailedArgs>)System.Delegate.Combine(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref failedHandler, updated, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<FailedArgs> previous = null;
            EventHandler<FailedArgs> current;
            current = failedHandler;
            do
            {
                previous = current;
                EventHandler<FailedArgs> updated;
                updated = (System.EventHandler<FailedArgs>)System.Delegate.Remove(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref failedHandler, updated, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Completed stores its handlers in completedHandler.
    /// </summary>
    public event EventHandler<CompletedArgs> Completed
    {
        add
        {
            EventHandler<CompletedArgs> previous = null;
            EventHandler<CompletedArgs> current;
            current = completedHandler;
            do
            {
                previous = current;
                EventHandler<CompletedArgs> updated;
                updated = (System.EventHandler<CompletedArgs>)System.Delegate.Combine(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref completedHandler, updated, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<CompletedArgs> previous = null;
            EventHandler<CompletedArgs> current;
            current = completedHandler;
            do
            {
                previous = current;
                EventHandler<CompletedArgs> updated;
                updated = (System.EventHandler<CompletedArgs>)System.Delegate.Remove(previous, value);
                // Delegates are immutable, so a reader that already holds the old list still holds
                // the removed handler in it after -= returns. Only later reads of completedHandler
                // see the shorter list.
                current = System.Threading.Interlocked.CompareExchange(ref completedHandler, updated, previous);
            }
            while (current != previous);
        }
    }
}
