/*
 * Exposes ten public events, each keeping its subscriber list in its own handler field, and lets
 * threads subscribe and unsubscribe at the same time without taking a lock. Every add and remove
 * accessor follows one pattern. It reads a snapshot of the field and builds a new list from it
 * with CombineDelegates or RemoveDelegate. It then publishes that list with
 * Interlocked.CompareExchange only if the field still holds the snapshot, and retries otherwise.
 * Within these accessors a field is only changed by swapping in a whole new reference, so no
 * caller ever waits on another.
 */
using System;
using System.Threading;

public partial class CacheWorker
{
    /// <summary>
    /// Opened keeps its subscribers in openedHandlers; its two accessors are the template that the
    /// nine other events repeat with their own field and argument type.
    /// </summary>
    public event EventHandler<EventPayload1> Opened
    {
        add
        {
            // First snapshot of the list; after a failed exchange the loop replaces it with the
            // value CompareExchange found instead of reading the field again.
            EventHandler<EventPayload1> eventHandler = this.openedHandlers;
            EventHandler<EventPayload1> eventHandler2;
            // Runs until one exchange succeeds. The exit test casts both sides to object so it
            // compares references. Delegate == compares invocation lists by content, so a list
            // published by another thread with the same content as the snapshot would end the loop
            // even though nothing was written.
            do
            {
                // Fixes the snapshot for this attempt: the candidate is built from it, and it is
                // the expected value for the exchange.
                eventHandler2 = eventHandler;
                // Builds the candidate without touching the field, so losing a race only wastes
                // this computation. The result is cast back to the field's typed handler so it can
                // be stored there.
                EventHandler<EventPayload1> eventHandler3 = (EventHandler<EventPayload1>)CombineDelegates(eventHandler2, value);
                // Writes the candidate only if openedHandlers still references the snapshot, and
                // returns what the field held either way. Example: thread A snapshots list L0,
                // then thread B publishes L1. A's exchange sees L1, writes nothing and returns L1,
                // so A loops and rebuilds from L1, and B's handler survives.
                eventHandler = Interlocked.CompareExchange(ref this.openedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
        remove
        {
            // Removal reads the same field and retries the same way as add, so concurrent adds and
            // removes on Opened cannot overwrite each other's result.
            EventHandler<EventPayload1> eventHandler = this.openedHandlers;
            EventHandler<EventPayload1> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // Candidate list without value, derived from this attempt's snapshot; what happens
                // when value was never subscribed is decided by RemoveDelegate.
                EventHandler<EventPayload1> eventHandler3 = (EventHandler<EventPayload1>)RemoveDelegate(eventHandler2, value);
                // Publishes the shortened list only if no other thread replaced openedHandlers
                // since the snapshot. Otherwise the next pass removes value from the newer list.
                eventHandler = Interlocked.CompareExchange(ref this.openedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
    }

    /// <summary>
    /// Closed carries EventPayload2 and stores its list in closedHandlers, using the same snapshot,
    /// build and exchange loop as Opened.
    /// </summary>
    public event EventHandler<EventPayload2> Closed
    {
        add
        {
            EventHandler<EventPayload2> eventHandler = this.closedHandlers;
            EventHandler<EventPayload2> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<EventPayload2> eventHandler3 = (EventHandler<EventPayload2>)CombineDelegates(eventHandler2, value);
                // The exchange targets closedHandlers alone, so contention on another event never
                // forces a retry here.
                eventHandler = Interlocked.CompareExchange(ref this.closedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
        remove
        {
            EventHandler<EventPayload2> eventHandler = this.closedHandlers;
            EventHandler<EventPayload2> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<EventPayload2> eventHandler3 = (EventHandler<EventPayload2>)RemoveDelegate(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.closedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
    }

    /// <summary>
    /// Updated is raised with ChatMessageArgs and keeps its list in updatedHandlers; both accessors
    /// below touch only that field.
    /// </summary>
    public event EventHandler<ChatMessageArgs> Updated
    {
        add
        {
            EventHandler<ChatMessageArgs> eventHandler = this.updatedHandlers;
            EventHandler<ChatMessageArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChatMessageArgs> eventHandler3 = (EventHandler<ChatMessageArgs>)CombineDelegates(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.updatedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
        remove
        {
            EventHandler<ChatMessageArgs> eventHandler = this.updatedHandlers;
            EventHandler<ChatMessageArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChatMessageArgs> eventHandler3 = (EventHandler<ChatMessageArgs>)RemoveDelegate(eventHandler2, value);
                // A lost race returns the newer updatedHandlers value, which becomes the next
                // snapshot, so the removal is retried against the latest list.
                eventHandler = Interlocked.CompareExchange(ref this.updatedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
    }

    /// <summary>
    /// Refreshed pairs ChatNotificationArgs with refreshedHandlers and follows the same retrying
    /// exchange.
    /// </summary>
    public event EventHandler<ChatNotificationArgs> Refreshed
    {
        add
        {
            EventHandler<ChatNotificationArgs> eventHandler = this.refreshedHandlers;
            EventHandler<ChatNotificationArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChatNotificationArgs> eventHandler3 = (EventHandler<ChatNotificationArgs>)CombineDelegates(eventHandler2, value);
                // The candidate is kept only when refreshedHandlers is still the snapshot's exact
                // reference, not merely an equal list.
                eventHandler = Interlocked.CompareExchange(ref this.refreshedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
        remove
        {
            EventHandler<ChatNotificationArgs> eventHandler = this.refreshedHandlers;
            EventHandler<ChatNotificationArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChatNotificationArgs> eventHandler3 = (EventHandler<ChatNotificationArgs>)RemoveDelegate(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.refreshedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
    }

    /// <summary>
    /// Started2 delivers ChatClearArgs and is backed by startedHandlers, a field whose name does
    /// not match the event's name.
    /// </summary>
    public event EventHandler<ChatClearArgs> Started2
    {
        add
        {
            EventHandler<ChatClearArgs> eventHandler = this.startedHandlers;
            EventHandler<ChatClearArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChatClearArgs> eventHandler3 = (EventHandler<ChatClearArgs>)CombineDelegates(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.startedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
        remove
        {
            EventHandler<ChatClearArgs> eventHandler = this.startedHandlers;
            EventHandler<ChatClearArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChatClearArgs> eventHandler3 = (EventHandler<ChatClearArgs>)RemoveDelegate(eventHandler2, value);
                // Compares against the snapshot taken at the start of this pass, so a subscription
                // added meanwhile by another thread is kept when the loop retries.
                eventHandler = Interlocked.CompareExchange(ref this.startedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
    }

    /// <summary>
    /// Stopped delivers ChatMessageDeleteArgs and keeps its subscribers in stoppedHandlers.
    /// </summary>
    public event EventHandler<ChatMessageDeleteArgs> Stopped
    {
        add
        {
            EventHandler<ChatMessageDeleteArgs> eventHandler = this.stoppedHandlers;
            EventHandler<ChatMessageDeleteArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChatMessageDeleteArgs> eventHandler3 = (EventHandler<ChatMessageDeleteArgs>)CombineDelegates(eventHandler2, value);
                // Same compare-and-swap step as in Opened, applied to stoppedHandlers; a mismatch
                // sends the loop back with the value just returned.
                eventHandler = Interlocked.CompareExchange(ref this.stoppedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
        remove
        {
            EventHandler<ChatMessageDeleteArgs> eventHandler = this.stoppedHandlers;
            EventHandler<ChatMessageDeleteArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChatMessageDeleteArgs> eventHandler3 = (EventHandler<ChatMessageDeleteArgs>)RemoveDelegate(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.stoppedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
    }

    /// <summary>
    /// Failed carries ChatUserClearArgs, and its list lives in failedHandlers.
    /// </summary>
    public event EventHandler<ChatUserClearArgs> Failed
    {
        add
        {
            EventHandler<ChatUserClearArgs> eventHandler = this.failedHandlers;
            EventHandler<ChatUserClearArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChatUserClearArgs> eventHandler3 = (EventHandler<ChatUserClearArgs>)CombineDelegates(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.failedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
        remove
        {
            EventHandler<ChatUserClearArgs> eventHandler = this.failedHandlers;
            EventHandler<ChatUserClearArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChatUserClearArgs> eventHandler3 = (EventHandler<ChatUserClearArgs>)RemoveDelegate(eventHandler2, value);
                // The removal succeeds only once the snapshot still matches failedHandlers; each
                // retry recomputes the removal from fresh data.
                eventHandler = Interlocked.CompareExchange(ref this.failedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
    }

    /// <summary>
    /// Completed carries EventPayload8 and stores its list in completedHandlers.
    /// </summary>
    public event EventHandler<EventPayload8> Completed
    {
        add
        {
            EventHandler<EventPayload8> eventHandler = this.completedHandlers;
            EventHandler<EventPayload8> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<EventPayload8> eventHandler3 = (EventHandler<EventPayload8>)CombineDelegates(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.completedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
        remove
        {
            EventHandler<EventPayload8> eventHandler = this.completedHandlers;
            EventHandler<EventPayload8> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<EventPayload8> eventHandler3 = (EventHandler<EventPayload8>)RemoveDelegate(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.completedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
    }

    /// <summary>
    /// Connected2 carries ChannelShoutoutArgs, and its list lives in connectedHandlers.
    /// </summary>
    public event EventHandler<ChannelShoutoutArgs> Connected2
    {
        add
        {
            EventHandler<ChannelShoutoutArgs> eventHandler = this.connectedHandlers;
            EventHandler<ChannelShoutoutArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChannelShoutoutArgs> eventHandler3 = (EventHandler<ChannelShoutoutArgs>)CombineDelegates(eventHandler2, value);
                // The loop publishes the combined list only over the exact list it was built from,
                // so concurrent subscribers to Connected2 are all kept.
                eventHandler = Interlocked.CompareExchange(ref this.connectedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
        remove
        {
            EventHandler<ChannelShoutoutArgs> eventHandler = this.connectedHandlers;
            EventHandler<ChannelShoutoutArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ChannelShoutoutArgs> eventHandler3 = (EventHandler<ChannelShoutoutArgs>)RemoveDelegate(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.connectedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
    }

    /// <summary>
    /// Disconnected carries AdBreakBeginArgs in disconnectedHandlers and is the last of the ten
    /// lock-free accessor pairs.
    /// </summary>
    public event EventHandler<AdBreakBeginArgs> Disconnected
    {
        add
        {
            EventHandler<AdBreakBeginArgs> eventHandler = this.disconnectedHandlers;
            EventHandler<AdBreakBeginArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<AdBreakBeginArgs> eventHandler3 = (EventHandler<AdBreakBeginArgs>)CombineDelegates(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref this.disconnectedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
        remove
        {
            EventHandler<AdBreakBeginArgs> eventHandler = this.disconnectedHandlers;
            EventHandler<AdBreakBeginArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<AdBreakBeginArgs> eventHandler3 = (EventHandler<AdBreakBeginArgs>)RemoveDelegate(eventHandler2, value);
                // Ends the last retry loop: once the returned reference equals the snapshot, the
                // shortened list is in place and the remove call returns.
                eventHandler = Interlocked.CompareExchange(ref this.disconnectedHandlers, eventHandler3, eventHandler2);
            }
            while ((object)eventHandler != (object)eventHandler2);
        }
    }
}
