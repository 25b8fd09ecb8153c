/*
 * Lets subscribers attach to and detach from ten events without taking a lock, and forwards a list
 * of messages to SubscribeInternal. Each add or remove accessor reads its backing field, builds a
 * new value from that snapshot with CombineHandlers or RemoveHandler, and writes it with
 * Interlocked.CompareExchange. The write only happens if the field still holds the snapshot; if
 * another thread changed it first, the accessor retries from the value it found. The backing
 * fields and both helpers are members of the partial class declared elsewhere, and this code does
 * not change them in any other way.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;

public partial class AsyncStateHolder
{
    /// <summary>
    /// Subscribers to Loaded4 are stored in loadedHandler4. The other nine events repeat these
    /// accessors exactly, each with its own field and argument type.
    /// </summary>
    public event EventHandler<LoadedArgs> Loaded4
    {
        add
        {
            // The field is read only once, before the loop. Later passes take their starting value
            // from what CompareExchange returns instead of reading the field again.
            EventHandler<LoadedArgs> current = loadedHandler4;
            EventHandler<LoadedArgs> previous;
            do
            {
                previous = current;
                // The combined value comes from the snapshot, not the live field, so it is valid
                // only if the field has not changed since. The cast throws InvalidCastException if
                // CombineHandlers returns a delegate of another type.
                var combined = (EventHandler<LoadedArgs>)CombineHandlers(previous, value);
                // CompareExchange writes combined only while loadedHandler4 still refers to
                // previous. It always returns what the field held at that moment, which becomes
                // the start of the next pass.
                current = Interlocked.CompareExchange(ref loadedHandler4, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            // Removal follows the same three steps as adding: take a snapshot, compute the reduced
            // value, and publish it only if the field is unchanged.
            EventHandler<LoadedArgs> current = loadedHandler4;
            EventHandler<LoadedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<LoadedArgs>)RemoveHandler(previous, value);
                // Example: the field holds H1+X, and this thread computes H1 from it. Meanwhile
                // another thread publishes H1+X+H2. The exchange then finds a different reference
                // and writes nothing, and the next pass starts from H1+X+H2. The other thread's H2
                // is therefore not lost.
                current = Interlocked.CompareExchange(ref loadedHandler4, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Saved2 stores its handlers in savedHandler4, so that field, not one named after Saved2, is
    /// the one to read when these subscribers are needed.
    /// </summary>
    public event EventHandler<SavedArgs2> Saved2
    {
        add
        {
            EventHandler<SavedArgs2> current = savedHandler4;
            EventHandler<SavedArgs2> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<SavedArgs2>)CombineHandlers(previous, value);
                // Without contention the loop ends after one pass. Each time another thread writes
                // the field in between, there is one more pass, and the number of retries has no
                // limit.
                current = Interlocked.CompareExchange(ref savedHandler4, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<SavedArgs2> current = savedHandler4;
            EventHandler<SavedArgs2> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<SavedArgs2>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler4, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Failed keeps its subscribers in failedHandler, using the same retry loop.
    /// </summary>
    public event EventHandler<FailedArgs> Failed
    {
        add
        {
            EventHandler<FailedArgs> current = failedHandler;
            EventHandler<FailedArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<FailedArgs>)CombineHandlers(previous, value);
                // The field is compared by reference, so a distinct delegate that looks equal
                // still counts as a change and forces another pass.
                current = Interlocked.CompareExchange(ref failedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<FailedArgs> current = failedHandler;
            EventHandler<FailedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<FailedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref failedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Cleared keeps its subscribers in clearedHandler.
    /// </summary>
    public event EventHandler<ClearedArgs> Cleared
    {
        add
        {
            EventHandler<ClearedArgs> current = clearedHandler;
            EventHandler<ClearedArgs> previous;
            do
            {
                // previous holds the value the new delegate was built from, while current is
                // overwritten by each exchange. Comparing the two shows whether this pass
                // published its result.
                previous = current;
                var combined = (EventHandler<ClearedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref clearedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ClearedArgs> current = clearedHandler;
            EventHandler<ClearedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ClearedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref clearedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Updated2 keeps its subscribers in updatedHandler2.
    /// </summary>
    public event EventHandler<UpdatedArgs> Updated2
    {
        add
        {
            EventHandler<UpdatedArgs> current = updatedHandler2;
            EventHandler<UpdatedArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<UpdatedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref updatedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<UpdatedArgs> current = updatedHandler2;
            EventHandler<UpdatedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<UpdatedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref updatedHandler2, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Removed keeps its subscribers in removedHandler. Its remove accessor only detaches a
    /// subscriber and has no link to what the event reports.
    /// </summary>
    public event EventHandler<RemovedArgs> Removed
    {
        add
        {
            EventHandler<RemovedArgs> current = removedHandler;
            EventHandler<RemovedArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<RemovedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref removedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<RemovedArgs> current = removedHandler;
            EventHandler<RemovedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<RemovedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref removedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Added keeps its subscribers in addedHandler.
    /// </summary>
    public event EventHandler<AddedArgs> Added
    {
        add
        {
            EventHandler<AddedArgs> current = addedHandler;
            EventHandler<AddedArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<AddedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref addedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<AddedArgs> current = addedHandler;
            EventHandler<AddedArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<AddedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref addedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Opened3 carries OpenedArgs3 and keeps its subscribers in openedHandler4.
    /// </summary>
    public event EventHandler<OpenedArgs3> Opened3
    {
        add
        {
            EventHandler<OpenedArgs3> current = openedHandler4;
            EventHandler<OpenedArgs3> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<OpenedArgs3>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref openedHandler4, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<OpenedArgs3> current = openedHandler4;
            EventHandler<OpenedArgs3> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<OpenedArgs3>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref openedHandler4, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Closed2 carries ClosedArgs2 and keeps its subscribers in closedHandler4.
    /// </summary>
    public event EventHandler<ClosedArgs2> Closed2
    {
        add
        {
            EventHandler<ClosedArgs2> current = closedHandler4;
            EventHandler<ClosedArgs2> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ClosedArgs2>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref closedHandler4, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ClosedArgs2> current = closedHandler4;
            EventHandler<ClosedArgs2> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ClosedArgs2>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref closedHandler4, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Refreshed carries RefreshedArgs2 and keeps its subscribers in refreshedHandler2.
    /// </summary>
    public event EventHandler<RefreshedArgs2> Refreshed
    {
        add
        {
            EventHandler<RefreshedArgs2> current = refreshedHandler2;
            EventHandler<RefreshedArgs2> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<RefreshedArgs2>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref refreshedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<RefreshedArgs2> current = refreshedHandler2;
            EventHandler<RefreshedArgs2> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<RefreshedArgs2>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref refreshedHandler2, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Returns the Boolean that SubscribeInternal produces for the same list, unchanged. The list
    /// reference is passed on without copying, and any exception from that task reaches the caller
    /// through the await.
    /// </summary>
    public async Task<bool> ValidateItemsAsync(List<MessageBase> subscriptions)
    {
        return await SubscribeInternal(subscriptions);
    }
}
