/*
 * Ten public events keep their subscribers in private delegate fields declared elsewhere in the
 * class, and every accessor updates its field without taking a lock. Each add or remove reads the
 * field, builds a replacement from that snapshot with CombineDelegates or RemoveDelegate, and uses
 * Interlocked.CompareExchange to store the replacement only if the field still holds the snapshot.
 * If another thread changed the field in between, the loop reads it again and rebuilds, so
 * concurrent updates do not overwrite each other. Each accessor pair touches only its own field.
 */
using System;
using System.Threading;


public partial class CacheWorker
{
    public event EventHandler<GoalBeginArgs> Started3
    {
        add
        {
            // a is the snapshot and b is the candidate replacement; both are reassigned on every
            // pass, so b is always built from the latest snapshot.
            EventHandler<GoalBeginArgs> a, b;
            // CompareExchange returns the value it found in the field, and the cast to object
            // makes != a reference comparison rather than the invocation-list equality that
            // delegate operators use. Example: thread one reads H1, thread two stores X, thread
            // one's exchange finds X instead of H1, stores nothing, and the next pass rebuilds b
            // from X so that thread two's update is kept.
            do
            {
                a = startedHandler;
                // The cast back to the event's delegate type throws InvalidCastException if
                // CombineDelegates returns a delegate of any other type.
                b = (EventHandler<GoalBeginArgs>)CombineDelegates(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref startedHandler, b, a) != (object)a);
        }
        // Removal uses the same read, build and exchange loop, so a concurrent add is not lost
        // while this handler is being removed.
        remove
        {
            EventHandler<GoalBeginArgs> a, b;
            do
            {
                a = startedHandler;
                // Because b is recomputed from each fresh snapshot, a removal that loses the race
                // is applied to the newer value rather than writing back a stale one.
                b = (EventHandler<GoalBeginArgs>)RemoveDelegate(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref startedHandler, b, a) != (object)a);
        }
    }

    /// <summary>
    /// This pair uses stoppedHandler, which is separate from startedHandler, so contention on one
    /// event never forces retries on another.
    /// </summary>
    public event EventHandler<GoalEndArgs> Stopped2
    {
        add
        {
            EventHandler<GoalEndArgs> a, b;
            do
            {
                a = stoppedHandler;
                // On a retry the previous b is discarded, so one pass may build several candidates
                // before one is stored.
                b = (EventHandler<GoalEndArgs>)CombineDelegates(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref stoppedHandler, b, a) != (object)a);
        }
        // Same retry rule as the other remove accessors, applied to stoppedHandler.
        remove
        {
            EventHandler<GoalEndArgs> a, b;
            do
            {
                a = stoppedHandler;
                b = (EventHandler<GoalEndArgs>)RemoveDelegate(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref stoppedHandler, b, a) != (object)a);
        }
    }

    /// <summary>
    /// dataReceivedHandler gets the same lock-free add and remove loop as the events above.
    /// </summary>
    public event EventHandler<ChannelFollowV2Args> DataReceived
    {
        add
        {
            EventHandler<ChannelFollowV2Args> a, b;
            do
            {
                a = dataReceivedHandler;
                b = (EventHandler<ChannelFollowV2Args>)CombineDelegates(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref dataReceivedHandler, b, a) != (object)a);
        }
        remove
        {
            EventHandler<ChannelFollowV2Args> a, b;
            do
            {
                a = dataReceivedHandler;
                b = (EventHandler<ChannelFollowV2Args>)RemoveDelegate(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref dataReceivedHandler, b, a) != (object)a);
        }
    }

    /// <summary>
    /// errorRaisedHandler is read once per pass; reading the field again after the exchange could
    /// observe another thread's value.
    /// </summary>
    public event EventHandler<ChannelCharityDonationArgs> ErrorRaised2
    {
        add
        {
            EventHandler<ChannelCharityDonationArgs> a, b;
            do
            {
                a = errorRaisedHandler;
                b = (EventHandler<ChannelCharityDonationArgs>)CombineDelegates(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref errorRaisedHandler, b, a) != (object)a);
        }
        remove
        {
            EventHandler<ChannelCharityDonationArgs> a, b;
            do
            {
                a = errorRaisedHandler;
                b = (EventHandler<ChannelCharityDonationArgs>)RemoveDelegate(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref errorRaisedHandler, b, a) != (object)a);
        }
    }

