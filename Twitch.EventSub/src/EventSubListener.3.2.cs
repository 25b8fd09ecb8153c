/*
 * Defines eleven public events on EventSubListener whose add and remove accessors change a backing
 * delegate field without taking a lock. Each accessor reads its field once and builds a new
 * delegate from that snapshot with CombineHandlers or RemoveHandler. It then publishes the result
 * with Interlocked.CompareExchange, and if another thread changed the field in between, it retries
 * from the value it got back. The backing fields are the only state these accessors share, and
 * each event touches only its own field.
 */
using System;
using System.Threading;

public partial class EventSubListener
{
    public event EventHandler<OptionArgs> Opened
    {
        add
        {
            // The field is read once here; after each pass, current holds the latest value seen
            // and becomes the next snapshot, so a failed swap needs no extra read.
            EventHandler<OptionArgs> expected, current = openedHandler;
            do
            {
                expected = current;
                // The new delegate is built from the snapshot, never from the live field, so a
                // concurrent change cannot leak into a half-finished computation; nothing is
                // stored until the exchange below.
                var updated = (EventHandler<OptionArgs>)CombineHandlers(expected, value);
                // CompareExchange writes updated only if openedHandler still equals expected, and
                // it returns what the field held. For example, thread A snapshots null, then
                // thread B stores h1; A's exchange writes nothing and returns h1, so the loop runs
                // again, combining h1 with A's handler, and both stay subscribed.
                current = Interlocked.CompareExchange(ref openedHandler, updated, expected);
            } while (current != expected);
        }
        remove
        {
            // Removal retries the same way, so a handler that another thread adds between the read
            // and the exchange is not dropped when this one is taken out.
            EventHandler<OptionArgs> expected, current = openedHandler;
            do
            {
                expected = current;
                // The cast is needed because the result is stored in a field of this exact
                // delegate type; a result of any other delegate type would throw
                // InvalidCastException here, before the field is touched.
                var updated = (EventHandler<OptionArgs>)RemoveHandler(expected, value);
                current = Interlocked.CompareExchange(ref openedHandler, updated, expected);
            } while (current != expected);
        }
    }

