/*
 * Lets callers subscribe and unsubscribe handlers on eleven events of EventSubClient without
 * taking a lock, each event keeping its subscribers in its own delegate backing field. Every add
 * and remove accessor follows one pattern. It reads the field, builds a new combined or reduced
 * delegate from that snapshot, and publishes it with Interlocked.CompareExchange only if the field
 * still holds the snapshot, retrying otherwise. Delegates are immutable, so a reader that copies a
 * field gets a complete invocation list rather than a half-applied change. The accessors only
 * maintain the fields and never invoke the handlers they store.
 */
#pragma warning disable

using System;
using System.Threading;

public partial class EventSubClient
{
    /// <summary>
    /// Opened2 keeps its subscribers in openedHandler, where null means nobody is subscribed. The
    /// accessors below are the template that the other ten events repeat with their own field and
    /// argument type.
    /// </summary>
    public event EventHandler<ResolverEventArgs> Opened2
    {
        add
        {
            // Snapshot the current list once before the loop. Later passes reuse the value that
            // CompareExchange hands back, so the field is not read again separately.
            EventHandler<ResolverEventArgs> eventHandler = this.openedHandler;
            EventHandler<ResolverEventArgs> eventHandler2;
            do
            {
                // Remember which list this attempt is based on, so the exchange can tell whether
                // another thread changed the field in the meantime.
                eventHandler2 = eventHandler;
                // Delegate.Combine returns a new delegate and leaves the snapshot untouched. With
                // a null snapshot it returns value itself. A handler that is already present is
                // appended again, so it would run twice.
                EventHandler<ResolverEventArgs> value2 = (EventHandler<ResolverEventArgs>)Delegate.Combine(eventHandler2, value);
                // Write the new list only if the field still equals the snapshot; the call returns
                // whatever the field held. Example: this thread snapshots null, then another
                // thread stores h1 first. The exchange returns h1 and writes nothing, so the loop
                // retries by combining h1 with value, and neither handler is lost.
                eventHandler = Interlocked.CompareExchange<EventHandler<ResolverEventArgs>>(ref this.openedHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            // Removal uses the same snapshot-and-retry scheme as add, so a remove racing with an
            // add or another remove does not drop either change.
            EventHandler<ResolverEventArgs> eventHandler = this.openedHandler;
            EventHandler<ResolverEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // Delegate.Remove drops the last occurrence of value from the snapshot's list. If
                // value is not subscribed, the snapshot comes back unchanged and the exchange
                // simply rewrites the same reference. Removing the only handler yields null, which
                // returns the field to its empty state.
                EventHandler<ResolverEventArgs> value2 = (EventHandler<ResolverEventArgs>)Delegate.Remove(eventHandler2, value);
                // Publish the reduced list only if no other thread replaced the field since the
                // snapshot; otherwise retry against the value returned.
                eventHandler = Interlocked.CompareExchange<EventHandler<ResolverEventArgs>>(ref this.openedHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Closed stores FilterEventArgs handlers in closedHandler2 and uses the same lock-free add and
    /// remove loops as Opened2.
    /// </summary>
    public event EventHandler<FilterEventArgs> Closed
    {
        add
        {
            EventHandler<FilterEventArgs> eventHandler = this.closedHandler2;
            EventHandler<FilterEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<FilterEventArgs> value2 = (EventHandler<FilterEventArgs>)Delegate.Combine(eventHandler2, value);
                // A failed exchange costs only another pass. The delegate built from the stale
                // snapshot is discarded and never becomes visible to readers.
                eventHandler = Interlocked.CompareExchange<EventHandler<FilterEventArgs>>(ref this.closedHandler2, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<FilterEventArgs> eventHandler = this.closedHandler2;
            EventHandler<FilterEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // Unsubscribing a handler added twice removes only one copy, so the other copy
                // stays in closedHandler2 until it is removed again.
                EventHandler<FilterEventArgs> value2 = (EventHandler<FilterEventArgs>)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<FilterEventArgs>>(ref this.closedHandler2, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Started2 stores MailboxEventArgs handlers in reconnectHandler, following the same
    /// compare-and-swap pattern.
    /// </summary>
    public event EventHandler<MailboxEventArgs> Started2
    {
        add
        {
            EventHandler<MailboxEventArgs> eventHandler = this.reconnectHandler;
            EventHandler<MailboxEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<MailboxEventArgs> value2 = (EventHandler<MailboxEventArgs>)Delegate.Combine(eventHandler2, value);
                // Under contention this loop may run several times, but each pass makes progress
                // only when no other writer slipped in between snapshot and exchange.
                eventHandler = Interlocked.CompareExchange<EventHandler<MailboxEventArgs>>(ref this.reconnectHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<MailboxEventArgs> eventHandler = this.reconnectHandler;
            EventHandler<MailboxEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<MailboxEventArgs> value2 = (EventHandler<MailboxEventArgs>)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<MailboxEventArgs>>(ref this.reconnectHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Stopped stores NotifierEventArgs handlers in revocationHandler, with identical add and
    /// remove loops.
    /// </summary>
    public event EventHandler<NotifierEventArgs> Stopped
    {
        add
        {
            EventHandler<NotifierEventArgs> eventHandler = this.revocationHandler;
            EventHandler<NotifierEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<NotifierEventArgs> value2 = (EventHandler<NotifierEventArgs>)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<NotifierEventArgs>>(ref this.revocationHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<NotifierEventArgs> eventHandler = this.revocationHandler;
            EventHandler<NotifierEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // Removing from a null field returns null, so unsubscribing when nothing was ever
                // added leaves revocationHandler null.
                EventHandler<NotifierEventArgs> value2 = (EventHandler<NotifierEventArgs>)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<NotifierEventArgs>>(ref this.revocationHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Loaded stores RouterEventArgs handlers in chatMessageHandler, using the same lock-free
    /// scheme.
    /// </summary>
    public event EventHandler<RouterEventArgs> Loaded
    {
        add
        {
            EventHandler<RouterEventArgs> eventHandler = this.chatMessageHandler;
            EventHandler<RouterEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // Each add allocates a fresh delegate holding the old list plus value, so a reader
                // that already copied chatMessageHandler keeps its earlier list.
                EventHandler<RouterEventArgs> value2 = (EventHandler<RouterEventArgs>)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<RouterEventArgs>>(ref this.chatMessageHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<RouterEventArgs> eventHandler = this.chatMessageHandler;
            EventHandler<RouterEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<RouterEventArgs> value2 = (EventHandler<RouterEventArgs>)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<RouterEventArgs>>(ref this.chatMessageHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Followed stores ScheduleEventArgs handlers in followHandler, with the same snapshot, build
    /// and exchange steps.
    /// </summary>
    public event EventHandler<ScheduleEventArgs> Followed
    {
        add
        {
            EventHandler<ScheduleEventArgs> eventHandler = this.followHandler;
            EventHandler<ScheduleEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ScheduleEventArgs> value2 = (EventHandler<ScheduleEventArgs>)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<ScheduleEventArgs>>(ref this.followHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<ScheduleEventArgs> eventHandler = this.followHandler;
            EventHandler<ScheduleEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ScheduleEventArgs> value2 = (EventHandler<ScheduleEventArgs>)Delegate.Remove(eventHandler2, value);
                // The exchange compares against the snapshot taken for this pass, so followHandler
                // changes only from the exact list this removal was computed on.
                eventHandler = Interlocked.CompareExchange<EventHandler<ScheduleEventArgs>>(ref this.followHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Deleted stores LedgerEventArgs handlers in deletedHandler, again through compare-and-swap
    /// loops.
    /// </summary>
    public event EventHandler<LedgerEventArgs> Deleted
    {
        add
        {
            EventHandler<LedgerEventArgs> eventHandler = this.deletedHandler;
            EventHandler<LedgerEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<LedgerEventArgs> value2 = (EventHandler<LedgerEventArgs>)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<LedgerEventArgs>>(ref this.deletedHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<LedgerEventArgs> eventHandler = this.deletedHandler;
            EventHandler<LedgerEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<LedgerEventArgs> value2 = (EventHandler<LedgerEventArgs>)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<LedgerEventArgs>>(ref this.deletedHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Renamed stores CheerEventArgs handlers in cheerHandler, following the same pattern.
    /// </summary>
    public event EventHandler<CheerEventArgs> Renamed
    {
        add
        {
            EventHandler<CheerEventArgs> eventHandler = this.cheerHandler;
            EventHandler<CheerEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // Subscribing a null value leaves the list as it was, because Delegate.Combine
                // ignores a null operand.
                EventHandler<CheerEventArgs> value2 = (EventHandler<CheerEventArgs>)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<CheerEventArgs>>(ref this.cheerHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<CheerEventArgs> eventHandler = this.cheerHandler;
            EventHandler<CheerEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<CheerEventArgs> value2 = (EventHandler<CheerEventArgs>)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<CheerEventArgs>>(ref this.cheerHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Resized stores ReceiptEventArgs handlers in raidHandler, with identical accessors.
    /// </summary>
    public event EventHandler<ReceiptEventArgs> Resized
    {
        add
        {
            EventHandler<ReceiptEventArgs> eventHandler = this.raidHandler;
            EventHandler<ReceiptEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ReceiptEventArgs> value2 = (EventHandler<ReceiptEventArgs>)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<ReceiptEventArgs>>(ref this.raidHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<ReceiptEventArgs> eventHandler = this.raidHandler;
            EventHandler<ReceiptEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ReceiptEventArgs> value2 = (EventHandler<ReceiptEventArgs>)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<ReceiptEventArgs>>(ref this.raidHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Moved stores TransferEventArgs handlers in banHandler, using the same snapshot-and-retry
    /// loops.
    /// </summary>
    public event EventHandler<TransferEventArgs> Moved
    {
        add
        {
            EventHandler<TransferEventArgs> eventHandler = this.banHandler;
            EventHandler<TransferEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<TransferEventArgs> value2 = (EventHandler<TransferEventArgs>)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<TransferEventArgs>>(ref this.banHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<TransferEventArgs> eventHandler = this.banHandler;
            EventHandler<TransferEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<TransferEventArgs> value2 = (EventHandler<TransferEventArgs>)Delegate.Remove(eventHandler2, value);
                // A remove racing with an add on banHandler forces one of them to retry, so the
                // final list reflects both operations.
                eventHandler = Interlocked.CompareExchange<EventHandler<TransferEventArgs>>(ref this.banHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    /// <summary>
    /// Exited stores BundleEventArgs handlers in channelUpdateHandler and, like every event here,
    /// keeps no lock, so add and remove may be called from any thread.
    /// </summary>
    public event EventHandler<BundleEventArgs> Exited
    {
        add
        {
            EventHandler<BundleEventArgs> eventHandler = this.channelUpdateHandler;
            EventHandler<BundleEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<BundleEventArgs> value2 = (EventHandler<BundleEventArgs>)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<BundleEventArgs>>(ref this.channelUpdateHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<BundleEventArgs> eventHandler = this.channelUpdateHandler;
            EventHandler<BundleEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<BundleEventArgs> value2 = (EventHandler<BundleEventArgs>)Delegate.Remove(eventHandler2, value);
                // After the last handler is removed, channelUpdateHandler is null again, so
                // reading it yields null whenever nobody is subscribed.
                eventHandler = Interlocked.CompareExchange<EventHandler<BundleEventArgs>>(ref this.channelUpdateHandler, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }
}
