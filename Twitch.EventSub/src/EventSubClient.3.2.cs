/*
 * Exposes ten public events whose subscriber lists each live in a separate private delegate field,
 * and updates those fields without taking a lock. Every add or remove accessor reads its field
 * once and passes that snapshot and the caller's value to CombineHandlers or RemoveHandler to
 * build a new delegate. It then publishes the new delegate with Interlocked.CompareExchange, which
 * succeeds only if the field still holds the snapshot. If another thread changed the field in
 * between, the loop rebuilds from the value CompareExchange returned, so concurrent subscriptions
 * and unsubscriptions are not lost. Each event's field is named in its accessors; for example,
 * DataReceived stores into chatMessageHandler.
 */
using System;
using System.Threading;

public partial class EventSubClient
{
    /// <summary>
    /// Subscribers to DataReceived live in chatMessageHandler, which both accessors below read and
    /// replace.
    /// </summary>
    public event EventHandler<ChatMessageEventArgs> DataReceived
    {
        add
        {
            // The field is read only once, before the loop; later passes reuse the value
            // CompareExchange hands back rather than reading the field again.
            EventHandler<ChatMessageEventArgs> eventHandler1 = this.chatMessageHandler;
            EventHandler<ChatMessageEventArgs> eventHandler2;
            do
            {
                // eventHandler2 is the comparand for this pass: the value the exchange below
                // expects to still find in the field.
                eventHandler2 = eventHandler1;
                // The new delegate is built from the snapshot, not from the live field, so it is
                // only correct if the field has not moved since the snapshot was taken. Both
                // arguments are upcast to Delegate so that one non-generic helper serves every
                // event, and the result is cast back to this event's type.
                EventHandler<ChatMessageEventArgs> eventHandler3 = (EventHandler<ChatMessageEventArgs>)CombineHandlers((Delegate)eventHandler2, (Delegate)value);
                // CompareExchange writes eventHandler3 only when the field still holds
                // eventHandler2, and in either case returns what the field held. For example,
                // thread A snapshots X, but thread B publishes Y first. A's exchange then finds Y,
                // writes nothing and returns Y. The loop sees that Y differs from X and rebuilds
                // from Y, so B's subscriber survives.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ChatMessageEventArgs>>(ref this.chatMessageHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
        remove
        {
            // Removal uses the same retry loop as add, so an unsubscribe racing with a subscribe
            // cannot overwrite the other's result.
            EventHandler<ChatMessageEventArgs> eventHandler1 = this.chatMessageHandler;
            EventHandler<ChatMessageEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                // Whatever RemoveHandler builds from the snapshot becomes the field's value once
                // the exchange succeeds. The explicit cast lets null through but throws
                // InvalidCastException if the result is a delegate of another type.
                EventHandler<ChatMessageEventArgs> eventHandler3 = (EventHandler<ChatMessageEventArgs>)RemoveHandler((Delegate)eventHandler2, (Delegate)value);
                // A failed exchange leaves chatMessageHandler untouched, so a retry costs only
                // another RemoveHandler call on the fresher value.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ChatMessageEventArgs>>(ref this.chatMessageHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
    }

    /// <summary>
    /// ErrorRaised carries ChannelUpdateEventArgs and keeps its subscribers in
    /// channelUpdateHandler.
    /// </summary>
    public event EventHandler<ChannelUpdateEventArgs> ErrorRaised
    {
        add
        {
            EventHandler<ChannelUpdateEventArgs> eventHandler1 = this.channelUpdateHandler;
            EventHandler<ChannelUpdateEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<ChannelUpdateEventArgs> eventHandler3 = (EventHandler<ChannelUpdateEventArgs>)CombineHandlers((Delegate)eventHandler2, (Delegate)value);
                // If this is the only thread touching channelUpdateHandler, the first pass
                // succeeds: CompareExchange returns eventHandler2 itself, and the loop exits after
                // one iteration.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ChannelUpdateEventArgs>>(ref this.channelUpdateHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
        remove
        {
            EventHandler<ChannelUpdateEventArgs> eventHandler1 = this.channelUpdateHandler;
            EventHandler<ChannelUpdateEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<ChannelUpdateEventArgs> eventHandler3 = (EventHandler<ChannelUpdateEventArgs>)RemoveHandler((Delegate)eventHandler2, (Delegate)value);
                // Same compare-and-swap as the add accessor above; only the delegate built from
                // the snapshot differs.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ChannelUpdateEventArgs>>(ref this.channelUpdateHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
    }

    /// <summary>
    /// Connected2 carries RefundEventArgs and keeps its subscribers in channelFollowHandler.
    /// </summary>
    public event EventHandler<RefundEventArgs> Connected2
    {
        add
        {
            EventHandler<RefundEventArgs> eventHandler1 = this.channelFollowHandler;
            EventHandler<RefundEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<RefundEventArgs> eventHandler3 = (EventHandler<RefundEventArgs>)CombineHandlers((Delegate)eventHandler2, (Delegate)value);
                // Nothing blocks here; under contention a thread keeps looping until its own
                // exchange lands, and every retry starts from the latest published list.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<RefundEventArgs>>(ref this.channelFollowHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
        remove
        {
            EventHandler<RefundEventArgs> eventHandler1 = this.channelFollowHandler;
            EventHandler<RefundEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<RefundEventArgs> eventHandler3 = (EventHandler<RefundEventArgs>)RemoveHandler((Delegate)eventHandler2, (Delegate)value);
                // A remove that loses a race is redone against the newer list, so a handler added
                // concurrently by another thread stays subscribed.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<RefundEventArgs>>(ref this.channelFollowHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
    }

    /// <summary>
    /// Disconnected3 carries ChannelSubscribeEventArgs and keeps its subscribers in
    /// channelSubscribeHandler.
    /// </summary>
    public event EventHandler<ChannelSubscribeEventArgs> Disconnected3
    {
        add
        {
            EventHandler<ChannelSubscribeEventArgs> eventHandler1 = this.channelSubscribeHandler;
            EventHandler<ChannelSubscribeEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<ChannelSubscribeEventArgs> eventHandler3 = (EventHandler<ChannelSubscribeEventArgs>)CombineHandlers((Delegate)eventHandler2, (Delegate)value);
                // Publishing the whole new delegate in one atomic write means a reader of
                // channelSubscribeHandler sees either the old list or the new one, never a partial
                // update.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ChannelSubscribeEventArgs>>(ref this.channelSubscribeHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
        remove
        {
            EventHandler<ChannelSubscribeEventArgs> eventHandler1 = this.channelSubscribeHandler;
            EventHandler<ChannelSubscribeEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<ChannelSubscribeEventArgs> eventHandler3 = (EventHandler<ChannelSubscribeEventArgs>)RemoveHandler((Delegate)eventHandler2, (Delegate)value);
                // The loop ends once the value CompareExchange returns matches the snapshot this
                // pass started from.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ChannelSubscribeEventArgs>>(ref this.channelSubscribeHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
    }

    /// <summary>
    /// CheerReceived carries ChannelCheerEventArgs and keeps its subscribers in
    /// channelCheerHandler.
    /// </summary>
    public event EventHandler<ChannelCheerEventArgs> CheerReceived
    {
        add
        {
            EventHandler<ChannelCheerEventArgs> eventHandler1 = this.channelCheerHandler;
            EventHandler<ChannelCheerEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<ChannelCheerEventArgs> eventHandler3 = (EventHandler<ChannelCheerEventArgs>)CombineHandlers((Delegate)eventHandler2, (Delegate)value);
                // The exchange swaps only on a reference match. A delegate built by another
                // thread, even one holding the same handlers, counts as a change and makes the
                // exchange fail.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ChannelCheerEventArgs>>(ref this.channelCheerHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
        remove
        {
            EventHandler<ChannelCheerEventArgs> eventHandler1 = this.channelCheerHandler;
            EventHandler<ChannelCheerEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<ChannelCheerEventArgs> eventHandler3 = (EventHandler<ChannelCheerEventArgs>)RemoveHandler((Delegate)eventHandler2, (Delegate)value);
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ChannelCheerEventArgs>>(ref this.channelCheerHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
    }

    /// <summary>
    /// MessageSent carries ChannelRaidEventArgs and keeps its subscribers in channelRaidHandler.
    /// </summary>
    public event EventHandler<ChannelRaidEventArgs> MessageSent
    {
        add
        {
            EventHandler<ChannelRaidEventArgs> eventHandler1 = this.channelRaidHandler;
            EventHandler<ChannelRaidEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<ChannelRaidEventArgs> eventHandler3 = (EventHandler<ChannelRaidEventArgs>)CombineHandlers((Delegate)eventHandler2, (Delegate)value);
                // As with every event here, the add path changes nothing but channelRaidHandler,
                // so the ten events never contend with one another.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ChannelRaidEventArgs>>(ref this.channelRaidHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
        remove
        {
            EventHandler<ChannelRaidEventArgs> eventHandler1 = this.channelRaidHandler;
            EventHandler<ChannelRaidEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<ChannelRaidEventArgs> eventHandler3 = (EventHandler<ChannelRaidEventArgs>)RemoveHandler((Delegate)eventHandler2, (Delegate)value);
                // Retrying here starts from the value returned by the failed exchange, not from a
                // fresh read of channelRaidHandler.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ChannelRaidEventArgs>>(ref this.channelRaidHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
    }

    /// <summary>
    /// ProgressChanged carries ProgressChangedArgs and keeps its subscribers in
    /// progressChangedHandler.
    /// </summary>
    public event EventHandler<ProgressChangedArgs> ProgressChanged
    {
        add
        {
            EventHandler<ProgressChangedArgs> eventHandler1 = this.progressChangedHandler;
            EventHandler<ProgressChangedArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<ProgressChangedArgs> eventHandler3 = (EventHandler<ProgressChangedArgs>)CombineHandlers((Delegate)eventHandler2, (Delegate)value);
                // Another add or remove that completes between the snapshot and this call makes
                // the exchange fail, and the loop runs again.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ProgressChangedArgs>>(ref this.progressChangedHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
        remove
        {
            EventHandler<ProgressChangedArgs> eventHandler1 = this.progressChangedHandler;
            EventHandler<ProgressChangedArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<ProgressChangedArgs> eventHandler3 = (EventHandler<ProgressChangedArgs>)RemoveHandler((Delegate)eventHandler2, (Delegate)value);
                eventHandler1 = Interlocked.CompareExchange<EventHandler<ProgressChangedArgs>>(ref this.progressChangedHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
    }

    /// <summary>
    /// TimeoutElapsed carries StreamOfflineEventArgs and keeps its subscribers in
    /// streamOfflineHandler.
    /// </summary>
    public event EventHandler<StreamOfflineEventArgs> TimeoutElapsed
    {
        add
        {
            EventHandler<StreamOfflineEventArgs> eventHandler1 = this.streamOfflineHandler;
            EventHandler<StreamOfflineEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<StreamOfflineEventArgs> eventHandler3 = (EventHandler<StreamOfflineEventArgs>)CombineHandlers((Delegate)eventHandler2, (Delegate)value);
                // Successful adds to streamOfflineHandler are applied one after another, so two
                // threads adding at once both end up in the list.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<StreamOfflineEventArgs>>(ref this.streamOfflineHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
        remove
        {
            EventHandler<StreamOfflineEventArgs> eventHandler1 = this.streamOfflineHandler;
            EventHandler<StreamOfflineEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<StreamOfflineEventArgs> eventHandler3 = (EventHandler<StreamOfflineEventArgs>)RemoveHandler((Delegate)eventHandler2, (Delegate)value);
                eventHandler1 = Interlocked.CompareExchange<EventHandler<StreamOfflineEventArgs>>(ref this.streamOfflineHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
    }

    /// <summary>
    /// Paused carries InvoiceEventArgs and keeps its subscribers in pausedHandler.
    /// </summary>
    public event EventHandler<InvoiceEventArgs> Paused
    {
        add
        {
            EventHandler<InvoiceEventArgs> eventHandler1 = this.pausedHandler;
            EventHandler<InvoiceEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<InvoiceEventArgs> eventHandler3 = (EventHandler<InvoiceEventArgs>)CombineHandlers((Delegate)eventHandler2, (Delegate)value);
                // pausedHandler is written only through this exchange and the one in the remove
                // accessor, which keeps each update atomic.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<InvoiceEventArgs>>(ref this.pausedHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
        remove
        {
            EventHandler<InvoiceEventArgs> eventHandler1 = this.pausedHandler;
            EventHandler<InvoiceEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<InvoiceEventArgs> eventHandler3 = (EventHandler<InvoiceEventArgs>)RemoveHandler((Delegate)eventHandler2, (Delegate)value);
                eventHandler1 = Interlocked.CompareExchange<EventHandler<InvoiceEventArgs>>(ref this.pausedHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
    }

    /// <summary>
    /// Resumed2 carries PollBeginEventArgs and keeps its subscribers in pollBeginHandler.
    /// </summary>
    public event EventHandler<PollBeginEventArgs> Resumed2
    {
        add
        {
            EventHandler<PollBeginEventArgs> eventHandler1 = this.pollBeginHandler;
            EventHandler<PollBeginEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<PollBeginEventArgs> eventHandler3 = (EventHandler<PollBeginEventArgs>)CombineHandlers((Delegate)eventHandler2, (Delegate)value);
                // If pollBeginHandler changed after the snapshot, the exchange returns that newer
                // value, and the next pass combines the caller's value with it instead.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<PollBeginEventArgs>>(ref this.pollBeginHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
        remove
        {
            EventHandler<PollBeginEventArgs> eventHandler1 = this.pollBeginHandler;
            EventHandler<PollBeginEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler1;
                EventHandler<PollBeginEventArgs> eventHandler3 = (EventHandler<PollBeginEventArgs>)RemoveHandler((Delegate)eventHandler2, (Delegate)value);
                // Same publish step as every accessor above: snapshot, build, compare-and-swap,
                // and retry after a lost race until the field holds the delegate built here.
                eventHandler1 = Interlocked.CompareExchange<EventHandler<PollBeginEventArgs>>(ref this.pollBeginHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }
    }
}