    /// <summary>
    /// Closed2 keeps its OrderArgs handlers in closedHandler and uses the same snapshot, build and
    /// compare-exchange cycle; because each event has its own field, contention on one event never
    /// forces retries on another.
    /// </summary>
    public event EventHandler<OrderArgs> Closed2
    {
        add
        {
            EventHandler<OrderArgs> expected, current = closedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<OrderArgs>)CombineHandlers(expected, value);
                current = Interlocked.CompareExchange(ref closedHandler, updated, expected);
            } while (current != expected);
        }
        remove
        {
            EventHandler<OrderArgs> expected, current = closedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<OrderArgs>)RemoveHandler(expected, value);
                // When this exchange fails, closedHandler keeps what the other thread wrote, and
                // only a delegate recomputed on a later pass is ever stored.
                current = Interlocked.CompareExchange(ref closedHandler, updated, expected);
            } while (current != expected);
        }
    }

    /// <summary>
    /// Loading pairs LimitArgs with loadingHandler; each accessor names the field in three places,
    /// and all three must name the same field, or a snapshot from one field could be swapped into
    /// another.
    /// </summary>
    public event EventHandler<LimitArgs> Loading
    {
        add
        {
            EventHandler<LimitArgs> expected, current = loadingHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<LimitArgs>)CombineHandlers(expected, value);
                current = Interlocked.CompareExchange(ref loadingHandler, updated, expected);
            } while (current != expected);
        }
        remove
        {
            EventHandler<LimitArgs> expected, current = loadingHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<LimitArgs>)RemoveHandler(expected, value);
                current = Interlocked.CompareExchange(ref loadingHandler, updated, expected);
            } while (current != expected);
        }
    }

    /// <summary>
    /// Loaded2 keeps SampleArgs subscribers in loadedHandler.
    /// </summary>
    public event EventHandler<SampleArgs> Loaded2
    {
        add
        {
            EventHandler<SampleArgs> expected, current = loadedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<SampleArgs>)CombineHandlers(expected, value);
                current = Interlocked.CompareExchange(ref loadedHandler, updated, expected);
            } while (current != expected);
        }
        remove
        {
            EventHandler<SampleArgs> expected, current = loadedHandler;
            do
            {
                expected = current;
                // As with the other removals, a concurrent add or remove on loadedHandler makes
                // this pass retry rather than overwrite the other thread's result.
                var updated = (EventHandler<SampleArgs>)RemoveHandler(expected, value);
                current = Interlocked.CompareExchange(ref loadedHandler, updated, expected);
            } while (current != expected);
        }
    }

    /// <summary>
    /// Saving stores PageArgs handlers in savingHandler.
    /// </summary>
    public event EventHandler<PageArgs> Saving
    {
        add
        {
            EventHandler<PageArgs> expected, current = savingHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<PageArgs>)CombineHandlers(expected, value);
                current = Interlocked.CompareExchange(ref savingHandler, updated, expected);
            } while (current != expected);
        }
        remove
        {
            EventHandler<PageArgs> expected, current = savingHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<PageArgs>)RemoveHandler(expected, value);
                current = Interlocked.CompareExchange(ref savingHandler, updated, expected);
            } while (current != expected);
        }
    }

    /// <summary>
    /// Saved2 stores TickArgs handlers in savedHandler; its add and remove accessors run the same
    /// retry loop and can race each other safely, because each one recomputes from the value the
    /// other wrote.
    /// </summary>
    public event EventHandler<TickArgs> Saved2
    {
        add
        {
            EventHandler<TickArgs> expected, current = savedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<TickArgs>)CombineHandlers(expected, value);
                current = Interlocked.CompareExchange(ref savedHandler, updated, expected);
            } while (current != expected);
        }
        remove
        {
            EventHandler<TickArgs> expected, current = savedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<TickArgs>)RemoveHandler(expected, value);
                current = Interlocked.CompareExchange(ref savedHandler, updated, expected);
            } while (current != expected);
        }
    }

    /// <summary>
    /// Inside these accessors, the local named updated is the freshly built delegate, not this
    /// event; it is distinct from the Updated event because C# names are case-sensitive.
    /// </summary>
    public event EventHandler<RowArgs> Updated
    {
        add
        {
            EventHandler<RowArgs> expected, current = updatedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<RowArgs>)CombineHandlers(expected, value);
                current = Interlocked.CompareExchange(ref updatedHandler, updated, expected);
            } while (current != expected);
        }
        remove
        {
            EventHandler<RowArgs> expected, current = updatedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<RowArgs>)RemoveHandler(expected, value);
                current = Interlocked.CompareExchange(ref updatedHandler, updated, expected);
            } while (current != expected);
        }
    }

    /// <summary>
    /// Removed keeps FilterArgs subscribers in removedHandler.
    /// </summary>
    public event EventHandler<FilterArgs> Removed
    {
        add
        {
            EventHandler<FilterArgs> expected, current = removedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<FilterArgs>)CombineHandlers(expected, value);
                current = Interlocked.CompareExchange(ref removedHandler, updated, expected);
            } while (current != expected);
        }
        remove
        {
            EventHandler<FilterArgs> expected, current = removedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<FilterArgs>)RemoveHandler(expected, value);
                current = Interlocked.CompareExchange(ref removedHandler, updated, expected);
            } while (current != expected);
        }
    }

    /// <summary>
    /// Connected2 is backed by connectedHandler2, the only field here with a numeric suffix; edits
    /// must keep that exact name in both accessors.
    /// </summary>
    public event EventHandler<StreamArgs> Connected2
    {
        add
        {
            EventHandler<StreamArgs> expected, current = connectedHandler2;
            do
            {
                expected = current;
                var updated = (EventHandler<StreamArgs>)CombineHandlers(expected, value);
                current = Interlocked.CompareExchange(ref connectedHandler2, updated, expected);
            } while (current != expected);
        }
        remove
        {
            EventHandler<StreamArgs> expected, current = connectedHandler2;
            do
            {
                expected = current;
                var updated = (EventHandler<StreamArgs>)RemoveHandler(expected, value);
                current = Interlocked.CompareExchange(ref connectedHandler2, updated, expected);
            } while (current != expected);
        }
    }

    /// <summary>
    /// Disconnected keeps SpanArgs subscribers in disconnectedHandler.
    /// </summary>
    public event EventHandler<SpanArgs> Disconnected
    {
        add
        {
            EventHandler<SpanArgs> expected, current = disconnectedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<SpanArgs>)CombineHandlers(expected, value);
                current = Interlocked.CompareExchange(ref disconnectedHandler, updated, expected);
            } while (current != expected);
        }
        remove
        {
            EventHandler<SpanArgs> expected, current = disconnectedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<SpanArgs>)RemoveHandler(expected, value);
                current = Interlocked.CompareExchange(ref disconnectedHandler, updated, expected);
            } while (current != expected);
        }
    }

    /// <summary>
    /// Refreshed uses StreamArgsAlt, a different type from the StreamArgs used by Connected2, so a
    /// handler written for one event cannot be subscribed to the other without a compile error.
    /// </summary>
    public event EventHandler<StreamArgsAlt> Refreshed
    {
        add
        {
            EventHandler<StreamArgsAlt> expected, current = refreshedHandler;
            do
            {
                expected = current;
                var updated = (EventHandler<StreamArgsAlt>)CombineHandlers(expected, value);
                current = Interlocked.CompareExchange(ref refreshedHandler, updated, expected);
            } while (current != expected);
        }
        remove
        {
            EventHandler<StreamArgsAlt> expected, current = refreshedHandler;
            do
            {
                expected = current;
                // This is the last removal loop; like the others, it ends only once the value
                // returned by the exchange matches the snapshot it computed from.
                var updated = (EventHandler<StreamArgsAlt>)RemoveHandler(expected, value);
                current = Interlocked.CompareExchange(ref refreshedHandler, updated, expected);
            } while (current != expected);
        }
    }
}
