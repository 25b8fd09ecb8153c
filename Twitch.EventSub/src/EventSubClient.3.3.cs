/*
 * Declares nine events on the client, each with add and remove accessors that update a private
 * handler field without taking a lock. Every accessor follows one pattern: it takes a snapshot of
 * the field, builds a new handler value from that snapshot and the subscriber through
 * CombineDelegates or RemoveDelegate, and then stores it with Interlocked.CompareExchange only if
 * the field still holds the snapshot. When another thread has swapped the field in between, the
 * exchange returns that newer value, which becomes the next snapshot, so concurrent subscriptions
 * and unsubscriptions are all kept. Each event has its own field, so the loops for different
 * events never compete with one another.
 */
using System;
using System.Threading;

public partial class EventSubClient
{
    /// <summary>
    /// ValueChanged hands subscribers VisibilityChangedEventArgs, and its handler list is held in
    /// valueChangedHandler.
    /// </summary>
    public event EventHandler<VisibilityChangedEventArgs> ValueChanged
    {
        add
        {
            // The field is read once before the loop to give the first snapshot. Later passes
            // reuse the value that CompareExchange hands back instead of reading the field again.
            EventHandler<VisibilityChangedEventArgs> current = valueChangedHandler;
            while (true)
            {
                EventHandler<VisibilityChangedEventArgs> original = current;
                // The cast turns the helper's result into the field's exact delegate type so it
                // can be stored. A result of any other delegate type would make this line throw
                // InvalidCastException.
                var updated = (EventHandler<VisibilityChangedEventArgs>)CombineDelegates(original, value);
                // CompareExchange writes updated only when the field still references original,
                // and it always returns the value the field held just before the call. Example:
                // this thread takes H1 as its snapshot, but another thread adds H2 first, so the
                // field holds H1+H2. The call returns H1+H2 and writes nothing, and the next pass
                // combines value into H1+H2, so H2 is not lost.
                current = Interlocked.CompareExchange(ref valueChangedHandler, updated, original);
                // The casts to object force a reference comparison, which matches the identity
                // test CompareExchange performs. The delegate equality operator compares
                // invocation lists instead, so an equal but distinct instance could end the loop
                // even though nothing was written.
                if ((object)current == (object)original)
                    break;
            }
        }
        // Removal mirrors the add loop and retries until the field is replaced from a snapshot
        // that has not changed in the meantime.
        remove
        {
            EventHandler<VisibilityChangedEventArgs> current = valueChangedHandler;
            while (true)
            {
                EventHandler<VisibilityChangedEventArgs> original = current;
                // RemoveDelegate is given the latest snapshot, so a handler that another thread
                // adds concurrently stays in the list even when this removal has to retry.
                var updated = (EventHandler<VisibilityChangedEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref valueChangedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
    }

    /// <summary>
    /// ItemAdded carries SaveCompletedEventArgs and is stored in itemAddedHandler. Its accessors
    /// repeat the ValueChanged loops, differing only in types and field.
    /// </summary>
    public event EventHandler<SaveCompletedEventArgs> ItemAdded
    {
        add
        {
            EventHandler<SaveCompletedEventArgs> current = itemAddedHandler;
            while (true)
            {
                EventHandler<SaveCompletedEventArgs> original = current;
                var updated = (EventHandler<SaveCompletedEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref itemAddedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
        remove
        {
            EventHandler<SaveCompletedEventArgs> current = itemAddedHandler;
            while (true)
            {
                EventHandler<SaveCompletedEventArgs> original = current;
                var updated = (EventHandler<SaveCompletedEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref itemAddedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
    }

    /// <summary>
    /// ItemRemoved carries ItemSelectedEventArgs and keeps its subscribers in itemRemovedHandler,
    /// using the same compare-and-retry accessors.
    /// </summary>
    public event EventHandler<ItemSelectedEventArgs> ItemRemoved
    {
        add
        {
            EventHandler<ItemSelectedEventArgs> current = itemRemovedHandler;
            while (true)
            {
                EventHandler<ItemSelectedEventArgs> original = current;
                var updated = (EventHandler<ItemSelectedEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref itemRemovedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
        remove
        {
            EventHandler<ItemSelectedEventArgs> current = itemRemovedHandler;
            while (true)
            {
                EventHandler<ItemSelectedEventArgs> original = current;
                var updated = (EventHandler<ItemSelectedEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref itemRemovedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
    }

    /// <summary>
    /// SessionStarted carries ShutdownRequestedEventArgs, and sessionStartedHandler is the only
    /// field its accessors read or exchange.
    /// </summary>
    public event EventHandler<ShutdownRequestedEventArgs> SessionStarted
    {
        add
        {
            EventHandler<ShutdownRequestedEventArgs> current = sessionStartedHandler;
            while (true)
            {
                EventHandler<ShutdownRequestedEventArgs> original = current;
                var updated = (EventHandler<ShutdownRequestedEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref sessionStartedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
        remove
        {
            EventHandler<ShutdownRequestedEventArgs> current = sessionStartedHandler;
            while (true)
            {
                EventHandler<ShutdownRequestedEventArgs> original = current;
                var updated = (EventHandler<ShutdownRequestedEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref sessionStartedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
    }

    /// <summary>
    /// SessionEnded carries ItemRemovedEventArgs and keeps its subscribers in sessionEndedHandler.
    /// </summary>
    public event EventHandler<ItemRemovedEventArgs> SessionEnded
    {
        add
        {
            EventHandler<ItemRemovedEventArgs> current = sessionEndedHandler;
            while (true)
            {
                EventHandler<ItemRemovedEventArgs> original = current;
                var updated = (EventHandler<ItemRemovedEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref sessionEndedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
        remove
        {
            EventHandler<ItemRemovedEventArgs> current = sessionEndedHandler;
            while (true)
            {
                EventHandler<ItemRemovedEventArgs> original = current;
                var updated = (EventHandler<ItemRemovedEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref sessionEndedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
    }

    /// <summary>
    /// ConnectionOpened carries _Ug23dinnfqw8TgNmKYisLhYdIBA, and its accessors exchange
    /// connectionOpenedHandler with the same retry loop.
    /// </summary>
    public event EventHandler<_Ug23dinnfqw8TgNmKYisLhYdIBA> ConnectionOpened
    {
        add
        {
            EventHandler<_Ug23dinnfqw8TgNmKYisLhYdIBA> current = connectionOpenedHandler;
            while (true)
            {
                EventHandler<_Ug23dinnfqw8TgNmKYisLhYdIBA> original = current;
                var updated = (EventHandler<_Ug23dinnfqw8TgNmKYisLhYdIBA>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref connectionOpenedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
        remove
        {
            EventHandler<_Ug23dinnfqw8TgNmKYisLhYdIBA> current = connectionOpenedHandler;
            while (true)
            {
                EventHandler<_Ug23dinnfqw8TgNmKYisLhYdIBA> original = current;
                var updated = (EventHandler<_Ug23dinnfqw8TgNmKYisLhYdIBA>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref connectionOpenedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
    }

    /// <summary>
    /// ConnectionClosed carries LayoutChangedEventArgs and is stored in connectionClosedHandler.
    /// Its add accessor is written as a do-while loop, while its remove accessor keeps the
    /// while(true) form.
    /// </summary>
    public event EventHandler<LayoutChangedEventArgs> ConnectionClosed
    {
        add
        {
            EventHandler<LayoutChangedEventArgs> current = connectionClosedHandler;
            // original is declared outside the loop because the condition after the body must read
            // it.
            EventHandler<LayoutChangedEventArgs> original;
            // This do-while behaves the same as the while(true) loops: the body runs at least
            // once, and it repeats whenever the exchange found a different reference than the
            // snapshot.
            do
            {
                original = current;
                var updated = (EventHandler<LayoutChangedEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref connectionClosedHandler, updated, original);
            }
            while ((object)current != (object)original);
        }
        // Removal here uses the break-on-match loop, so the two accessors of this event differ in
        // shape but publish the same way.
        remove
        {
            EventHandler<LayoutChangedEventArgs> current = connectionClosedHandler;
            while (true)
            {
                EventHandler<LayoutChangedEventArgs> original = current;
                var updated = (EventHandler<LayoutChangedEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref connectionClosedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
    }

    /// <summary>
    /// MessageReceived carries _874H1iPdapTAcEXfgOAmBdNwuuRA, and its handler list is held in
    /// messageReceivedHandler.
    /// </summary>
    public event EventHandler<_874H1iPdapTAcEXfgOAmBdNwuuRA> MessageReceived
    {
        add
        {
            EventHandler<_874H1iPdapTAcEXfgOAmBdNwuuRA> current = messageReceivedHandler;
            while (true)
            {
                EventHandler<_874H1iPdapTAcEXfgOAmBdNwuuRA> original = current;
                var updated = (EventHandler<_874H1iPdapTAcEXfgOAmBdNwuuRA>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref messageReceivedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
        remove
        {
            EventHandler<_874H1iPdapTAcEXfgOAmBdNwuuRA> current = messageReceivedHandler;
            while (true)
            {
                EventHandler<_874H1iPdapTAcEXfgOAmBdNwuuRA> original = current;
                var updated = (EventHandler<_874H1iPdapTAcEXfgOAmBdNwuuRA>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref messageReceivedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
    }

    /// <summary>
    /// MessageSent carries ErrorRaisedEventArgs and is stored in messageSentHandler. Here the add
    /// accessor uses while(true) and the remove accessor uses do-while.
    /// </summary>
    public event EventHandler<ErrorRaisedEventArgs> MessageSent
    {
        add
        {
            EventHandler<ErrorRaisedEventArgs> current = messageSentHandler;
            while (true)
            {
                EventHandler<ErrorRaisedEventArgs> original = current;
                var updated = (EventHandler<ErrorRaisedEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref messageSentHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
        remove
        {
            EventHandler<ErrorRaisedEventArgs> current = messageSentHandler;
            EventHandler<ErrorRaisedEventArgs> original;
            // Each pass recomputes updated from the snapshot returned by the failed exchange, so a
            // removal never overwrites a handler that was added between the read and the write.
            do
            {
                original = current;
                var updated = (EventHandler<ErrorRaisedEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref messageSentHandler, updated, original);
            }
            while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// ErrorRaised carries SortChangedEventArgs and is stored in errorRaisedHandler.
    /// </summary>
    public event EventHandler<SortChangedEventArgs> ErrorRaised
    {
        add
        {
            EventHandler<SortChangedEventArgs> current = errorRaisedHandler;
            while (true)
            {
                EventHandler<SortChangedEventArgs> original = current;
                var updated = (EventHandler<SortChangedEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref errorRaisedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
        // What happens when value was never subscribed, or is null, is decided entirely by
        // RemoveDelegate. This loop only makes sure that whatever it returns is stored as one
        // atomic replacement.
        remove
        {
            EventHandler<SortChangedEventArgs> current = errorRaisedHandler;
            while (true)
            {
                EventHandler<SortChangedEventArgs> original = current;
                var updated = (EventHandler<SortChangedEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref errorRaisedHandler, updated, original);
                if ((object)current == (object)original)
                    break;
            }
        }
    }
}
