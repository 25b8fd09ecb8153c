/*
 * Keeps eleven subscriber lists for this listener, one private delegate field per event, and lets
 * callers add and remove handlers from any thread without a lock. Every accessor runs the same
 * loop. It snapshots the field, builds a new delegate from that snapshot with CombineDelegates or
 * RemoveDelegate, and publishes it with Interlocked.CompareExchange only if the field still holds
 * the snapshot. Otherwise it retries from the value it found. The accessors only write the fields;
 * they never invoke them.
 */
using System;
using System.Threading;

public partial class EventSubListener
{
    /// <summary>
    /// Subscribers to Opened are held in channelVipRemoveHandler, so raising code must read that
    /// field to reach them.
    /// </summary>
    public event EventHandler<ChannelVipRemovePayload> Opened
    {
        add
        {
            // The field is read directly only this once. Each retry takes its snapshot from the
            // value that CompareExchange returned, so the loop never re-reads the field on its
            // own.
            EventHandler<ChannelVipRemovePayload> a = channelVipRemoveHandler;
            EventHandler<ChannelVipRemovePayload> b;
            // The loop test casts to object so it compares references. A delegate's own ==
            // compares invocation lists, and an equal but distinct delegate written by another
            // thread would end the loop although nothing was written.
            do
            {
                EventHandler<ChannelVipRemovePayload> t;
                // b is the value this attempt expects to replace. The new delegate t is built from
                // b, not from the live field, so a handler another thread adds meanwhile is never
                // silently dropped.
                b = a;
                // The cast throws InvalidCastException if the helper returns a delegate of another
                // type. In that case the exception leaves the accessor before CompareExchange
                // runs, and the field keeps its old value.
                t = (EventHandler<ChannelVipRemovePayload>)CombineDelegates(b, value);
                // Example: this thread snapshots X while another swaps the field to Y.
                // CompareExchange then sees Y, which is not X, writes nothing and returns Y. The
                // next pass sets b to Y and rebuilds t from Y.
                a = Interlocked.CompareExchange<EventHandler<ChannelVipRemovePayload>>(ref channelVipRemoveHandler, t, b);
            } while ((object)a != (object)b);
        }
        // Mirrors add, but derives the new value with RemoveDelegate. The same retry keeps a
        // concurrent add or remove from being overwritten.
        remove
        {
            EventHandler<ChannelVipRemovePayload> a = channelVipRemoveHandler;
            EventHandler<ChannelVipRemovePayload> b;
            do
            {
                EventHandler<ChannelVipRemovePayload> t;
                b = a;
                // Because t is recomputed on every pass, the removal applies to whatever list is
                // current when the swap succeeds, not to the list seen first.
                t = (EventHandler<ChannelVipRemovePayload>)RemoveDelegate(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelVipRemovePayload>>(ref channelVipRemoveHandler, t, b);
            } while ((object)a != (object)b);
        }
    }

    /// <summary>
    /// Closed3 keeps its handlers in channelSubscriptionGiftHandler and uses the same
    /// compare-and-swap loop as Opened.
    /// </summary>
    public event EventHandler<ChannelSubscriptionGiftPayload> Closed3
    {
        add
        {
            EventHandler<ChannelSubscriptionGiftPayload> a = channelSubscriptionGiftHandler;
            EventHandler<ChannelSubscriptionGiftPayload> b;
            do
            {
                EventHandler<ChannelSubscriptionGiftPayload> t;
                b = a;
                t = (EventHandler<ChannelSubscriptionGiftPayload>)CombineDelegates(b, value);
                // The swap succeeds only when channelSubscriptionGiftHandler still references b.
                // The loop exits exactly when the returned value is that same reference.
                a = Interlocked.CompareExchange<EventHandler<ChannelSubscriptionGiftPayload>>(ref channelSubscriptionGiftHandler, t, b);
            } while ((object)a != (object)b);
        }
        remove
        {
            EventHandler<ChannelSubscriptionGiftPayload> a = channelSubscriptionGiftHandler;
            EventHandler<ChannelSubscriptionGiftPayload> b;
            do
            {
                EventHandler<ChannelSubscriptionGiftPayload> t;
                b = a;
                // Removal rebuilds from the current snapshot on each pass, like every other remove
                // accessor here.
                t = (EventHandler<ChannelSubscriptionGiftPayload>)RemoveDelegate(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelSubscriptionGiftPayload>>(ref channelSubscriptionGiftHandler, t, b);
            } while ((object)a != (object)b);
        }
    }

    /// <summary>
    /// Loaded3 stores its subscribers in channelSubscriptionMessageHandler and updates it without a
    /// lock.
    /// </summary>
    public event EventHandler<ChannelSubscriptionMessagePayload> Loaded3
    {
        add
        {
            EventHandler<ChannelSubscriptionMessagePayload> a = channelSubscriptionMessageHandler;
            EventHandler<ChannelSubscriptionMessagePayload> b;
            do
            {
                EventHandler<ChannelSubscriptionMessagePayload> t;
                b = a;
                t = (EventHandler<ChannelSubscriptionMessagePayload>)CombineDelegates(b, value);
                // A lost race returns the newer channelSubscriptionMessageHandler value, which
                // becomes the snapshot for the next pass.
                a = Interlocked.CompareExchange<EventHandler<ChannelSubscriptionMessagePayload>>(ref channelSubscriptionMessageHandler, t, b);
            } while ((object)a != (object)b);
        }
        remove
        {
            EventHandler<ChannelSubscriptionMessagePayload> a = channelSubscriptionMessageHandler;
            EventHandler<ChannelSubscriptionMessagePayload> b;
            do
            {
                EventHandler<ChannelSubscriptionMessagePayload> t;
                b = a;
                t = (EventHandler<ChannelSubscriptionMessagePayload>)RemoveDelegate(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelSubscriptionMessagePayload>>(ref channelSubscriptionMessageHandler, t, b);
            } while ((object)a != (object)b);
        }
    }

    /// <summary>
    /// Saved2 is backed by channelShieldModeBeginHandler. Add and remove share the snapshot,
    /// rebuild and swap steps.
    /// </summary>
    public event EventHandler<ChannelShieldModeBeginPayload> Saved2
    {
        add
        {
            EventHandler<ChannelShieldModeBeginPayload> a = channelShieldModeBeginHandler;
            EventHandler<ChannelShieldModeBeginPayload> b;
            do
            {
                EventHandler<ChannelShieldModeBeginPayload> t;
                b = a;
                t = (EventHandler<ChannelShieldModeBeginPayload>)CombineDelegates(b, value);
                // The write to channelShieldModeBeginHandler is atomic, so a reader sees either
                // the old list or the complete new one.
                a = Interlocked.CompareExchange<EventHandler<ChannelShieldModeBeginPayload>>(ref channelShieldModeBeginHandler, t, b);
            } while ((object)a != (object)b);
        }
        remove
        {
            EventHandler<ChannelShieldModeBeginPayload> a = channelShieldModeBeginHandler;
            EventHandler<ChannelShieldModeBeginPayload> b;
            do
            {
                EventHandler<ChannelShieldModeBeginPayload> t;
                b = a;
                t = (EventHandler<ChannelShieldModeBeginPayload>)RemoveDelegate(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelShieldModeBeginPayload>>(ref channelShieldModeBeginHandler, t, b);
            } while ((object)a != (object)b);
        }
    }

    /// <summary>
    /// Deleted keeps its handlers in channelShieldModeEndHandler, updated by the same retry loop.
    /// </summary>
    public event EventHandler<ChannelShieldModeEndPayload> Deleted
    {
        add
        {
            EventHandler<ChannelShieldModeEndPayload> a = channelShieldModeEndHandler;
            EventHandler<ChannelShieldModeEndPayload> b;
            do
            {
                EventHandler<ChannelShieldModeEndPayload> t;
                b = a;
                t = (EventHandler<ChannelShieldModeEndPayload>)CombineDelegates(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelShieldModeEndPayload>>(ref channelShieldModeEndHandler, t, b);
            } while ((object)a != (object)b);
        }
        remove
        {
            EventHandler<ChannelShieldModeEndPayload> a = channelShieldModeEndHandler;
            EventHandler<ChannelShieldModeEndPayload> b;
            do
            {
                EventHandler<ChannelShieldModeEndPayload> t;
                b = a;
                // The result of RemoveDelegate is cast back to EventHandler of
                // ChannelShieldModeEndPayload before the swap so the field's type is preserved.
                t = (EventHandler<ChannelShieldModeEndPayload>)RemoveDelegate(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelShieldModeEndPayload>>(ref channelShieldModeEndHandler, t, b);
            } while ((object)a != (object)b);
        }
    }

    /// <summary>
    /// Renamed stores its subscribers in channelShoutoutCreateHandler.
    /// </summary>
    public event EventHandler<ChannelShoutoutCreatePayload> Renamed
    {
        add
        {
            EventHandler<ChannelShoutoutCreatePayload> a = channelShoutoutCreateHandler;
            EventHandler<ChannelShoutoutCreatePayload> b;
            do
            {
                EventHandler<ChannelShoutoutCreatePayload> t;
                b = a;
                t = (EventHandler<ChannelShoutoutCreatePayload>)CombineDelegates(b, value);
                // Retries repeat only while another thread has changed
                // channelShoutoutCreateHandler between the snapshot and this call.
                a = Interlocked.CompareExchange<EventHandler<ChannelShoutoutCreatePayload>>(ref channelShoutoutCreateHandler, t, b);
            } while ((object)a != (object)b);
        }
        remove
        {
            EventHandler<ChannelShoutoutCreatePayload> a = channelShoutoutCreateHandler;
            EventHandler<ChannelShoutoutCreatePayload> b;
            do
            {
                EventHandler<ChannelShoutoutCreatePayload> t;
                b = a;
                t = (EventHandler<ChannelShoutoutCreatePayload>)RemoveDelegate(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelShoutoutCreatePayload>>(ref channelShoutoutCreateHandler, t, b);
            } while ((object)a != (object)b);
        }
    }

    /// <summary>
    /// Refreshed is backed by channelShoutoutReceiveHandler and follows the same lock-free add and
    /// remove.
    /// </summary>
    public event EventHandler<ChannelShoutoutReceivePayload> Refreshed
    {
        add
        {
            EventHandler<ChannelShoutoutReceivePayload> a = channelShoutoutReceiveHandler;
            EventHandler<ChannelShoutoutReceivePayload> b;
            do
            {
                EventHandler<ChannelShoutoutReceivePayload> t;
                b = a;
                t = (EventHandler<ChannelShoutoutReceivePayload>)CombineDelegates(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelShoutoutReceivePayload>>(ref channelShoutoutReceiveHandler, t, b);
            } while ((object)a != (object)b);
        }
        remove
        {
            EventHandler<ChannelShoutoutReceivePayload> a = channelShoutoutReceiveHandler;
            EventHandler<ChannelShoutoutReceivePayload> b;
            do
            {
                EventHandler<ChannelShoutoutReceivePayload> t;
                b = a;
                // Each pass removes value from its own snapshot b, never from a list read before
                // an earlier failed swap.
                t = (EventHandler<ChannelShoutoutReceivePayload>)RemoveDelegate(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelShoutoutReceivePayload>>(ref channelShoutoutReceiveHandler, t, b);
            } while ((object)a != (object)b);
        }
    }

    /// <summary>
    /// Selected keeps its handlers in channelCharityDonateHandler.
    /// </summary>
    public event EventHandler<ChannelCharityDonatePayload> Selected
    {
        add
        {
            EventHandler<ChannelCharityDonatePayload> a = channelCharityDonateHandler;
            EventHandler<ChannelCharityDonatePayload> b;
            do
            {
                EventHandler<ChannelCharityDonatePayload> t;
                b = a;
                t = (EventHandler<ChannelCharityDonatePayload>)CombineDelegates(b, value);
                // When the returned value equals b by reference, t has been stored in
                // channelCharityDonateHandler and the loop ends.
                a = Interlocked.CompareExchange<EventHandler<ChannelCharityDonatePayload>>(ref channelCharityDonateHandler, t, b);
            } while ((object)a != (object)b);
        }
        remove
        {
            EventHandler<ChannelCharityDonatePayload> a = channelCharityDonateHandler;
            EventHandler<ChannelCharityDonatePayload> b;
            do
            {
                EventHandler<ChannelCharityDonatePayload> t;
                b = a;
                t = (EventHandler<ChannelCharityDonatePayload>)RemoveDelegate(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelCharityDonatePayload>>(ref channelCharityDonateHandler, t, b);
            } while ((object)a != (object)b);
        }
    }

    /// <summary>
    /// Updated stores its subscribers in channelCharityProgressHandler, using the same
    /// compare-and-swap scheme.
    /// </summary>
    public event EventHandler<ChannelCharityProgressPayload> Updated
    {
        add
        {
            EventHandler<ChannelCharityProgressPayload> a = channelCharityProgressHandler;
            EventHandler<ChannelCharityProgressPayload> b;
            do
            {
                EventHandler<ChannelCharityProgressPayload> t;
                b = a;
                t = (EventHandler<ChannelCharityProgressPayload>)CombineDelegates(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelCharityProgressPayload>>(ref channelCharityProgressHandler, t, b);
            } while ((object)a != (object)b);
        }
        remove
        {
            EventHandler<ChannelCharityProgressPayload> a = channelCharityProgressHandler;
            EventHandler<ChannelCharityProgressPayload> b;
            do
            {
                EventHandler<ChannelCharityProgressPayload> t;
                b = a;
                // RemoveDelegate receives the snapshot and the handler being unsubscribed. Its
                // result replaces channelCharityProgressHandler only if no other write intervened.
                t = (EventHandler<ChannelCharityProgressPayload>)RemoveDelegate(b, value);
                a = Interlocked.CompareExchange<EventHandler<ChannelCharityProgressPayload>>(ref channelCharityProgressHandler, t, b);
            } while ((object)a != (object)b);
        }
    }

    /// <summary>
    /// Cancelled2 carries CancelledArgs2 and keeps its handlers in cancelledHandler2.
    /// </summary>
    public event EventHandler<CancelledArgs2> Cancelled2
    {
        add
        {
            EventHandler<CancelledArgs2> a = cancelledHandler2;
            EventHandler<CancelledArgs2> b;
            do
            {
                EventHandler<CancelledArgs2> t;
                b = a;
                t = (EventHandler<CancelledArgs2>)CombineDelegates(b, value);
                // A failed swap leaves cancelledHandler2 untouched and feeds the value it found
                // into the next attempt.
                a = Interlocked.CompareExchange<EventHandler<CancelledArgs2>>(ref cancelledHandler2, t, b);
            } while ((object)a != (object)b);
        }
        remove
        {
            EventHandler<CancelledArgs2> a = cancelledHandler2;
            EventHandler<CancelledArgs2> b;
            do
            {
                EventHandler<CancelledArgs2> t;
                b = a;
                t = (EventHandler<CancelledArgs2>)RemoveDelegate(b, value);
                a = Interlocked.CompareExchange<EventHandler<CancelledArgs2>>(ref cancelledHandler2, t, b);
            } while ((object)a != (object)b);
        }
    }

    /// <summary>
    /// Failed carries FailedArgs and keeps its handlers in failedHandler, using the same lock-free
    /// loop as the other events here.
    /// </summary>
    public event EventHandler<FailedArgs> Failed
    {
        add
        {
            EventHandler<FailedArgs> a = failedHandler;
            EventHandler<FailedArgs> b;
            do
            {
                EventHandler<FailedArgs> t;
                b = a;
                t = (EventHandler<FailedArgs>)CombineDelegates(b, value);
                // Concurrent subscribers to Failed are serialised by this swap. Each one's handler
                // is combined into whichever list was current when its swap succeeded.
                a = Interlocked.CompareExchange<EventHandler<FailedArgs>>(ref failedHandler, t, b);
            } while ((object)a != (object)b);
        }
        remove
        {
            EventHandler<FailedArgs> a = failedHandler;
            EventHandler<FailedArgs> b;
            do
            {
                EventHandler<FailedArgs> t;
                b = a;
                t = (EventHandler<FailedArgs>)RemoveDelegate(b, value);
                // On success failedHandler holds the list RemoveDelegate derived from the snapshot
                // that was current at that moment.
                a = Interlocked.CompareExchange<EventHandler<FailedArgs>>(ref failedHandler, t, b);
            } while ((object)a != (object)b);
        }
    }
}
