/*
 * Exposes ten events on the listener. Each keeps its subscribers in its own handler field, and its
 * add and remove accessors update that field without a lock. Every accessor follows one pattern:
 * it snapshots the field, builds a new handler from the snapshot with CombineHandlers or
 * RemoveHandler, and publishes it with Interlocked.CompareExchange. If another thread replaced the
 * field in the meantime, it retries. Each helper result is cast back to the event's handler type.
 */
using System;
using System.Threading;

public partial class EventSubListener
{
    #region Events
    /// <summary>
    /// Subscriptions go to connectedHandler4. Concurrent add and remove calls from several threads
    /// are settled by the retry loops below rather than by blocking.
    /// </summary>
    public event EventHandler<TagArgs> Connected3
    {
        add
        {
            // The field is read once before the loop as the first guess. Later rounds reuse the
            // value CompareExchange hands back instead of reading the field again.
            EventHandler<TagArgs> current = connectedHandler4;
            EventHandler<TagArgs> previous;
            // The loop exits only when the exchange returns the snapshot it expected, meaning this
            // thread's write took effect. Under contention it may run several rounds, each costing
            // one helper call and one exchange.
            do
            {
                // previous is the snapshot the new value is built from, and the exchange succeeds
                // only if the field still holds it.
                previous = current;
                // The combined handler is derived from the snapshot, not the live field, so it is
                // thrown away if the snapshot turns out stale.
                EventHandler<TagArgs> combined = (EventHandler<TagArgs>)CombineHandlers(previous, value);
                // CompareExchange writes combined only when the field still equals previous, and
                // it returns whatever it found. Example: this thread snapshots S, then another
                // subscriber swaps the field to T. The call sees T, writes nothing and returns T,
                // so the loop combines value into T and both subscriptions are kept.
                current = Interlocked.CompareExchange(ref connectedHandler4, combined, previous);
            }
            while (current != previous);
        }
        // Removal uses the same snapshot-and-retry scheme, so an unsubscribe racing with a
        // subscribe cannot undo the other thread's change.
        remove
        {
            EventHandler<TagArgs> current = connectedHandler4;
            EventHandler<TagArgs> previous;
            do
            {
                previous = current;
                // RemoveHandler works on the snapshot, and its result is published as is once the
                // exchange succeeds.
                EventHandler<TagArgs> reduced = (EventHandler<TagArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref connectedHandler4, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Disconnected3 repeats the pattern on disconnectedHandler3. Fields of different events are
    /// updated independently, so no ordering holds between subscriptions to different events.
    /// </summary>
    public event EventHandler<UserArgs> Disconnected3
    {
        add
        {
            EventHandler<UserArgs> current = disconnectedHandler3;
            EventHandler<UserArgs> previous;
            do
            {
                previous = current;
                // The cast throws InvalidCastException if CombineHandlers returns a delegate of
                // another type. A null result passes the cast.
                EventHandler<UserArgs> combined = (EventHandler<UserArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref disconnectedHandler3, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<UserArgs> current = disconnectedHandler3;
            EventHandler<UserArgs> previous;
            do
            {
                previous = current;
                EventHandler<UserArgs> reduced = (EventHandler<UserArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref disconnectedHandler3, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Started keeps its subscribers in startedHandler2 and uses the same lock-free add and remove
    /// loops.
    /// </summary>
    public event EventHandler<ChannelArgs> Started
    {
        add
        {
            EventHandler<ChannelArgs> current = startedHandler2;
            EventHandler<ChannelArgs> previous;
            do
            {
                previous = current;
                EventHandler<ChannelArgs> combined = (EventHandler<ChannelArgs>)CombineHandlers(previous, value);
                // A failed exchange here means another Started subscription changed the field
                // first, so the next round rebuilds from that newer value.
                current = Interlocked.CompareExchange(ref startedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ChannelArgs> current = startedHandler2;
            EventHandler<ChannelArgs> previous;
            do
            {
                previous = current;
                EventHandler<ChannelArgs> reduced = (EventHandler<ChannelArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref startedHandler2, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Stopped stores ViewArgs handlers in stoppedHandler2 with the same retry scheme.
    /// </summary>
    public event EventHandler<ViewArgs> Stopped
    {
        add
        {
            EventHandler<ViewArgs> current = stoppedHandler2;
            EventHandler<ViewArgs> previous;
            do
            {
                previous = current;
                EventHandler<ViewArgs> combined = (EventHandler<ViewArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ViewArgs> current = stoppedHandler2;
            EventHandler<ViewArgs> previous;
            do
            {
                previous = current;
                // Each retry calls RemoveHandler again on the fresh snapshot, so the helper may
                // run more than once for a single unsubscribe.
                EventHandler<ViewArgs> reduced = (EventHandler<ViewArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandler2, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Loaded updates loadedHandler3 through the same snapshot, build and exchange steps.
    /// </summary>
    public event EventHandler<LayoutArgs> Loaded
    {
        add
        {
            EventHandler<LayoutArgs> current = loadedHandler3;
            EventHandler<LayoutArgs> previous;
            do
            {
                previous = current;
                EventHandler<LayoutArgs> combined = (EventHandler<LayoutArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandler3, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<LayoutArgs> current = loadedHandler3;
            EventHandler<LayoutArgs> previous;
            do
            {
                previous = current;
                EventHandler<LayoutArgs> reduced = (EventHandler<LayoutArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandler3, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Unloaded keeps RegionArgs handlers in unloadedHandler and follows the identical pattern.
    /// </summary>
    public event EventHandler<RegionArgs> Unloaded
    {
        add
        {
            EventHandler<RegionArgs> current = unloadedHandler;
            EventHandler<RegionArgs> previous;
            do
            {
                previous = current;
                EventHandler<RegionArgs> combined = (EventHandler<RegionArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref unloadedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<RegionArgs> current = unloadedHandler;
            EventHandler<RegionArgs> previous;
            do
            {
                previous = current;
                EventHandler<RegionArgs> reduced = (EventHandler<RegionArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref unloadedHandler, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Opened3 updates openedHandler2 with the same compare-and-swap loops.
    /// </summary>
    public event EventHandler<ModuleArgs> Opened3
    {
        add
        {
            EventHandler<ModuleArgs> current = openedHandler2;
            EventHandler<ModuleArgs> previous;
            do
            {
                previous = current;
                EventHandler<ModuleArgs> combined = (EventHandler<ModuleArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref openedHandler2, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ModuleArgs> current = openedHandler2;
            EventHandler<ModuleArgs> previous;
            do
            {
                previous = current;
                EventHandler<ModuleArgs> reduced = (EventHandler<ModuleArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref openedHandler2, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Closed3 stores its handlers in closedHandler3 and retries on contention like the other
    /// events.
    /// </summary>
    public event EventHandler<ClosedArgs> Closed3
    {
        add
        {
            EventHandler<ClosedArgs> current = closedHandler3;
            EventHandler<ClosedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ClosedArgs> combined = (EventHandler<ClosedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref closedHandler3, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<ClosedArgs> current = closedHandler3;
            EventHandler<ClosedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ClosedArgs> reduced = (EventHandler<ClosedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref closedHandler3, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Saved keeps BatchArgs handlers in savedHandler3 under the same lock-free scheme.
    /// </summary>
    public event EventHandler<BatchArgs> Saved
    {
        add
        {
            EventHandler<BatchArgs> current = savedHandler3;
            EventHandler<BatchArgs> previous;
            do
            {
                previous = current;
                EventHandler<BatchArgs> combined = (EventHandler<BatchArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler3, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<BatchArgs> current = savedHandler3;
            EventHandler<BatchArgs> previous;
            do
            {
                previous = current;
                EventHandler<BatchArgs> reduced = (EventHandler<BatchArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler3, reduced, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Failed is the last event and stores BucketArgs handlers in failedHandler, updated the same
    /// way.
    /// </summary>
    public event EventHandler<BucketArgs> Failed
    {
        add
        {
            EventHandler<BucketArgs> current = failedHandler;
            EventHandler<BucketArgs> previous;
            do
            {
                previous = current;
                EventHandler<BucketArgs> combined = (EventHandler<BucketArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref failedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<BucketArgs> current = failedHandler;
            EventHandler<BucketArgs> previous;
            do
            {
                previous = current;
                EventHandler<BucketArgs> reduced = (EventHandler<BucketArgs>)RemoveHandler(previous, value);
                // Like every exchange in this file, this one writes only if failedHandler is still
                // the snapshot. Otherwise the loop repeats with the returned value.
                current = Interlocked.CompareExchange(ref failedHandler, reduced, previous);
            }
            while (current != previous);
        }
    }
    #endregion
}
