/*
 * Ten public events are declared here, and each one keeps its subscribers in its own private
 * delegate field. Subscribing and unsubscribing never take a lock. Instead, each accessor reads
 * the field, builds a new delegate from that snapshot with CombineDelegates or RemoveDelegate, and
 * publishes it with Interlocked.CompareExchange. If another thread changed the field in the
 * meantime, the accessor retries. Concurrent add and remove calls on the same event therefore
 * cannot overwrite each other's changes. The events share no state with one another.
 */
using System;
using System.Threading;

public partial class EventSubListener
{
    /// <summary>
    /// ValueChanged carries ChannelUpdatePayload and stores its subscribers in
    /// channelUpdateHandler. Every other event in this class repeats this add/remove pattern
    /// against its own field.
    /// </summary>
    public event EventHandler<ChannelUpdatePayload> ValueChanged
    {
        add
        {
            // This first read needs no synchronization. A stale value is harmless because the
            // exchange below notices it and the loop retries.
            EventHandler<ChannelUpdatePayload> current = channelUpdateHandler;
            // original is the snapshot that the new delegate is built from. It has to be kept
            // apart from current, because current is overwritten with whatever value the exchange
            // finds in the field.
            EventHandler<ChannelUpdatePayload> original;
            do
            {
                original = current;
                // The new delegate is computed from the snapshot, never from the live field. If
                // the result is not an EventHandler<ChannelUpdatePayload>, the cast throws before
                // anything is written, so the field stays as it was.
                var combined = (EventHandler<ChannelUpdatePayload>)CombineDelegates(original, value);
                // CompareExchange stores combined only if the field still refers to original, and
                // it returns the value it found either way. For example, this thread reads null
                // while another thread adds h1 first. The exchange then returns h1, which is not
                // null, so nothing is written. The loop repeats with current = h1, so the result
                // keeps both handlers. The exit test uses ReferenceEquals because CompareExchange
                // compares by reference. Using delegate equality could end the loop when the
                // exchange had not written anything.
                current = Interlocked.CompareExchange(ref channelUpdateHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        // Removal follows the same snapshot, compute and exchange loop as add. A concurrent add
        // that lands between the read and the exchange forces a retry instead of being dropped.
        remove
        {
            EventHandler<ChannelUpdatePayload> current = channelUpdateHandler;
            EventHandler<ChannelUpdatePayload> original;
            do
            {
                original = current;
                // On each retry the reduced delegate is recomputed from the newly observed
                // snapshot. A handler added meanwhile by another thread is therefore kept, not
                // undone by a removal based on older state.
                var reduced = (EventHandler<ChannelUpdatePayload>)RemoveDelegate(original, value);
                // The loop ends only when the field still held the exact snapshot that the
                // reduction was based on.
                current = Interlocked.CompareExchange(ref channelUpdateHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Loading carries ChannelFollowPayload and keeps its handlers in channelFollowHandler. Because
    /// the field is separate, changes here never make another event's accessor retry.
    /// </summary>
    public event EventHandler<ChannelFollowPayload> Loading
    {
        add
        {
            EventHandler<ChannelFollowPayload> current = channelFollowHandler;
            EventHandler<ChannelFollowPayload> original;
            do
            {
                original = current;
                // The cast must name this event's handler type, since each field holds a different
                // EventHandler instantiation.
                var combined = (EventHandler<ChannelFollowPayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref channelFollowHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelFollowPayload> current = channelFollowHandler;
            EventHandler<ChannelFollowPayload> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ChannelFollowPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelFollowHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Loaded carries ChannelSubscribePayload and keeps its handlers in channelSubscribeHandler.
    /// </summary>
    public event EventHandler<ChannelSubscribePayload> Loaded
    {
        add
        {
            EventHandler<ChannelSubscribePayload> current = channelSubscribeHandler;
            EventHandler<ChannelSubscribePayload> original;
            do
            {
                original = current;
                // Nothing limits the number of retries. A thread only loops again when another
                // thread has changed this same field between its read and its exchange.
                var combined = (EventHandler<ChannelSubscribePayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref channelSubscribeHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelSubscribePayload> current = channelSubscribeHandler;
            EventHandler<ChannelSubscribePayload> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ChannelSubscribePayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelSubscribeHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Saving carries ChannelCheerPayload and keeps its handlers in channelCheerHandler.
    /// </summary>
    public event EventHandler<ChannelCheerPayload> Saving
    {
        add
        {
            EventHandler<ChannelCheerPayload> current = channelCheerHandler;
            EventHandler<ChannelCheerPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelCheerPayload>)CombineDelegates(original, value);
                // The exchange works on the field by ref, so the write is made on this instance's
                // field itself and not on a copy.
                current = Interlocked.CompareExchange(ref channelCheerHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelCheerPayload> current = channelCheerHandler;
            EventHandler<ChannelCheerPayload> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ChannelCheerPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelCheerHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Saved3 carries ChannelRaidPayload and keeps its handlers in channelRaidHandler.
    /// </summary>
    public event EventHandler<ChannelRaidPayload> Saved3
    {
        add
        {
            EventHandler<ChannelRaidPayload> current = channelRaidHandler;
            EventHandler<ChannelRaidPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelRaidPayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref channelRaidHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelRaidPayload> current = channelRaidHandler;
            EventHandler<ChannelRaidPayload> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ChannelRaidPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelRaidHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Updating carries ChannelPointsRedeemPayload and keeps its handlers in
    /// channelPointsRedeemHandler.
    /// </summary>
    public event EventHandler<ChannelPointsRedeemPayload> Updating
    {
        add
        {
            EventHandler<ChannelPointsRedeemPayload> current = channelPointsRedeemHandler;
            EventHandler<ChannelPointsRedeemPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelPointsRedeemPayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref channelPointsRedeemHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelPointsRedeemPayload> current = channelPointsRedeemHandler;
            EventHandler<ChannelPointsRedeemPayload> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ChannelPointsRedeemPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelPointsRedeemHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// PollBegan carries ChannelPollBeginPayload and keeps its handlers in channelPollBeginHandler.
    /// </summary>
    public event EventHandler<ChannelPollBeginPayload> PollBegan
    {
        add
        {
            EventHandler<ChannelPollBeginPayload> current = channelPollBeginHandler;
            EventHandler<ChannelPollBeginPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelPollBeginPayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref channelPollBeginHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelPollBeginPayload> current = channelPollBeginHandler;
            EventHandler<ChannelPollBeginPayload> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ChannelPollBeginPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelPollBeginHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Failed3 carries ChannelPollProgressPayload and keeps its handlers in
    /// channelPollProgressHandler.
    /// </summary>
    public event EventHandler<ChannelPollProgressPayload> Failed3
    {
        add
        {
            EventHandler<ChannelPollProgressPayload> current = channelPollProgressHandler;
            EventHandler<ChannelPollProgressPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelPollProgressPayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref channelPollProgressHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelPollProgressPayload> current = channelPollProgressHandler;
            EventHandler<ChannelPollProgressPayload> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ChannelPollProgressPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelPollProgressHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Completed carries ChannelPollEndPayload and keeps its handlers in channelPollEndHandler.
    /// </summary>
    public event EventHandler<ChannelPollEndPayload> Completed
    {
        add
        {
            EventHandler<ChannelPollEndPayload> current = channelPollEndHandler;
            EventHandler<ChannelPollEndPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<ChannelPollEndPayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref channelPollEndHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ChannelPollEndPayload> current = channelPollEndHandler;
            EventHandler<ChannelPollEndPayload> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ChannelPollEndPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref channelPollEndHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Cancelled carries CancelledArgs rather than a channel payload, but it uses the same
    /// lock-free accessors against cancelledHandler.
    /// </summary>
    public event EventHandler<CancelledArgs> Cancelled
    {
        add
        {
            EventHandler<CancelledArgs> current = cancelledHandler;
            EventHandler<CancelledArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<CancelledArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref cancelledHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<CancelledArgs> current = cancelledHandler;
            EventHandler<CancelledArgs> original;
            do
            {
                original = current;
                // As in the other remove accessors, whatever RemoveDelegate returns is stored
                // unchanged. That includes a null result, which the next add treats as the
                // starting snapshot.
                var reduced = (EventHandler<CancelledArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref cancelledHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }
}