    /// <summary>
    /// connectedHandler2 is updated by the same loop, so subscribing from several threads at once
    /// keeps every subscriber that was added.
    /// </summary>
    public event EventHandler<ChannelCharityProgressArgs> Connected
    {
        add
        {
            EventHandler<ChannelCharityProgressArgs> a, b;
            do
            {
                a = connectedHandler2;
                b = (EventHandler<ChannelCharityProgressArgs>)CombineDelegates(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref connectedHandler2, b, a) != (object)a);
        }
        remove
        {
            EventHandler<ChannelCharityProgressArgs> a, b;
            do
            {
                a = connectedHandler2;
                b = (EventHandler<ChannelCharityProgressArgs>)RemoveDelegate(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref connectedHandler2, b, a) != (object)a);
        }
    }

    /// <summary>
    /// disconnectedHandler2 follows the same snapshot, build and exchange sequence.
    /// </summary>
    public event EventHandler<ChannelCharityStartArgs> Disconnected
    {
        add
        {
            EventHandler<ChannelCharityStartArgs> a, b;
            do
            {
                a = disconnectedHandler2;
                b = (EventHandler<ChannelCharityStartArgs>)CombineDelegates(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref disconnectedHandler2, b, a) != (object)a);
        }
        remove
        {
            EventHandler<ChannelCharityStartArgs> a, b;
            do
            {
                a = disconnectedHandler2;
                b = (EventHandler<ChannelCharityStartArgs>)RemoveDelegate(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref disconnectedHandler2, b, a) != (object)a);
        }
    }

    /// <summary>
    /// pausedHandler changes only when the exchange succeeds, never through a plain assignment in
    /// these accessors.
    /// </summary>
    public event EventHandler<ExtensionTransactionArgs> Paused
    {
        add
        {
            EventHandler<ExtensionTransactionArgs> a, b;
            do
            {
                a = pausedHandler;
                b = (EventHandler<ExtensionTransactionArgs>)CombineDelegates(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref pausedHandler, b, a) != (object)a);
        }
        remove
        {
            EventHandler<ExtensionTransactionArgs> a, b;
            do
            {
                a = pausedHandler;
                b = (EventHandler<ExtensionTransactionArgs>)RemoveDelegate(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref pausedHandler, b, a) != (object)a);
        }
    }

    /// <summary>
    /// resumedHandler uses the same loop; a failed exchange leaves the field unchanged.
    /// </summary>
    public event EventHandler<ChannelUpdateV2Args> Resumed
    {
        add
        {
            EventHandler<ChannelUpdateV2Args> a, b;
            do
            {
                a = resumedHandler;
                b = (EventHandler<ChannelUpdateV2Args>)CombineDelegates(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref resumedHandler, b, a) != (object)a);
        }
        remove
        {
            EventHandler<ChannelUpdateV2Args> a, b;
            do
            {
                a = resumedHandler;
                b = (EventHandler<ChannelUpdateV2Args>)RemoveDelegate(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref resumedHandler, b, a) != (object)a);
        }
    }

    /// <summary>
    /// flushedHandler is updated with the same compare-and-retry loop.
    /// </summary>
    public event EventHandler<ChannelVipAddArgs> Flushed
    {
        add
        {
            EventHandler<ChannelVipAddArgs> a, b;
            do
            {
                a = flushedHandler;
                b = (EventHandler<ChannelVipAddArgs>)CombineDelegates(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref flushedHandler, b, a) != (object)a);
        }
        remove
        {
            EventHandler<ChannelVipAddArgs> a, b;
            do
            {
                a = flushedHandler;
                b = (EventHandler<ChannelVipAddArgs>)RemoveDelegate(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref flushedHandler, b, a) != (object)a);
        }
    }

    /// <summary>
    /// resetHandler is updated by the same loop as the other nine events.
    /// </summary>
    public event EventHandler<ChannelVipRemoveArgs> Reset2
    {
        add
        {
            EventHandler<ChannelVipRemoveArgs> a, b;
            do
            {
                a = resetHandler;
                b = (EventHandler<ChannelVipRemoveArgs>)CombineDelegates(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref resetHandler, b, a) != (object)a);
        }
        remove
        {
            EventHandler<ChannelVipRemoveArgs> a, b;
            do
            {
                a = resetHandler;
                b = (EventHandler<ChannelVipRemoveArgs>)RemoveDelegate(a, value);
            }
            while ((object)Interlocked.CompareExchange(ref resetHandler, b, a) != (object)a);
        }
    }
}
