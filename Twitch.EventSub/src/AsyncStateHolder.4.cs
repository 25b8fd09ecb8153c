/*
 * Declares ten public events on AsyncStateHolder, each stored in its own handler field, with add
 * and remove accessors written out explicitly. Every accessor runs the same lock-free loop. It
 * takes a snapshot of the backing field, builds a new delegate from that snapshot with
 * CombineHandlers or RemoveHandler, and publishes it with Interlocked.CompareExchange. If another
 * thread replaced the field in the meantime, the exchange writes nothing and the loop retries
 * against the value it found. Because of this, concurrent subscribes and unsubscribes on the same
 * event are not lost.
 */
using System;
using System.Threading;

public partial class AsyncStateHolder
{
    /// <summary>
    /// Subscriptions to Changed2 live in changedHandler. The add and remove bodies below are the
    /// pattern that every other event in this file repeats, with only the field and the event-args
    /// type changed.
    /// </summary>
    public event EventHandler<ChangedEventArgs> Changed2
    {
        add
        {
            // One unsynchronized read of the field serves as the first guess; if it is stale, the
            // loop corrects it, so no lock is taken.
            EventHandler<ChangedEventArgs> eventHandler = this.changedHandler;
            EventHandler<ChangedEventArgs> eventHandler2;
            do
            {
                // eventHandler2 is both the snapshot the new value is built from and the comparand
                // the exchange checks against, while eventHandler receives whatever the field
                // actually held.
                eventHandler2 = eventHandler;
                // The new delegate is derived only from the snapshot, never from the live field,
                // so a concurrent writer cannot leave it half-based on two states. The cast back
                // to EventHandler<ChangedEventArgs> throws InvalidCastException if CombineHandlers
                // returns a delegate of another type.
                EventHandler<ChangedEventArgs> value2 = (EventHandler<ChangedEventArgs>)CombineHandlers(eventHandler2, value);
                // The exchange writes value2 only if changedHandler still references the snapshot,
                // and it returns the reference it found either way. For example: this thread
                // snapshots null, another thread installs h1, and this exchange then sees h1,
                // writes nothing and returns h1. The while test then finds h1 differs from null,
                // so the next pass combines value with h1 and h1 is kept.
                eventHandler = Interlocked.CompareExchange(ref this.changedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        // Removal mirrors add, with RemoveHandler deriving the new list from the snapshot. The
        // while test casts to object so it compares references rather than using the value
        // equality of the delegate == operator.
        remove
        {
            EventHandler<ChangedEventArgs> eventHandler = this.changedHandler;
            EventHandler<ChangedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // Whatever RemoveHandler returns, null included, is installed when the exchange
                // succeeds; no separate check for an emptied subscriber list is made here.
                EventHandler<ChangedEventArgs> value2 = (EventHandler<ChangedEventArgs>)RemoveHandler(eventHandler2, value);
                // A mismatch means another add or remove landed first. Retrying against the
                // returned value keeps that change instead of overwriting it with a list computed
                // from old data.
                eventHandler = Interlocked.CompareExchange(ref this.changedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Updated repeats the pattern over updatedHandler. Each event has its own field, so contention
    /// on one event never forces retries on another.
    /// </summary>
    public event EventHandler<UpdatedEventArgs> Updated
    {
        add
        {
            EventHandler<UpdatedEventArgs> eventHandler = this.updatedHandler;
            EventHandler<UpdatedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<UpdatedEventArgs> value2 = (EventHandler<UpdatedEventArgs>)CombineHandlers(eventHandler2, value);
                // The loop exits only once CompareExchange returns the same reference that was
                // used as the comparand, meaning this thread's value2 is the one now stored.
                eventHandler = Interlocked.CompareExchange(ref this.updatedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<UpdatedEventArgs> eventHandler = this.updatedHandler;
            EventHandler<UpdatedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<UpdatedEventArgs> value2 = (EventHandler<UpdatedEventArgs>)RemoveHandler(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.updatedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Loaded uses loadedHandler with the same snapshot, compute and exchange steps.
    /// </summary>
    public event EventHandler<LoadedEventArgs> Loaded
    {
        add
        {
            EventHandler<LoadedEventArgs> eventHandler = this.loadedHandler;
            EventHandler<LoadedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<LoadedEventArgs> value2 = (EventHandler<LoadedEventArgs>)CombineHandlers(eventHandler2, value);
                // Under heavy concurrent subscription, a thread may compute value2 several times;
                // each failed attempt is discarded without touching the field.
                eventHandler = Interlocked.CompareExchange(ref this.loadedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<LoadedEventArgs> eventHandler = this.loadedHandler;
            EventHandler<LoadedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<LoadedEventArgs> value2 = (EventHandler<LoadedEventArgs>)RemoveHandler(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.loadedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Saved4 is backed by savedHandler and follows the identical add and remove loops.
    /// </summary>
    public event EventHandler<SavedEventArgs> Saved4
    {
        add
        {
            EventHandler<SavedEventArgs> eventHandler = this.savedHandler;
            EventHandler<SavedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<SavedEventArgs> value2 = (EventHandler<SavedEventArgs>)CombineHandlers(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.savedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<SavedEventArgs> eventHandler = this.savedHandler;
            EventHandler<SavedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // As with the other removals, the new list is built from the snapshot so that a
                // handler added concurrently by another thread survives the retry.
                EventHandler<SavedEventArgs> value2 = (EventHandler<SavedEventArgs>)RemoveHandler(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.savedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Opening stores its subscribers in openingHandler using the same lock-free pattern.
    /// </summary>
    public event EventHandler<OpeningEventArgs> Opening
    {
        add
        {
            EventHandler<OpeningEventArgs> eventHandler = this.openingHandler;
            EventHandler<OpeningEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<OpeningEventArgs> value2 = (EventHandler<OpeningEventArgs>)CombineHandlers(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.openingHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<OpeningEventArgs> eventHandler = this.openingHandler;
            EventHandler<OpeningEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<OpeningEventArgs> value2 = (EventHandler<OpeningEventArgs>)RemoveHandler(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.openingHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Closing is backed by closingHandler. Add and remove differ only in whether CombineHandlers
    /// or RemoveHandler produces the candidate value.
    /// </summary>
    public event EventHandler<ClosingEventArgs> Closing
    {
        add
        {
            EventHandler<ClosingEventArgs> eventHandler = this.closingHandler;
            EventHandler<ClosingEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ClosingEventArgs> value2 = (EventHandler<ClosingEventArgs>)CombineHandlers(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.closingHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<ClosingEventArgs> eventHandler = this.closingHandler;
            EventHandler<ClosingEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ClosingEventArgs> value2 = (EventHandler<ClosingEventArgs>)RemoveHandler(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.closingHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Faulted2 keeps its subscribers in faultedHandler, updated through the same CompareExchange
    /// retry loop.
    /// </summary>
    public event EventHandler<FaultedEventArgs> Faulted2
    {
        add
        {
            EventHandler<FaultedEventArgs> eventHandler = this.faultedHandler;
            EventHandler<FaultedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<FaultedEventArgs> value2 = (EventHandler<FaultedEventArgs>)CombineHandlers(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.faultedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<FaultedEventArgs> eventHandler = this.faultedHandler;
            EventHandler<FaultedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<FaultedEventArgs> value2 = (EventHandler<FaultedEventArgs>)RemoveHandler(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.faultedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Completed2 stores subscribers in completedHandler, with the same snapshot-based combine and
    /// exchange.
    /// </summary>
    public event EventHandler<CompletedEventArgs> Completed2
    {
        add
        {
            EventHandler<CompletedEventArgs> eventHandler = this.completedHandler;
            EventHandler<CompletedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<CompletedEventArgs> value2 = (EventHandler<CompletedEventArgs>)CombineHandlers(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.completedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<CompletedEventArgs> eventHandler = this.completedHandler;
            EventHandler<CompletedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<CompletedEventArgs> value2 = (EventHandler<CompletedEventArgs>)RemoveHandler(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.completedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Started is backed by startedHandler. Its accessors repeat the loop, so the same ordering
    /// holds: read, compute from the snapshot, then exchange.
    /// </summary>
    public event EventHandler<StartedEventArgs> Started
    {
        add
        {
            EventHandler<StartedEventArgs> eventHandler = this.startedHandler;
            EventHandler<StartedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<StartedEventArgs> value2 = (EventHandler<StartedEventArgs>)CombineHandlers(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.startedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<StartedEventArgs> eventHandler = this.startedHandler;
            EventHandler<StartedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<StartedEventArgs> value2 = (EventHandler<StartedEventArgs>)RemoveHandler(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.startedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Stopped2 keeps its subscribers in stoppedHandler and repeats the lock-free add and remove
    /// pattern used by every event above.
    /// </summary>
    public event EventHandler<StoppedEventArgs> Stopped2
    {
        add
        {
            EventHandler<StoppedEventArgs> eventHandler = this.stoppedHandler;
            EventHandler<StoppedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<StoppedEventArgs> value2 = (EventHandler<StoppedEventArgs>)CombineHandlers(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.stoppedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<StoppedEventArgs> eventHandler = this.stoppedHandler;
            EventHandler<StoppedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<StoppedEventArgs> value2 = (EventHandler<StoppedEventArgs>)RemoveHandler(eventHandler2, value);
                // As in every remove accessor here, success requires the field to still reference
                // the snapshot; otherwise the loop recomputes from the returned reference.
                eventHandler = Interlocked.CompareExchange(ref this.stoppedHandler, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }
}
