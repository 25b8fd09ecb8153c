/*
 * Keeps eleven subscriber lists of the partial class in backing delegate fields, one per event,
 * and lets callers add or remove handlers from any thread without a lock. Every accessor runs the
 * same loop: it reads the current delegate, builds a new combined or reduced delegate from it, and
 * publishes the new one with Interlocked.CompareExchange only if the field still holds what was
 * read. If another thread swapped the field in between, the loop repeats against the newer value,
 * so no concurrent subscription is lost. Delegates are immutable, so a reader of a field always
 * sees one complete list, either the old one or the new one.
 */
using System;
using System.Threading;

public partial class AsyncTaskRunner
{
    /// <summary>
    /// Subscriptions to Opened2 live in openedHandlers; a null field means no subscribers, and
    /// Delegate.Combine treats that as an empty list.
    /// </summary>
    public event EventHandler<OpenedEventArgs> Opened2
    {
        add
        {
            // A single snapshot of the field is taken before the loop. On a retry, current already
            // holds the newer value returned by CompareExchange, so the field is not read again.
            EventHandler<OpenedEventArgs> current = openedHandlers, previous;
            do
            {
                // Worked race: the field holds A, and two threads add B and C at once. The first
                // thread's swap succeeds and stores A+B. The second thread's CompareExchange
                // returns A+B, which is not its previous A, so it loops and stores A+B+C.
                previous = current;
                // Combine returns a new delegate and leaves previous unchanged. With previous null
                // the result is value itself, and with value null the result is previous. Adding
                // the same handler twice puts it in the list twice.
                var combined = (EventHandler<OpenedEventArgs>)Delegate.Combine(previous, value);
                // CompareExchange writes combined only if the field still references previous, and
                // it always returns what the field held before the call. Reference equality of
                // that return with previous is therefore the success test.
                current = Interlocked.CompareExchange(ref openedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            // Removal uses the same compare-and-swap loop, so a remove racing with an add on
            // another thread cannot drop either change.
            EventHandler<OpenedEventArgs> current = openedHandlers, previous;
            do
            {
                previous = current;
                // Delegate.Remove takes out the last occurrence of value's invocation list. If
                // that leaves nothing, the result is null, which puts the event back in its
                // no-subscriber state.
                var reduced = (EventHandler<OpenedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref openedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Closed4 follows the Opened2 pattern over closedHandlers, with the same retry on a lost swap.
    /// </summary>
    public event EventHandler<ClosedEventArgs> Closed4
    {
        add
        {
            EventHandler<ClosedEventArgs> current = closedHandlers, previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ClosedEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref closedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ClosedEventArgs> current = closedHandlers, previous;
            do
            {
                previous = current;
                // Removing a handler that was never added returns previous unchanged. The swap
                // then stores the same reference, succeeds, and the loop exits after one pass.
                var reduced = (EventHandler<ClosedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref closedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Started keeps its list in startedHandlers. An add and a remove of the same handler can
    /// interleave freely, and the final list reflects both in whatever order their swaps landed.
    /// </summary>
    public event EventHandler<StartedEventArgs> Started
    {
        add
        {
            EventHandler<StartedEventArgs> current = startedHandlers, previous;
            do
            {
                previous = current;
                var combined = (EventHandler<StartedEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref startedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<StartedEventArgs> current = startedHandlers, previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<StartedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref startedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Stopped works the same way over stoppedHandlers. The loop has no retry limit, so under heavy
    /// contention an accessor simply spins until its swap wins.
    /// </summary>
    public event EventHandler<StoppedEventArgs> Stopped
    {
        add
        {
            EventHandler<StoppedEventArgs> current = stoppedHandlers, previous;
            do
            {
                previous = current;
                var combined = (EventHandler<StoppedEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<StoppedEventArgs> current = stoppedHandlers, previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<StoppedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Updated keeps its subscribers in updatedHandlers using the same lock-free add and remove
    /// loops.
    /// </summary>
    public event EventHandler<UpdatedEventArgs> Updated
    {
        add
        {
            EventHandler<UpdatedEventArgs> current = updatedHandlers, previous;
            do
            {
                previous = current;
                var combined = (EventHandler<UpdatedEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref updatedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<UpdatedEventArgs> current = updatedHandlers, previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<UpdatedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref updatedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Refreshed keeps its subscribers in refreshedHandlers. The cast after Combine or Remove is
    /// needed because both methods return the base Delegate type.
    /// </summary>
    public event EventHandler<RefreshedEventArgs> Refreshed
    {
        add
        {
            EventHandler<RefreshedEventArgs> current = refreshedHandlers, previous;
            do
            {
                previous = current;
                var combined = (EventHandler<RefreshedEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref refreshedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<RefreshedEventArgs> current = refreshedHandlers, previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<RefreshedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref refreshedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Saved2 uses savedHandlers and the same compare-and-swap loop as Opened2.
    /// </summary>
    public event EventHandler<SavedEventArgs> Saved2
    {
        add
        {
            EventHandler<SavedEventArgs> current = savedHandlers, previous;
            do
            {
                previous = current;
                var combined = (EventHandler<SavedEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref savedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<SavedEventArgs> current = savedHandlers, previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<SavedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref savedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Loaded uses loadedHandlers. A null value passed to add or remove leaves the list as it was,
    /// because Combine and Remove then return previous.
    /// </summary>
    public event EventHandler<LoadedEventArgs> Loaded
    {
        add
        {
            EventHandler<LoadedEventArgs> current = loadedHandlers, previous;
            do
            {
                previous = current;
                var combined = (EventHandler<LoadedEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<LoadedEventArgs> current = loadedHandlers, previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<LoadedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Resized keeps its subscribers in resizedHandlers with the same loop.
    /// </summary>
    public event EventHandler<ResizedEventArgs> Resized
    {
        add
        {
            EventHandler<ResizedEventArgs> current = resizedHandlers, previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ResizedEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref resizedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ResizedEventArgs> current = resizedHandlers, previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<ResizedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref resizedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Moved keeps its subscribers in movedHandlers with the same loop.
    /// </summary>
    public event EventHandler<MovedEventArgs> Moved
    {
        add
        {
            EventHandler<MovedEventArgs> current = movedHandlers, previous;
            do
            {
                previous = current;
                var combined = (EventHandler<MovedEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref movedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<MovedEventArgs> current = movedHandlers, previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<MovedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref movedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Renamed keeps its subscribers in renamedHandlers. As with every event here, removing a
    /// handler that was added twice takes out only one of its two entries.
    /// </summary>
    public event EventHandler<RenamedEventArgs> Renamed
    {
        add
        {
            EventHandler<RenamedEventArgs> current = renamedHandlers, previous;
            do
            {
                previous = current;
                var combined = (EventHandler<RenamedEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref renamedHandlers, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<RenamedEventArgs> current = renamedHandlers, previous;
            do
            {
                previous = current;
                // If value was added as a combined delegate of several handlers, Remove matches
                // that whole sequence as one contiguous run. Handlers added separately are not
                // taken out by such a removal.
                var reduced = (EventHandler<RenamedEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref renamedHandlers, reduced, previous);
            } while (!ReferenceEquals(current, previous));
        }
    }
}
