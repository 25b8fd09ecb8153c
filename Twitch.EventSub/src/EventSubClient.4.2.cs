/*
 * Exposes events on EventSubClient, each carrying its own argument type and keeping its
 * subscribers in its own delegate field instead of a compiler-generated one. Every add and remove
 * accessor runs the same optimistic retry loop. It reads the field, builds a new value from that
 * snapshot through CombineHandlers or RemoveHandler, and publishes it with
 * Interlocked.CompareExchange only if no other thread replaced the field in the meantime.
 * Subscribing and unsubscribing therefore take no lock, and concurrent callers cannot overwrite
 * each other's changes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;

public partial class EventSubClient
{

    /// <summary>
    /// Notified delivers PollEndEventArgs, and its subscribers live in notifiedHandler, which both
    /// accessors below update only through compare-and-swap.
    /// </summary>
    public event EventHandler<PollEndEventArgs> Notified
    {
        add
        {
            // The field is read once before the loop. Each later pass reuses the value
            // CompareExchange hands back, so every attempt works from the latest value seen.
            EventHandler<PollEndEventArgs> current = notifiedHandler;
            EventHandler<PollEndEventArgs> previous;
            // The loop ends only when the returned instance is the very snapshot that was compared
            // against. Delegate == compares invocation lists, so using it instead of
            // ReferenceEquals could end the loop on an equal but different instance even though
            // the swap did not happen.
            do
            {
                // previous pins the snapshot that updated is built from and that CompareExchange
                // compares against. Both must be the same instance for a successful swap to mean
                // nothing was lost.
                previous = current;
                // The cast lets the result be stored in the typed field, and it would throw
                // InvalidCastException if CombineHandlers returned a delegate of another type. If
                // the swap below fails, updated is discarded and rebuilt from the newer snapshot.
                var updated = (EventHandler<PollEndEventArgs>)CombineHandlers(previous, value);
                // CompareExchange writes updated only when notifiedHandler still holds previous,
                // and it returns whatever the field held. For example, this thread reads H1 and
                // builds from it, but another thread stores H2 first. The call leaves H2 in place
                // and returns it, and the next pass builds from H2, so the other thread's change
                // survives.
                current = Interlocked.CompareExchange(ref notifiedHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        // Removal uses the same retry pattern, so an unsubscribe racing with a subscribe on
        // another thread is applied to whichever value won and never overwrites it.
        remove
        {
            EventHandler<PollEndEventArgs> current = notifiedHandler;
            EventHandler<PollEndEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<PollEndEventArgs>)RemoveHandler(previous, value);
                // A failed swap here means another add or remove landed first, and the removal is
                // redone against that newer value.
                current = Interlocked.CompareExchange(ref notifiedHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

	/// <summary>
	/// Refreshed delivers PredictionBeginEventArgs and keeps its subscribers in
	/// predictionBeginHandler. Its accessors mirror Notified's, with only the type and field
	/// changed.
	/// </summary>
	public event EventHandler<PredictionBeginEventArgs> Refreshed
    {
        add
        {
            EventHandler<PredictionBeginEventArgs> current = predictionBeginHandler;
            EventHandler<PredictionBeginEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<PredictionBeginEventArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref predictionBeginHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<PredictionBeginEventArgs> current = predictionBeginHandler;
            EventHandler<PredictionBeginEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<PredictionBeginEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref predictionBeginHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

	/// <summary>
	/// Started delivers PredictionLockEventArgs through predictionLockHandler. Any change to the
	/// retry loop must be repeated in each accessor, since the loop is written out in every one
	/// rather than shared.
	/// </summary>
	public event EventHandler<PredictionLockEventArgs> Started
    {
        add
        {
            EventHandler<PredictionLockEventArgs> current = predictionLockHandler;
            EventHandler<PredictionLockEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<PredictionLockEventArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref predictionLockHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<PredictionLockEventArgs> current = predictionLockHandler;
            EventHandler<PredictionLockEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<PredictionLockEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref predictionLockHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// PredictionEnded delivers PredictionEndEventArgs through predictionEndHandler. The field
    /// passed by ref to CompareExchange must be the one read at the top of the accessor; otherwise
    /// the snapshot and the swap target would differ and the loop could retry forever.
    /// </summary>
    public event EventHandler<PredictionEndEventArgs> PredictionEnded
    {
        add
        {
            EventHandler<PredictionEndEventArgs> current = predictionEndHandler;
            EventHandler<PredictionEndEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<PredictionEndEventArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref predictionEndHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<PredictionEndEventArgs> current = predictionEndHandler;
            EventHandler<PredictionEndEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<PredictionEndEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref predictionEndHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

	/// <summary>
	/// Loaded delivers HypeTrainBeginEventArgs through hypeTrainBeginHandler.
	/// </summary>
	public event EventHandler<HypeTrainBeginEventArgs> Loaded
    {
        add
        {
            EventHandler<HypeTrainBeginEventArgs> current = hypeTrainBeginHandler;
            EventHandler<HypeTrainBeginEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<HypeTrainBeginEventArgs>)CombineHandlers(previous, value);
                // Retrying cannot drop the handler being added, because value is the same on every
                // pass and is applied again to the newest snapshot.
                current = Interlocked.CompareExchange(ref hypeTrainBeginHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<HypeTrainBeginEventArgs> current = hypeTrainBeginHandler;
            EventHandler<HypeTrainBeginEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<HypeTrainBeginEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref hypeTrainBeginHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

	/// <summary>
	/// Saved delivers HypeTrainEndEventArgs through hypeTrainEndHandler.
	/// </summary>
	public event EventHandler<HypeTrainEndEventArgs> Saved
    {
        add
        {
            EventHandler<HypeTrainEndEventArgs> current = hypeTrainEndHandler;
            EventHandler<HypeTrainEndEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<HypeTrainEndEventArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref hypeTrainEndHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<HypeTrainEndEventArgs> current = hypeTrainEndHandler;
            EventHandler<HypeTrainEndEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<HypeTrainEndEventArgs>)RemoveHandler(previous, value);
                // With no contention, the first CompareExchange succeeds and the loop body runs
                // once. Each extra pass means another thread changed hypeTrainEndHandler between
                // the read and the swap.
                current = Interlocked.CompareExchange(ref hypeTrainEndHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

	/// <summary>
	/// Closed2 delivers GoalBeginEventArgs, and its backing field is closedHandler3, which is the
	/// field both accessors must read and swap.
	/// </summary>
	public event EventHandler<GoalBeginEventArgs> Closed2
    {
        add
        {
            EventHandler<GoalBeginEventArgs> current = closedHandler3;
            EventHandler<GoalBeginEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<GoalBeginEventArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref closedHandler3, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<GoalBeginEventArgs> current = closedHandler3;
            EventHandler<GoalBeginEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<GoalBeginEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref closedHandler3, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

	/// <summary>
	/// Opened3 delivers GoalEndEventArgs through goalEndHandler.
	/// </summary>
	public event EventHandler<GoalEndEventArgs> Opened3
    {
        add
        {
            EventHandler<GoalEndEventArgs> current = goalEndHandler;
            EventHandler<GoalEndEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<GoalEndEventArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref goalEndHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<GoalEndEventArgs> current = goalEndHandler;
            EventHandler<GoalEndEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<GoalEndEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref goalEndHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Resized delivers ShoutoutEventArgs through resizedHandler.
    /// </summary>
    public event EventHandler<ShoutoutEventArgs> Resized
    {
        add
        {
            EventHandler<ShoutoutEventArgs> current = resizedHandler;
            EventHandler<ShoutoutEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<ShoutoutEventArgs>)CombineHandlers(previous, value);
                // The returned value is tested against previous rather than updated, because
                // CompareExchange reports the field's prior contents, not the value it tried to
                // write.
                current = Interlocked.CompareExchange(ref resizedHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ShoutoutEventArgs> current = resizedHandler;
            EventHandler<ShoutoutEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<ShoutoutEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref resizedHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

	/// <summary>
	/// Moved delivers ModerationEventArgs through moderationHandler.
	/// </summary>
	public event EventHandler<ModerationEventArgs> Moved
    {
        add
        {
            EventHandler<ModerationEventArgs> current = moderationHandler;
            EventHandler<ModerationEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<ModerationEventArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref moderationHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ModerationEventArgs> current = moderationHandler;
            EventHandler<ModerationEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<ModerationEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref moderationHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

	/// <summary>
	/// Banned delivers BanEventArgs through banHandler, using the same compare-and-swap accessors
	/// as every event above.
	/// </summary>
	public event EventHandler<BanEventArgs> Banned
    {
        add
        {
            EventHandler<BanEventArgs> current = banHandler;
            EventHandler<BanEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<BanEventArgs>)CombineHandlers(previous, value);
                // When this CompareExchange returns previous, banHandler now holds updated and the
                // subscription is visible to any thread that reads the field afterwards.
                current = Interlocked.CompareExchange(ref banHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<BanEventArgs> current = banHandler;
            EventHandler<BanEventArgs> previous;
            do
            {
                previous = current;
                var updated = (EventHandler<BanEventArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref banHandler, updated, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }
}
