/*
 * Gives JobRunner ten public events whose subscribe and unsubscribe accessors update a private
 * handler field without taking a lock. Each accessor reads a snapshot of its field, builds a new
 * handler value from that snapshot with CombineHandlers or RemoveHandler, and publishes it with
 * Interlocked.CompareExchange. If another thread replaced the field in the meantime, it retries.
 * Each event touches only its own field, so subscribing to one event never blocks or retries
 * because of another. Concurrent changes to the same event are all kept rather than one
 * overwriting the other.
 */
using System;
using System.Threading;

public partial class JobRunner
{
    /// <summary>
    /// Subscriptions are stored in dataLoadedHandler. The add and remove accessors below are the
    /// pattern that every later event in this class repeats with its own field.
    /// </summary>
    public event EventHandler<DataLoadedArgs> DataLoaded
    {
        add
        {
            // The field is read once before the loop. Later passes take the fresh value from what
            // CompareExchange returns, not from a second read.
            EventHandler<DataLoadedArgs> current = dataLoadedHandler;
            EventHandler<DataLoadedArgs> previous;
            do
            {
                // previous is the exact object the new value is built from. CompareExchange stores
                // the new value only if the field still refers to this same object.
                previous = current;
                // The combined value is derived from the snapshot, never from the live field. This
                // keeps the loop from publishing a list that mixes states seen at different
                // moments. The cast throws if CombineHandlers returns anything other than this
                // delegate type.
                EventHandler<DataLoadedArgs> combined = (EventHandler<DataLoadedArgs>)CombineHandlers(previous, value);
                // CompareExchange writes combined only if the field still holds previous, and it
                // returns whatever the field held at that moment. For example, thread A reads X
                // and thread B publishes X+h1 first. A's exchange then fails and returns X+h1, the
                // loop condition sends A round again, and A combines its handler with X+h1, so h1
                // is kept.
                current = Interlocked.CompareExchange(ref dataLoadedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        // Removal uses the same snapshot, compute and compare-exchange loop as add. A remove that
        // races with an add retries instead of undoing it.
        remove
        {
            EventHandler<DataLoadedArgs> current = dataLoadedHandler;
            EventHandler<DataLoadedArgs> previous;
            do
            {
                previous = current;
                // The remaining value is computed from the snapshot only. After a failed exchange
                // it is discarded and rebuilt from the newer value.
                EventHandler<DataLoadedArgs> remaining = (EventHandler<DataLoadedArgs>)RemoveHandler(previous, value);
                // The loop ends only when the returned value is the same reference as previous.
                // That check matches CompareExchange's own reference test, not delegate value
                // equality.
                current = Interlocked.CompareExchange(ref dataLoadedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// StateChanged keeps its handlers in stateChangedHandler, with the same lock-free add and
    /// remove loop.
    /// </summary>
    public event EventHandler<StateChangedArgs> StateChanged
    {
        add
        {
            EventHandler<StateChangedArgs> current = stateChangedHandler;
            EventHandler<StateChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<StateChangedArgs> combined = (EventHandler<StateChangedArgs>)CombineHandlers(previous, value);
                // A failed exchange here reflects only a concurrent change to stateChangedHandler,
                // never a change to another event's field.
                current = Interlocked.CompareExchange(ref stateChangedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<StateChangedArgs> current = stateChangedHandler;
            EventHandler<StateChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<StateChangedArgs> remaining = (EventHandler<StateChangedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref stateChangedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// ErrorRaised stores its subscribers in errorRaisedHandler and updates them with the same
    /// retry loop.
    /// </summary>
    public event EventHandler<ErrorRaisedArgs> ErrorRaised
    {
        add
        {
            EventHandler<ErrorRaisedArgs> current = errorRaisedHandler;
            EventHandler<ErrorRaisedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ErrorRaisedArgs> combined = (EventHandler<ErrorRaisedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref errorRaisedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ErrorRaisedArgs> current = errorRaisedHandler;
            EventHandler<ErrorRaisedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ErrorRaisedArgs> remaining = (EventHandler<ErrorRaisedArgs>)RemoveHandler(previous, value);
                // The retry count is unbounded but each pass is short. Under heavy contention a
                // caller may loop several times before its removal is published.
                current = Interlocked.CompareExchange(ref errorRaisedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// ProgressUpdated keeps its handlers in progressUpdatedHandler. Subscribing is lock-free as in
    /// the events above.
    /// </summary>
    public event EventHandler<ProgressUpdatedArgs> ProgressUpdated
    {
        add
        {
            EventHandler<ProgressUpdatedArgs> current = progressUpdatedHandler;
            EventHandler<ProgressUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ProgressUpdatedArgs> combined = (EventHandler<ProgressUpdatedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref progressUpdatedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ProgressUpdatedArgs> current = progressUpdatedHandler;
            EventHandler<ProgressUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ProgressUpdatedArgs> remaining = (EventHandler<ProgressUpdatedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref progressUpdatedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// ItemAdded stores its subscribers in itemAddedHandler with the same snapshot and
    /// compare-exchange update.
    /// </summary>
    public event EventHandler<ItemAddedArgs> ItemAdded
    {
        add
        {
            EventHandler<ItemAddedArgs> current = itemAddedHandler;
            EventHandler<ItemAddedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ItemAddedArgs> combined = (EventHandler<ItemAddedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref itemAddedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ItemAddedArgs> current = itemAddedHandler;
            EventHandler<ItemAddedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ItemAddedArgs> remaining = (EventHandler<ItemAddedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref itemAddedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// ItemRemoved keeps its handlers in itemRemovedHandler, updated by the shared retry pattern.
    /// </summary>
    public event EventHandler<ItemRemovedArgs> ItemRemoved
    {
        add
        {
            EventHandler<ItemRemovedArgs> current = itemRemovedHandler;
            EventHandler<ItemRemovedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ItemRemovedArgs> combined = (EventHandler<ItemRemovedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref itemRemovedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ItemRemovedArgs> current = itemRemovedHandler;
            EventHandler<ItemRemovedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ItemRemovedArgs> remaining = (EventHandler<ItemRemovedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref itemRemovedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// ValueChanged stores its subscribers in valueChangedHandler. Add and remove each retry until
    /// their exchange succeeds.
    /// </summary>
    public event EventHandler<ValueChangedArgs> ValueChanged
    {
        add
        {
            EventHandler<ValueChangedArgs> current = valueChangedHandler;
            EventHandler<ValueChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ValueChangedArgs> combined = (EventHandler<ValueChangedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref valueChangedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ValueChangedArgs> current = valueChangedHandler;
            EventHandler<ValueChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ValueChangedArgs> remaining = (EventHandler<ValueChangedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref valueChangedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// SessionClosed keeps its handlers in sessionClosedHandler, with the same lock-free accessors.
    /// </summary>
    public event EventHandler<SessionClosedArgs> SessionClosed
    {
        add
        {
            EventHandler<SessionClosedArgs> current = sessionClosedHandler;
            EventHandler<SessionClosedArgs> previous;
            do
            {
                previous = current;
                EventHandler<SessionClosedArgs> combined = (EventHandler<SessionClosedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref sessionClosedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<SessionClosedArgs> current = sessionClosedHandler;
            EventHandler<SessionClosedArgs> previous;
            do
            {
                previous = current;
                EventHandler<SessionClosedArgs> remaining = (EventHandler<SessionClosedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref sessionClosedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Refreshed stores its subscribers in refreshedHandler2. Both accessors read and exchange that
    /// field and no other.
    /// </summary>
    public event EventHandler<RefreshedArgs> Refreshed
    {
        add
        {
            // The snapshot and both exchanges must name the same field. Reading one field and
            // exchanging another would make the loop compare against the wrong value.
            EventHandler<RefreshedArgs> current = refreshedHandler2;
            EventHandler<RefreshedArgs> previous;
            do
            {
                previous = current;
                EventHandler<RefreshedArgs> combined = (EventHandler<RefreshedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref refreshedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<RefreshedArgs> current = refreshedHandler2;
            EventHandler<RefreshedArgs> previous;
            do
            {
                previous = current;
                EventHandler<RefreshedArgs> remaining = (EventHandler<RefreshedArgs>)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref refreshedHandler2, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Completed2 stores its subscribers in completedHandler2, using the same add and remove loop
    /// as every other event here.
    /// </summary>
    public event EventHandler<CompletedArgs> Completed2
    {
        add
        {
            EventHandler<CompletedArgs> current = completedHandler2;
            EventHandler<CompletedArgs> previous;
            do
            {
                previous = current;
                EventHandler<CompletedArgs> combined = (EventHandler<CompletedArgs>)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref completedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<CompletedArgs> current = completedHandler2;
            EventHandler<CompletedArgs> previous;
            do
            {
                previous = current;
                EventHandler<CompletedArgs> remaining = (EventHandler<CompletedArgs>)RemoveHandler(previous, value);
                // As in every accessor above, the value written is the one computed from the
                // snapshot that the exchange confirmed was still current.
                current = Interlocked.CompareExchange(ref completedHandler2, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }
}
