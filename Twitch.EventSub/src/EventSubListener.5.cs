/*
 * Ten public events each store their subscribers in a delegate field of the class, and each add or
 * remove accessor updates that field without taking a lock. Every accessor reads the current
 * field, builds a replacement from that snapshot with CombineDelegates or RemoveDelegate, and
 * publishes it with Interlocked.CompareExchange. If another thread changed the field in between,
 * the exchange stores nothing and returns the newer value, so the accessor rebuilds from that
 * value and tries again. All ten events follow this same pattern and differ only in payload type
 * and backing field.
 */
using System;
using System.Threading;

public partial class EventSubListener
{
    /// <summary>
    /// Subscribers are kept in channelPredictionProgressHandler; this event name does not match the
    /// field, so search by field name when tracing who raises it.
    /// </summary>
    public event EventHandler<ChannelPredictionProgressPayload> FirstNotified
    {
        add
        {
            // This is a plain read that may already be stale; that is acceptable because a stale
            // value makes the exchange below fail and hand back the fresh one.
            EventHandler<ChannelPredictionProgressPayload> current = channelPredictionProgressHandler;
            EventHandler<ChannelPredictionProgressPayload> original;
            // The loop repeats until the exchange finds the field still holding exactly the
            // snapshot the new delegate was built from, so no concurrent subscription is lost.
            do
            {
                original = current;
                // The combined delegate is built from the snapshot in original, not from the
                // field, so it is only valid while the field still equals original.
                var combined = (EventHandler<ChannelPredictionProgressPayload>)CombineDelegates(original, value);
                // Example: threads A and B both read null. B's exchange stores B and returns null,
                // so B exits. A's exchange returns B, not null, so A loops with original = B,
                // combines B with A, and succeeds.
                current = Interlocked.CompareExchange(ref channelPredictionProgressHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            // Removal uses the same retry loop as add, so a subscription added concurrently by
            // another thread survives this unsubscribe.
            EventHandler<ChannelPredictionProgressPayload> current = channelPredictionProgressHandler;
            EventHandler<ChannelPredictionProgressPayload> original;
            do
            {
                original = current;
                // The result of RemoveDelegate is cast back to the event's handler type because
                // the field it replaces has that type.
                var remaining = (EventHandler<ChannelPredictionProgressPayload>)RemoveDelegate(original, value);
                // The loop test uses ReferenceEquals because CompareExchange compares references;
                // delegate == compares invocation lists and could end the loop after a failed
                // exchange, dropping this removal.
                current = Interlocked.CompareExchange(ref channelPredictionProgressHandler, remaining, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Backing field is channelPredictionLockHandler; the accessors repeat the compare-and-swap
    /// loop used for FirstNotified.
    /// </summary>
    public event EventHandler<ChannelPredictionLockPayload> SecondNotified
    {
        add
        {
            EventHandler<ChannelPredictionLockPayload> current = channelPredictionLockHandler;
            EventHandler<ChannelPredictionLockPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelPredictionLockPayload>)CombineDelegates(original, value);
                // On a lost race the returned value becomes current, and the next pass combines
                // value into that newer list.
                current = Interlocked.CompareExchange(ref channelPredictionLockHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelPredictionLockPayload> current = channelPredictionLockHandler;
            EventHandler<ChannelPredictionLockPayload> original;
            do
            {
                original = current;
                // If the field changed since it was read, this result is discarded and rebuilt on
                // the next pass.
                var remaining = (EventHandler<ChannelPredictionLockPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelPredictionLockHandler, remaining, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Backing field is channelPredictionEndHandler.
    /// </summary>
    public event EventHandler<ChannelPredictionEndPayload> ThirdNotified
    {
        add
        {
            EventHandler<ChannelPredictionEndPayload> current = channelPredictionEndHandler;
            EventHandler<ChannelPredictionEndPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelPredictionEndPayload>)CombineDelegates(original, value);
                // The exchange succeeds only when channelPredictionEndHandler still holds
                // original, so each pass either publishes once or retries.
                current = Interlocked.CompareExchange(ref channelPredictionEndHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelPredictionEndPayload> current = channelPredictionEndHandler;
            EventHandler<ChannelPredictionEndPayload> original;
            do
            {
                original = current;
                var remaining = (EventHandler<ChannelPredictionEndPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelPredictionEndHandler, remaining, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Backing field is fourthHandler, with the FourthEventArgs payload type.
    /// </summary>
    public event EventHandler<FourthEventArgs> FourthNotified
    {
        add
        {
            EventHandler<FourthEventArgs> current = fourthHandler;
            EventHandler<FourthEventArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<FourthEventArgs>)CombineDelegates(original, value);
                // As in the other events, contention causes extra passes but never a partial write
                // to fourthHandler.
                current = Interlocked.CompareExchange(ref fourthHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<FourthEventArgs> current = fourthHandler;
            EventHandler<FourthEventArgs> original;
            do
            {
                original = current;
                var remaining = (EventHandler<FourthEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref fourthHandler, remaining, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Backing field is fifthHandler, with the FifthEventArgs payload type.
    /// </summary>
    public event EventHandler<FifthEventArgs> FifthNotified
    {
        add
        {
            EventHandler<FifthEventArgs> current = fifthHandler;
            EventHandler<FifthEventArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<FifthEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref fifthHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<FifthEventArgs> current = fifthHandler;
            EventHandler<FifthEventArgs> original;
            do
            {
                original = current;
                // The removal result is computed from the snapshot in original, and the exchange
                // below publishes it only if fifthHandler has not moved.
                var remaining = (EventHandler<FifthEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref fifthHandler, remaining, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Backing field is channelHypeTrainBeginHandler.
    /// </summary>
    public event EventHandler<ChannelHypeTrainBeginPayload> SixthNotified
    {
        add
        {
            EventHandler<ChannelHypeTrainBeginPayload> current = channelHypeTrainBeginHandler;
            EventHandler<ChannelHypeTrainBeginPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelHypeTrainBeginPayload>)CombineDelegates(original, value);
                // A failed exchange leaves channelHypeTrainBeginHandler unchanged and returns its
                // newer value for the retry.
                current = Interlocked.CompareExchange(ref channelHypeTrainBeginHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelHypeTrainBeginPayload> current = channelHypeTrainBeginHandler;
            EventHandler<ChannelHypeTrainBeginPayload> original;
            do
            {
                original = current;
                var remaining = (EventHandler<ChannelHypeTrainBeginPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelHypeTrainBeginHandler, remaining, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Backing field is channelHypeTrainProgressHandler.
    /// </summary>
    public event EventHandler<ChannelHypeTrainProgressPayload> SeventhNotified
    {
        add
        {
            EventHandler<ChannelHypeTrainProgressPayload> current = channelHypeTrainProgressHandler;
            EventHandler<ChannelHypeTrainProgressPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelHypeTrainProgressPayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref channelHypeTrainProgressHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelHypeTrainProgressPayload> current = channelHypeTrainProgressHandler;
            EventHandler<ChannelHypeTrainProgressPayload> original;
            do
            {
                original = current;
                var remaining = (EventHandler<ChannelHypeTrainProgressPayload>)RemoveDelegate(original, value);
                // The exchange succeeds only if channelHypeTrainProgressHandler still holds
                // original; otherwise the removal is recomputed.
                current = Interlocked.CompareExchange(ref channelHypeTrainProgressHandler, remaining, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Backing field is channelHypeTrainEndHandler.
    /// </summary>
    public event EventHandler<ChannelHypeTrainEndPayload> EighthNotified
    {
        add
        {
            EventHandler<ChannelHypeTrainEndPayload> current = channelHypeTrainEndHandler;
            EventHandler<ChannelHypeTrainEndPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelHypeTrainEndPayload>)CombineDelegates(original, value);
                // Two concurrent adds end with both handlers present, whatever the order of their
                // exchanges.
                current = Interlocked.CompareExchange(ref channelHypeTrainEndHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelHypeTrainEndPayload> current = channelHypeTrainEndHandler;
            EventHandler<ChannelHypeTrainEndPayload> original;
            do
            {
                original = current;
                var remaining = (EventHandler<ChannelHypeTrainEndPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelHypeTrainEndHandler, remaining, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Backing field is channelGoalBeginHandler.
    /// </summary>
    public event EventHandler<ChannelGoalBeginPayload> NinthNotified
    {
        add
        {
            EventHandler<ChannelGoalBeginPayload> current = channelGoalBeginHandler;
            EventHandler<ChannelGoalBeginPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelGoalBeginPayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref channelGoalBeginHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelGoalBeginPayload> current = channelGoalBeginHandler;
            EventHandler<ChannelGoalBeginPayload> original;
            do
            {
                original = current;
                var remaining = (EventHandler<ChannelGoalBeginPayload>)RemoveDelegate(original, value);
                // The loop ends only after the removal is published against the exact snapshot it
                // was computed from.
                current = Interlocked.CompareExchange(ref channelGoalBeginHandler, remaining, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Backing field is channelGoalProgressHandler; to change how any of these events stores
    /// subscribers, all twenty accessors must be changed the same way.
    /// </summary>
    public event EventHandler<ChannelGoalProgressPayload> TenthNotified
    {
        add
        {
            EventHandler<ChannelGoalProgressPayload> current = channelGoalProgressHandler;
            EventHandler<ChannelGoalProgressPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelGoalProgressPayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref channelGoalProgressHandler, combined, original);
            } while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelGoalProgressPayload> current = channelGoalProgressHandler;
            EventHandler<ChannelGoalProgressPayload> original;
            do
            {
                original = current;
                var remaining = (EventHandler<ChannelGoalProgressPayload>)RemoveDelegate(original, value);
                // Concurrent add and remove calls on channelGoalProgressHandler are applied one at
                // a time, each rebuilt from the latest value when its exchange fails.
                current = Interlocked.CompareExchange(ref channelGoalProgressHandler, remaining, original);
            } while (!ReferenceEquals(current, original));
        }
    }
}
