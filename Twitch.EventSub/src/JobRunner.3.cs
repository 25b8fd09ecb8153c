/*
 * Holds the subscriber lists for ten public events of JobRunner, each in its own delegate field
 * such as notified or released, and updates them without a lock. Every add and remove accessor
 * runs the same compare-and-swap loop. It takes a snapshot of the field and builds a new delegate
 * from that snapshot and the given handler through CombineHandlers or RemoveHandler. It then
 * publishes the result with Interlocked.CompareExchange only if the field still holds the
 * snapshot. The fields are shared by every thread that subscribes or unsubscribes, and the
 * accessors need no particular call order.
 */
using System;
using System.Threading;

public partial class JobRunner
{
    /// <summary>
    /// Subscriptions land in field notified. The accessors take no lock, so threads may add and
    /// remove handlers concurrently without losing each other's changes.
    /// </summary>
    public event EventHandler<NotifiedArgs> Notified
    {
        add
        {
            // This is the initial snapshot. Later passes of the loop reuse the value
            // CompareExchange returned instead of reading the field again.
            EventHandler<NotifiedArgs> eventHandler = notified;
            EventHandler<NotifiedArgs> comparand;
            do
            {
                comparand = eventHandler;
                // The new delegate is built from the snapshot, not the live field, so it is thrown
                // away and rebuilt if another thread changed the field in between.
                EventHandler<NotifiedArgs> eventHandler2 = (EventHandler<NotifiedArgs>)CombineHandlers(comparand, value);
                // This writes eventHandler2 only if notified still equals comparand, and returns
                // what the field held either way. For example, threads A and B both take null as
                // their snapshot, and A's exchange succeeds and stores A's handler. B's exchange
                // then returns A's handler, which differs from B's null snapshot. B loops and
                // combines onto A's handler, so neither subscription is lost.
                eventHandler = Interlocked.CompareExchange<EventHandler<NotifiedArgs>>(ref notified, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
        // This mirrors add but uses RemoveHandler, so an unsubscribe racing with a subscribe on
        // another thread retries instead of overwriting that change.
        remove
        {
            EventHandler<NotifiedArgs> eventHandler = notified;
            EventHandler<NotifiedArgs> comparand;
            do
            {
                comparand = eventHandler;
                // As in add, the result depends only on the snapshot, so a failed exchange
                // discards it and recomputes from the newer value.
                EventHandler<NotifiedArgs> eventHandler2 = (EventHandler<NotifiedArgs>)RemoveHandler(comparand, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<NotifiedArgs>>(ref notified, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
    }

    /// <summary>
    /// This uses the same lock-free scheme as Notified, over field refreshed, with RefreshedArgs2
    /// arguments.
    /// </summary>
    public event EventHandler<RefreshedArgs2> Refreshed
    {
        add
        {
            EventHandler<RefreshedArgs2> eventHandler = refreshed;
            EventHandler<RefreshedArgs2> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<RefreshedArgs2> eventHandler2 = (EventHandler<RefreshedArgs2>)CombineHandlers(comparand, value);
                // This retries until the exchange finds refreshed unchanged since the snapshot.
                // When no other thread interferes, the first pass succeeds.
                eventHandler = Interlocked.CompareExchange<EventHandler<RefreshedArgs2>>(ref refreshed, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
        remove
        {
            EventHandler<RefreshedArgs2> eventHandler = refreshed;
            EventHandler<RefreshedArgs2> comparand;
            do
            {
                comparand = eventHandler;
                // A removal computed from a stale snapshot is never stored, because the exchange
                // rejects it and the loop recomputes.
                EventHandler<RefreshedArgs2> eventHandler2 = (EventHandler<RefreshedArgs2>)RemoveHandler(comparand, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<RefreshedArgs2>>(ref refreshed, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
    }

    /// <summary>
    /// The event is exposed as Cleared2 but stored in field cleared, so code that reads or resets
    /// the subscribers must use cleared.
    /// </summary>
    public event EventHandler<ClearedArgs> Cleared2
    {
        add
        {
            EventHandler<ClearedArgs> eventHandler = cleared;
            EventHandler<ClearedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<ClearedArgs> eventHandler2 = (EventHandler<ClearedArgs>)CombineHandlers(comparand, value);
                // The exchange compares against comparand, the snapshot this pass started from, so
                // concurrent subscribers to Cleared2 are serialized one pass at a time.
                eventHandler = Interlocked.CompareExchange<EventHandler<ClearedArgs>>(ref cleared, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
        remove
        {
            EventHandler<ClearedArgs> eventHandler = cleared;
            EventHandler<ClearedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<ClearedArgs> eventHandler2 = (EventHandler<ClearedArgs>)RemoveHandler(comparand, value);
                // The removal from cleared becomes visible in one atomic exchange.
                eventHandler = Interlocked.CompareExchange<EventHandler<ClearedArgs>>(ref cleared, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
    }

    /// <summary>
    /// This applies the same compare-and-swap pattern to field dispatched, which holds the handlers
    /// for DispatchedArgs.
    /// </summary>
    public event EventHandler<DispatchedArgs> Dispatched
    {
        add
        {
            EventHandler<DispatchedArgs> eventHandler = dispatched;
            EventHandler<DispatchedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<DispatchedArgs> eventHandler2 = (EventHandler<DispatchedArgs>)CombineHandlers(comparand, value);
                // A returned value different from comparand means another thread won, and that
                // value becomes the next snapshot.
                eventHandler = Interlocked.CompareExchange<EventHandler<DispatchedArgs>>(ref dispatched, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
        remove
        {
            EventHandler<DispatchedArgs> eventHandler = dispatched;
            EventHandler<DispatchedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<DispatchedArgs> eventHandler2 = (EventHandler<DispatchedArgs>)RemoveHandler(comparand, value);
                // A removal from dispatched follows the same retry rule as an addition.
                eventHandler = Interlocked.CompareExchange<EventHandler<DispatchedArgs>>(ref dispatched, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
    }

    /// <summary>
    /// Subscribers to Flushed are kept in field flushed and use the same loop as the other events.
    /// </summary>
    public event EventHandler<FlushedArgs> Flushed
    {
        add
        {
            EventHandler<FlushedArgs> eventHandler = flushed;
            EventHandler<FlushedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<FlushedArgs> eventHandler2 = (EventHandler<FlushedArgs>)CombineHandlers(comparand, value);
                // The exchange stores the combined delegate only if flushed still equals the
                // snapshot from this pass.
                eventHandler = Interlocked.CompareExchange<EventHandler<FlushedArgs>>(ref flushed, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
        remove
        {
            EventHandler<FlushedArgs> eventHandler = flushed;
            EventHandler<FlushedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<FlushedArgs> eventHandler2 = (EventHandler<FlushedArgs>)RemoveHandler(comparand, value);
                // A failed removal from flushed repeats with the fresher snapshot until the
                // exchange succeeds.
                eventHandler = Interlocked.CompareExchange<EventHandler<FlushedArgs>>(ref flushed, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
    }

    /// <summary>
    /// Ready uses field ready with the identical lock-free add and remove loops.
    /// </summary>
    public event EventHandler<ReadyArgs> Ready
    {
        add
        {
            EventHandler<ReadyArgs> eventHandler = ready;
            EventHandler<ReadyArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<ReadyArgs> eventHandler2 = (EventHandler<ReadyArgs>)CombineHandlers(comparand, value);
                // A concurrent add or remove on ready forces this pass to repeat rather than drop
                // the other thread's change.
                eventHandler = Interlocked.CompareExchange<EventHandler<ReadyArgs>>(ref ready, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
        remove
        {
            EventHandler<ReadyArgs> eventHandler = ready;
            EventHandler<ReadyArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<ReadyArgs> eventHandler2 = (EventHandler<ReadyArgs>)RemoveHandler(comparand, value);
                // When no other thread interferes, this exchange succeeds on the first pass.
                eventHandler = Interlocked.CompareExchange<EventHandler<ReadyArgs>>(ref ready, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
    }

    /// <summary>
    /// Faulted keeps its handlers in field faulted, updated by the same compare-and-swap loop.
    /// </summary>
    public event EventHandler<FaultedArgs> Faulted
    {
        add
        {
            EventHandler<FaultedArgs> eventHandler = faulted;
            EventHandler<FaultedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<FaultedArgs> eventHandler2 = (EventHandler<FaultedArgs>)CombineHandlers(comparand, value);
                // The exchange only succeeds once faulted still matches the snapshot taken at the
                // start of the pass.
                eventHandler = Interlocked.CompareExchange<EventHandler<FaultedArgs>>(ref faulted, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
        remove
        {
            EventHandler<FaultedArgs> eventHandler = faulted;
            EventHandler<FaultedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<FaultedArgs> eventHandler2 = (EventHandler<FaultedArgs>)RemoveHandler(comparand, value);
                // A removal from faulted is published only after it has been computed from the
                // current field value.
                eventHandler = Interlocked.CompareExchange<EventHandler<FaultedArgs>>(ref faulted, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
    }

    /// <summary>
    /// Resumed uses field resumed with the same snapshot, rebuild and exchange steps.
    /// </summary>
    public event EventHandler<ResumedArgs> Resumed
    {
        add
        {
            EventHandler<ResumedArgs> eventHandler = resumed;
            EventHandler<ResumedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<ResumedArgs> eventHandler2 = (EventHandler<ResumedArgs>)CombineHandlers(comparand, value);
                // Retrying here keeps subscriptions to resumed from being lost when several
                // threads add handlers at once.
                eventHandler = Interlocked.CompareExchange<EventHandler<ResumedArgs>>(ref resumed, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
        remove
        {
            EventHandler<ResumedArgs> eventHandler = resumed;
            EventHandler<ResumedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<ResumedArgs> eventHandler2 = (EventHandler<ResumedArgs>)RemoveHandler(comparand, value);
                // The returned value becomes the next snapshot if another thread changed resumed
                // first.
                eventHandler = Interlocked.CompareExchange<EventHandler<ResumedArgs>>(ref resumed, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
    }

    /// <summary>
    /// Suspended stores its handlers in field suspended and shares the lock-free pattern.
    /// </summary>
    public event EventHandler<SuspendedArgs> Suspended
    {
        add
        {
            EventHandler<SuspendedArgs> eventHandler = suspended;
            EventHandler<SuspendedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<SuspendedArgs> eventHandler2 = (EventHandler<SuspendedArgs>)CombineHandlers(comparand, value);
                // The exchange stores the new delegate only if suspended is unchanged since the
                // snapshot.
                eventHandler = Interlocked.CompareExchange<EventHandler<SuspendedArgs>>(ref suspended, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
        remove
        {
            EventHandler<SuspendedArgs> eventHandler = suspended;
            EventHandler<SuspendedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<SuspendedArgs> eventHandler2 = (EventHandler<SuspendedArgs>)RemoveHandler(comparand, value);
                // A removal from suspended is retried under contention, just like an addition.
                eventHandler = Interlocked.CompareExchange<EventHandler<SuspendedArgs>>(ref suspended, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
    }

    /// <summary>
    /// Released keeps its subscribers in field released, using the same add and remove loops.
    /// </summary>
    public event EventHandler<ReleasedArgs> Released
    {
        add
        {
            EventHandler<ReleasedArgs> eventHandler = released;
            EventHandler<ReleasedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<ReleasedArgs> eventHandler2 = (EventHandler<ReleasedArgs>)CombineHandlers(comparand, value);
                // An addition to released is published only when no other thread has changed the
                // field since the snapshot.
                eventHandler = Interlocked.CompareExchange<EventHandler<ReleasedArgs>>(ref released, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
        remove
        {
            EventHandler<ReleasedArgs> eventHandler = released;
            EventHandler<ReleasedArgs> comparand;
            do
            {
                comparand = eventHandler;
                EventHandler<ReleasedArgs> eventHandler2 = (EventHandler<ReleasedArgs>)RemoveHandler(comparand, value);
                // This retries until the exchange publishes the removal from released.
                eventHandler = Interlocked.CompareExchange<EventHandler<ReleasedArgs>>(ref released, eventHandler2, comparand);
            } while (eventHandler != comparand);
        }
    }
}
