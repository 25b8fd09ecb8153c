/*
 * Keeps the subscriber lists for ten public events of CacheWorker without taking a lock, each
 * event storing its handlers in its own field of the class. Every add and remove accessor runs the
 * same optimistic loop: it reads the field, builds a new handler value from that snapshot with
 * CombineDelegates or RemoveDelegate, and publishes it with Interlocked.CompareExchange. If
 * another thread changed the field in between, the returned value differs from the snapshot and
 * the loop rebuilds from the newer value. Accessors on different events touch different fields, so
 * they never contend with each other.
 */
using System;
using System.Threading;

public partial class CacheWorker
{
    /// <summary>
    /// Handlers for ChannelModeratorArgs are stored in the valueChanged field, which this event's
    /// add and remove accessors read and replace.
    /// </summary>
    public event EventHandler<ChannelModeratorArgs> ValueChanged
    {
        add
        {
            // Holds the snapshot that the compare-and-swap is conditioned on. It is declared
            // outside the loop because the while test compares it after each attempt.
            EventHandler<ChannelModeratorArgs> oldHandler;
            // This first read is a plain field read and may already be out of date by the time it
            // is used. The loop tolerates that, because a stale snapshot only makes the swap
            // return a different value and trigger another pass.
            EventHandler<ChannelModeratorArgs> newHandler = valueChanged;
            do
            {
                // Each pass starts from the value seen last, either the first read or what
                // CompareExchange returned on the previous failed attempt.
                oldHandler = newHandler;
                // The new handler value is computed from the snapshot, not from the live field, so
                // the write below only lands if nothing changed since the snapshot was taken. The
                // cast throws InvalidCastException if CombineDelegates returns an object of
                // another delegate type.
                EventHandler<ChannelModeratorArgs> combinedHandler =
                    (EventHandler<ChannelModeratorArgs>) CombineDelegates(oldHandler, value);
                // Writes combinedHandler only if the field still holds oldHandler, and returns
                // whatever the field held. For example, threads A and B both read H0. A's swap
                // succeeds and leaves H0+A. B's swap finds H0+A, returns it, and B's next pass
                // combines onto H0+A so that A's handler is kept.
                newHandler =
                    Interlocked.CompareExchange(
                        ref valueChanged,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
        // Mirrors add but builds the new value with RemoveDelegate. A concurrent add or remove on
        // the same event forces a retry here, not a lost update.
        remove
        {
            EventHandler<ChannelModeratorArgs> oldHandler;
            // Snapshot for the removal. Removing from the value read here, not from a cached copy,
            // keeps handlers added by other threads in the meantime.
            EventHandler<ChannelModeratorArgs> newHandler = valueChanged;
            do
            {
                oldHandler = newHandler;
                // The cast accepts a null result, so the field can end up null. That happens when
                // RemoveDelegate yields null, for example after the last handler goes.
                EventHandler<ChannelModeratorArgs> combinedHandler =
                    (EventHandler<ChannelModeratorArgs>) RemoveDelegate(oldHandler, value);
                // The loop ends when the returned value equals the snapshot, using the delegate
                // inequality operator.
                newHandler =
                    Interlocked.CompareExchange(
                        ref valueChanged,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
    }

    /// <summary>
    /// Handlers for ChannelPointRedeemArgs live in the closed field. The accessors follow the same
    /// compare-and-swap pattern as ValueChanged.
    /// </summary>
    public event EventHandler<ChannelPointRedeemArgs> Closed3
    {
        add
        {
            EventHandler<ChannelPointRedeemArgs> oldHandler;
            // Starts from the current closed field, which may be null when nothing is subscribed.
            EventHandler<ChannelPointRedeemArgs> newHandler = closed;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelPointRedeemArgs> combinedHandler =
                    (EventHandler<ChannelPointRedeemArgs>) CombineDelegates(oldHandler, value);
                // Retries whenever another subscription to Closed3 replaced closed between the
                // read and this swap.
                newHandler =
                    Interlocked.CompareExchange(
                        ref closed,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
        remove
        {
            EventHandler<ChannelPointRedeemArgs> oldHandler;
            // The removal works only on the closed field, so it leaves the other events' lists
            // untouched.
            EventHandler<ChannelPointRedeemArgs> newHandler = closed;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelPointRedeemArgs> combinedHandler =
                    (EventHandler<ChannelPointRedeemArgs>) RemoveDelegate(oldHandler, value);
                newHandler =
                    Interlocked.CompareExchange(
                        ref closed,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
    }

    /// <summary>
    /// Handlers for ChannelPollBeginArgs are kept in the opened field.
    /// </summary>
    public event EventHandler<ChannelPollBeginArgs> Opened2
    {
        add
        {
            EventHandler<ChannelPollBeginArgs> oldHandler;
            EventHandler<ChannelPollBeginArgs> newHandler = opened;
            do
            {
                oldHandler = newHandler;
                // The combined value is built fresh on every pass, because a retry must include
                // changes published by other threads.
                EventHandler<ChannelPollBeginArgs> combinedHandler =
                    (EventHandler<ChannelPollBeginArgs>) CombineDelegates(oldHandler,
                        value);
                // A failed swap leaves opened unchanged and hands back its current value for the
                // next pass.
                newHandler =
                    Interlocked.CompareExchange(
                        ref opened,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
        // Removal from opened uses the same retry loop, so it also never holds a lock while
        // calling RemoveDelegate.
        remove
        {
            EventHandler<ChannelPollBeginArgs> oldHandler;
            EventHandler<ChannelPollBeginArgs> newHandler = opened;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelPollBeginArgs> combinedHandler =
                    (EventHandler<ChannelPollBeginArgs>) RemoveDelegate(oldHandler,
                        value);
                newHandler =
                    Interlocked.CompareExchange(
                        ref opened,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
    }

    /// <summary>
    /// Handlers for ChannelPollEndArgs are kept in the saved field.
    /// </summary>
    public event EventHandler<ChannelPollEndArgs> Saved
    {
        add
        {
            EventHandler<ChannelPollEndArgs> oldHandler;
            EventHandler<ChannelPollEndArgs> newHandler = saved;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelPollEndArgs> combinedHandler =
                    (EventHandler<ChannelPollEndArgs>) CombineDelegates(oldHandler,
                        value);
                // Publishes into saved only if no other thread replaced it since the snapshot on
                // this pass.
                newHandler =
                    Interlocked.CompareExchange(
                        ref saved,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
        // The remove accessor for Saved retries like the add accessor does when saved changes
        // concurrently.
        remove
        {
            EventHandler<ChannelPollEndArgs> oldHandler;
            EventHandler<ChannelPollEndArgs> newHandler = saved;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelPollEndArgs> combinedHandler =
                    (EventHandler<ChannelPollEndArgs>) RemoveDelegate(oldHandler,
                        value);
                newHandler =
                    Interlocked.CompareExchange(
                        ref saved,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
    }

    /// <summary>
    /// Handlers for ChannelPredictionBeginArgs are kept in the loaded field.
    /// </summary>
    public event EventHandler<ChannelPredictionBeginArgs> Loaded
    {
        add
        {
            EventHandler<ChannelPredictionBeginArgs> oldHandler;
            EventHandler<ChannelPredictionBeginArgs> newHandler = loaded;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelPredictionBeginArgs> combinedHandler =
                    (EventHandler<ChannelPredictionBeginArgs>) CombineDelegates(oldHandler,
                        value);
                // Under heavy contention on loaded this may run several passes, each recomputing
                // combinedHandler from the freshest value.
                newHandler =
                    Interlocked.CompareExchange(
                        ref loaded,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
        // The remove accessor reads and replaces loaded, the same field the add accessor writes.
        remove
        {
            EventHandler<ChannelPredictionBeginArgs> oldHandler;
            EventHandler<ChannelPredictionBeginArgs> newHandler = loaded;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelPredictionBeginArgs> combinedHandler =
                    (EventHandler<ChannelPredictionBeginArgs>) RemoveDelegate(oldHandler,
                        value);
                newHandler =
                    Interlocked.CompareExchange(
                        ref loaded,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
    }

    /// <summary>
    /// Handlers for ChannelPredictionEndArgs are kept in the started field.
    /// </summary>
    public event EventHandler<ChannelPredictionEndArgs> Started
    {
        add
        {
            EventHandler<ChannelPredictionEndArgs> oldHandler;
            EventHandler<ChannelPredictionEndArgs> newHandler = started;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelPredictionEndArgs> combinedHandler =
                    (EventHandler<ChannelPredictionEndArgs>) CombineDelegates(oldHandler,
                        value);
                // Publishes into started only if the snapshot is still current.
                newHandler =
                    Interlocked.CompareExchange(
                        ref started,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
        // Removing from Started reads and swaps the started field only.
        remove
        {
            EventHandler<ChannelPredictionEndArgs> oldHandler;
            EventHandler<ChannelPredictionEndArgs> newHandler = started;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelPredictionEndArgs> combinedHandler =
                    (EventHandler<ChannelPredictionEndArgs>) RemoveDelegate(oldHandler,
                        value);
                newHandler =
                    Interlocked.CompareExchange(
                        ref started,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
    }

    /// <summary>
    /// Handlers for ChannelHypeTrainBeginArgs are kept in the stopped field.
    /// </summary>
    public event EventHandler<ChannelHypeTrainBeginArgs> Stopped
    {
        add
        {
            EventHandler<ChannelHypeTrainBeginArgs> oldHandler;
            EventHandler<ChannelHypeTrainBeginArgs> newHandler = stopped;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelHypeTrainBeginArgs> combinedHandler =
                    (EventHandler<ChannelHypeTrainBeginArgs>) CombineDelegates(oldHandler,
                        value);
                // Retries when another add or remove on Stopped replaced stopped between the read
                // and this swap.
                newHandler =
                    Interlocked.CompareExchange(
                        ref stopped,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
        // The remove accessor for Stopped rebuilds from the latest stopped value on each retry.
        remove
        {
            EventHandler<ChannelHypeTrainBeginArgs> oldHandler;
            EventHandler<ChannelHypeTrainBeginArgs> newHandler = stopped;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelHypeTrainBeginArgs> combinedHandler =
                    (EventHandler<ChannelHypeTrainBeginArgs>) RemoveDelegate(oldHandler,
                        value);
                newHandler =
                    Interlocked.CompareExchange(
                        ref stopped,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
    }

    /// <summary>
    /// Handlers for ChannelHypeTrainEndArgs are kept in the reset field.
    /// </summary>
    public event EventHandler<ChannelHypeTrainEndArgs> Reset
    {
        add
        {
            EventHandler<ChannelHypeTrainEndArgs> oldHandler;
            EventHandler<ChannelHypeTrainEndArgs> newHandler = reset;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelHypeTrainEndArgs> combinedHandler =
                    (EventHandler<ChannelHypeTrainEndArgs>) CombineDelegates(oldHandler,
                        value);
                // Publishes into reset only if it still holds oldHandler.
                newHandler =
                    Interlocked.CompareExchange(
                        ref reset,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
        // The remove accessor for Reset uses RemoveDelegate on the snapshot of reset.
        remove
        {
            EventHandler<ChannelHypeTrainEndArgs> oldHandler;
            EventHandler<ChannelHypeTrainEndArgs> newHandler = reset;
            do
            {
                oldHandler = newHandler;
                EventHandler<ChannelHypeTrainEndArgs> combinedHandler =
                    (EventHandler<ChannelHypeTrainEndArgs>) RemoveDelegate(oldHandler,
                        value);
                newHandler =
                    Interlocked.CompareExchange(
                        ref reset,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
    }

    /// <summary>
    /// Handlers for FailedArgs are kept in the failed field.
    /// </summary>
    public event EventHandler<FailedArgs> Failed2
    {
        add
        {
            EventHandler<FailedArgs> oldHandler;
            EventHandler<FailedArgs> newHandler = failed;
            do
            {
                oldHandler = newHandler;
                EventHandler<FailedArgs> combinedHandler =
                    (EventHandler<FailedArgs>) CombineDelegates(oldHandler,
                        value);
                // A mismatch here means failed was changed by another thread, so the next pass
                // starts from the returned value.
                newHandler =
                    Interlocked.CompareExchange(
                        ref failed,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
        // The remove accessor for Failed2 replaces failed through the same conditional swap.
        remove
        {
            EventHandler<FailedArgs> oldHandler;
            EventHandler<FailedArgs> newHandler = failed;
            do
            {
                oldHandler = newHandler;
                EventHandler<FailedArgs> combinedHandler =
                    (EventHandler<FailedArgs>) RemoveDelegate(oldHandler,
                        value);
                newHandler =
                    Interlocked.CompareExchange(
                        ref failed,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
    }

    /// <summary>
    /// Handlers for CompletedArgs are kept in the completed field. This is the last event using the
    /// shared pattern.
    /// </summary>
    public event EventHandler<CompletedArgs> Completed
    {
        add
        {
            EventHandler<CompletedArgs> oldHandler;
            EventHandler<CompletedArgs> newHandler = completed;
            do
            {
                oldHandler = newHandler;
                EventHandler<CompletedArgs> combinedHandler =
                    (EventHandler<CompletedArgs>) CombineDelegates(oldHandler,
                        value);
                // Publishes into completed only if no other thread replaced it since this pass's
                // snapshot.
                newHandler =
                    Interlocked.CompareExchange(
                        ref completed,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
        // Removal from completed retries until the swap's returned value matches the snapshot it
        // was computed from.
        remove
        {
            EventHandler<CompletedArgs> oldHandler;
            EventHandler<CompletedArgs> newHandler = completed;
            do
            {
                oldHandler = newHandler;
                EventHandler<CompletedArgs> combinedHandler =
                    (EventHandler<CompletedArgs>) RemoveDelegate(oldHandler,
                        value);
                newHandler =
                    Interlocked.CompareExchange(
                        ref completed,
                        combinedHandler,
                        oldHandler);
            } while (newHandler != oldHandler);
        }
    }
}
