/*
 * Holds the subscription logic for eleven events, and lets threads add and remove handlers at the
 * same time without losing each other's changes. Every event has its own backing field and uses
 * the same lock-free loop. The loop reads the field, builds a new handler value with
 * CombineHandlers or RemoveHandler, and publishes it with Interlocked.CompareExchange only if the
 * field still holds the value that was read. No lock is taken and calls need no order. The events
 * are not raised in this code, so a reader sees whichever complete handler value was last
 * published.
 */
using System;

public partial class AsyncStateHolder
{
    /// <summary>
    /// The add and remove loops here are the pattern for every event below: a subscribe or
    /// unsubscribe becomes one atomic swap of the valueChangedHandler field.
    /// </summary>
    public event EventHandler<ValueChangedArgs> ValueChanged
    {
        add
        {
            // Both locals are set again on each pass, so a retry never reuses a handler value
            // computed from an old snapshot.
            EventHandler<ValueChangedArgs> original;
            EventHandler<ValueChangedArgs> updated;
            do
            {
                // Takes a snapshot of the current subscribers. Every later step works on this
                // copy, never on the live field.
                original = valueChangedHandler;
                // The cast throws InvalidCastException if CombineHandlers returns a delegate that
                // is not an EventHandler of ValueChangedArgs. In that case the field is left
                // unchanged.
                updated = (EventHandler<ValueChangedArgs>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref valueChangedHandler, updated, original));
        }
        // Unsubscribing uses the same retry loop as subscribing. Without it, a removal could
        // overwrite a handler that another thread added at the same moment.
        remove
        {
            EventHandler<ValueChangedArgs> original;
            EventHandler<ValueChangedArgs> updated;
            do
            {
                original = valueChangedHandler;
                // The new value comes only from the snapshot, so RemoveHandler never sees a field
                // that changes while it runs.
                updated = (EventHandler<ValueChangedArgs>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref valueChangedHandler, updated, original));
        }
    }

    /// <summary>
    /// Started2 keeps its subscribers in startedHandler3. The loop is the same as for ValueChanged,
    /// so adding and removing here never touches another event's field.
    /// </summary>
    public event EventHandler<StartedArgs> Started2
    {
        add
        {
            EventHandler<StartedArgs> original;
            EventHandler<StartedArgs> updated;
            do
            {
                // Example of a race: threads A and B both read null here. A's exchange stores A's
                // handler first. B's exchange then returns A's handler, which differs from B's
                // null snapshot, so B loops again. On the next pass B reads A's handler and
                // combines onto it, and both subscriptions survive.
                original = startedHandler3;
                updated = (EventHandler<StartedArgs>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref startedHandler3, updated, original));
        }
        remove
        {
            EventHandler<StartedArgs> original;
            EventHandler<StartedArgs> updated;
            do
            {
                original = startedHandler3;
                updated = (EventHandler<StartedArgs>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref startedHandler3, updated, original));
        }
    }

    /// <summary>
    /// Stopped uses stoppedHandler3 and the same compare-and-retry steps.
    /// </summary>
    public event EventHandler<StoppedArgs> Stopped
    {
        add
        {
            EventHandler<StoppedArgs> original;
            EventHandler<StoppedArgs> updated;
            do
            {
                original = stoppedHandler3;
                // If the exchange fails, this handler value is dropped and rebuilt on the next
                // pass. Any side effect of CombineHandlers can therefore run more than once for a
                // single subscription.
                updated = (EventHandler<StoppedArgs>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref stoppedHandler3, updated, original));
        }
        remove
        {
            EventHandler<StoppedArgs> original;
            EventHandler<StoppedArgs> updated;
            do
            {
                original = stoppedHandler3;
                updated = (EventHandler<StoppedArgs>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref stoppedHandler3, updated, original));
        }
    }

    /// <summary>
    /// Opened stores its subscribers in openedHandler3.
    /// </summary>
    public event EventHandler<OpenedArgs> Opened
    {
        add
        {
            EventHandler<OpenedArgs> original;
            EventHandler<OpenedArgs> updated;
            do
            {
                original = openedHandler3;
                updated = (EventHandler<OpenedArgs>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref openedHandler3, updated, original));
        }
        // A removal that races with an add on this event is retried until one exchange succeeds
        // against an unchanged field.
        remove
        {
            EventHandler<OpenedArgs> original;
            EventHandler<OpenedArgs> updated;
            do
            {
                original = openedHandler3;
                updated = (EventHandler<OpenedArgs>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref openedHandler3, updated, original));
        }
    }

    /// <summary>
    /// Closed4 uses closedHandler3. Its add and remove loops are the same as those above.
    /// </summary>
    public event EventHandler<ClosedArgs> Closed4
    {
        add
        {
            EventHandler<ClosedArgs> original;
            EventHandler<ClosedArgs> updated;
            do
            {
                original = closedHandler3;
                updated = (EventHandler<ClosedArgs>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref closedHandler3, updated, original));
        }
        remove
        {
            EventHandler<ClosedArgs> original;
            EventHandler<ClosedArgs> updated;
            do
            {
                original = closedHandler3;
                updated = (EventHandler<ClosedArgs>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref closedHandler3, updated, original));
        }
    }

    /// <summary>
    /// Saved3 keeps its subscribers in savedHandler3.
    /// </summary>
    public event EventHandler<SavedArgs> Saved3
    {
        add
        {
            EventHandler<SavedArgs> original;
            EventHandler<SavedArgs> updated;
            do
            {
                original = savedHandler3;
                // The new handler value is built outside any lock. The retry loop, not blocking,
                // keeps concurrent subscribers from overwriting each other.
                updated = (EventHandler<SavedArgs>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref savedHandler3, updated, original));
        }
        remove
        {
            EventHandler<SavedArgs> original;
            EventHandler<SavedArgs> updated;
            do
            {
                original = savedHandler3;
                updated = (EventHandler<SavedArgs>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref savedHandler3, updated, original));
        }
    }

    /// <summary>
    /// Loaded2 publishes changes to loadedHandler3 through the same exchange.
    /// </summary>
    public event EventHandler<LoadedArgs2> Loaded2
    {
        add
        {
            EventHandler<LoadedArgs2> original;
            EventHandler<LoadedArgs2> updated;
            do
            {
                original = loadedHandler3;
                updated = (EventHandler<LoadedArgs2>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref loadedHandler3, updated, original));
        }
        remove
        {
            EventHandler<LoadedArgs2> original;
            EventHandler<LoadedArgs2> updated;
            do
            {
                original = loadedHandler3;
                updated = (EventHandler<LoadedArgs2>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref loadedHandler3, updated, original));
        }
    }

    /// <summary>
    /// Faulted3 uses faultedHandler2. The backing field names do not follow one numbering pattern,
    /// so match each event to its field before editing.
    /// </summary>
    public event EventHandler<FaultedArgs> Faulted3
    {
        add
        {
            EventHandler<FaultedArgs> original;
            EventHandler<FaultedArgs> updated;
            do
            {
                original = faultedHandler2;
                // A retry happens only when another add or remove on this same event gets in
                // between the read and the exchange.
                updated = (EventHandler<FaultedArgs>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref faultedHandler2, updated, original));
        }
        remove
        {
            EventHandler<FaultedArgs> original;
            EventHandler<FaultedArgs> updated;
            do
            {
                original = faultedHandler2;
                updated = (EventHandler<FaultedArgs>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref faultedHandler2, updated, original));
        }
    }

    /// <summary>
    /// Completed stores its subscribers in completedHandler2.
    /// </summary>
    public event EventHandler<CompletedArgs> Completed
    {
        add
        {
            EventHandler<CompletedArgs> original;
            EventHandler<CompletedArgs> updated;
            do
            {
                original = completedHandler2;
                updated = (EventHandler<CompletedArgs>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref completedHandler2, updated, original));
        }
        remove
        {
            EventHandler<CompletedArgs> original;
            EventHandler<CompletedArgs> updated;
            do
            {
                original = completedHandler2;
                updated = (EventHandler<CompletedArgs>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref completedHandler2, updated, original));
        }
    }

    /// <summary>
    /// Refreshed keeps its subscribers in refreshedHandler.
    /// </summary>
    public event EventHandler<RefreshedArgs> Refreshed
    {
        add
        {
            EventHandler<RefreshedArgs> original;
            EventHandler<RefreshedArgs> updated;
            do
            {
                original = refreshedHandler;
                // Under heavy contention the loop can run several times, but each pass starts from
                // the latest published value.
                updated = (EventHandler<RefreshedArgs>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref refreshedHandler, updated, original));
        }
        remove
        {
            EventHandler<RefreshedArgs> original;
            EventHandler<RefreshedArgs> updated;
            do
            {
                original = refreshedHandler;
                updated = (EventHandler<RefreshedArgs>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref refreshedHandler, updated, original));
        }
    }

    /// <summary>
    /// Cancelled passes ModeratorSessionEvent as its event argument type. It keeps its subscribers
    /// in cancelledHandler through the same compare-and-retry steps.
    /// </summary>
    public event EventHandler<ModeratorSessionEvent> Cancelled
    {
        add
        {
            EventHandler<ModeratorSessionEvent> original;
            EventHandler<ModeratorSessionEvent> updated;
            do
            {
                // The field is read again on every pass. If the snapshot were taken outside the
                // loop, a failed exchange would repeat forever.
                original = cancelledHandler;
                updated = (EventHandler<ModeratorSessionEvent>)CombineHandlers(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref cancelledHandler, updated, original));
        }
        remove
        {
            EventHandler<ModeratorSessionEvent> original;
            EventHandler<ModeratorSessionEvent> updated;
            do
            {
                original = cancelledHandler;
                // The loop ends once the exchange finds the field still equal to this pass's
                // snapshot and writes the updated value.
                updated = (EventHandler<ModeratorSessionEvent>)RemoveHandler(original, value);
            }
            while (original != System.Threading.Interlocked.CompareExchange(ref cancelledHandler, updated, original));
        }
    }
}
