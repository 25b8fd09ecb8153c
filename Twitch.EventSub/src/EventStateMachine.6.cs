/*
 * Provides custom add and remove accessors for the events of EventStateMachine, each keeping its
 * subscriber list in a delegate field of the class. Every accessor runs the same lock-free loop.
 * It reads the field and builds a new delegate with CombineDelegates or RemoveDelegate. It then
 * publishes that delegate with Interlocked.CompareExchange only if the field still holds the
 * delegate it read. If another thread changed the field in between, the loop retries against the
 * fresh value, so concurrent subscribers are not dropped.
 */
using System;
using System.Threading;

public partial class EventStateMachine
{
    /// <summary>
    /// Subscriptions made with += and -= run these accessors rather than compiler-generated ones,
    /// and this event's subscribers are read from and written to stateChanged.
    /// </summary>
    public event EventHandler<StateChangedArgs> StateChanged
    {
        add
        {
            // The field is read by hand only once, here. Each later pass reuses the value
            // CompareExchange returns, which is the field's content at the moment of the failed
            // exchange.
            EventHandler<StateChangedArgs> current = stateChanged;
            EventHandler<StateChangedArgs> original;
            do
            {
                // original is the list this attempt is built from, and CompareExchange compares
                // the field against it to detect a change made by another thread.
                original = current;
                // The helper's result is cast back to the event's handler type, so a delegate of
                // any other type coming back would throw InvalidCastException here, before the
                // field is touched.
                var combined = (EventHandler<StateChangedArgs>)CombineDelegates(original, value);
                // The exchange stores combined only if stateChanged still references original, and
                // it returns what the field held before the call. For example, this thread reads
                // null, then another thread stores handler H1. The exchange fails and returns H1,
                // so the next pass combines H1 with value and tries again.
                current = Interlocked.CompareExchange(ref stateChanged, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        // Mirror of add: the reduced list is published with the same compare-and-retry, so a
        // removal racing an addition on another thread cannot overwrite it or be overwritten.
        remove
        {
            EventHandler<StateChangedArgs> current = stateChanged;
            EventHandler<StateChangedArgs> original;
            do
            {
                original = current;
                // reduced is computed from the snapshot original, not from the live field, which
                // is why the exchange below must confirm the field is unchanged before storing it.
                var reduced = (EventHandler<StateChangedArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref stateChanged, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern as StateChanged, with errorRaised as the backing field.
    /// </summary>
    public event EventHandler<ErrorRaisedArgs> ErrorRaised
    {
        add
        {
            EventHandler<ErrorRaisedArgs> current = errorRaised;
            EventHandler<ErrorRaisedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<ErrorRaisedArgs>)CombineDelegates(original, value);
                // The loop exits only when the returned value is the very instance in original,
                // meaning the store happened. A delegate that compares equal but is a different
                // instance still forces another pass.
                current = Interlocked.CompareExchange(ref errorRaised, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ErrorRaisedArgs> current = errorRaised;
            EventHandler<ErrorRaisedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ErrorRaisedArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref errorRaised, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, with dataReceived as the backing field.
    /// </summary>
    public event EventHandler<DataReceivedArgs> DataReceived
    {
        add
        {
            EventHandler<DataReceivedArgs> current = dataReceived;
            EventHandler<DataReceivedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<DataReceivedArgs>)CombineDelegates(original, value);
                // A failed pass means another thread published a change to dataReceived, so some
                // thread always makes progress, though one caller may loop several times under
                // heavy contention.
                current = Interlocked.CompareExchange(ref dataReceived, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<DataReceivedArgs> current = dataReceived;
            EventHandler<DataReceivedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<DataReceivedArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref dataReceived, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, with connectionClosed as the backing field. Each event has its own field, so
    /// subscribing here never contends with the other events' loops.
    /// </summary>
    public event EventHandler<ConnectionClosedArgs> ConnectionClosed
    {
        add
        {
            EventHandler<ConnectionClosedArgs> current = connectionClosed;
            EventHandler<ConnectionClosedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<ConnectionClosedArgs>)CombineDelegates(original, value);
                // Comparison is by reference, which matches what CompareExchange uses for its own
                // check on a reference-typed field.
                current = Interlocked.CompareExchange(ref connectionClosed, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ConnectionClosedArgs> current = connectionClosed;
            EventHandler<ConnectionClosedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ConnectionClosedArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref connectionClosed, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, with messageSent as the backing field.
    /// </summary>
    public event EventHandler<MessageSentArgs> MessageSent
    {
        add
        {
            EventHandler<MessageSentArgs> current = messageSent;
            EventHandler<MessageSentArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<MessageSentArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref messageSent, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        // No lock is held, so a remove on one thread and an add on another may interleave freely.
        // Each completes on its own retry once it sees the other's result.
        remove
        {
            EventHandler<MessageSentArgs> current = messageSent;
            EventHandler<MessageSentArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<MessageSentArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref messageSent, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// ProgressChanged keeps its subscribers in hypeTrainHandler, so any code raising this event
    /// has to read that field rather than one named after the event.
    /// </summary>
    public event EventHandler<ProgressChangedArgs> ProgressChanged
    {
        add
        {
            EventHandler<ProgressChangedArgs> current = hypeTrainHandler;
            EventHandler<ProgressChangedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<ProgressChangedArgs>)CombineDelegates(original, value);
                // hypeTrainHandler is the only field this accessor writes. Its type must be
                // EventHandler<ProgressChangedArgs> for the ref argument to compile.
                current = Interlocked.CompareExchange(ref hypeTrainHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ProgressChangedArgs> current = hypeTrainHandler;
            EventHandler<ProgressChangedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ProgressChangedArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref hypeTrainHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern, with sessionStarted as the backing field.
    /// </summary>
    public event EventHandler<SessionStartedArgs> SessionStarted
    {
        add
        {
            EventHandler<SessionStartedArgs> current = sessionStarted;
            EventHandler<SessionStartedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<SessionStartedArgs>)CombineDelegates(original, value);
                // If value is null, it is still passed to CombineDelegates. The outcome depends on
                // that helper, and the exchange publishes whatever it returns.
                current = Interlocked.CompareExchange(ref sessionStarted, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<SessionStartedArgs> current = sessionStarted;
            EventHandler<SessionStartedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<SessionStartedArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref sessionStarted, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// SessionEnded is backed by cheerHandler, so both accessors below read and exchange that
    /// field.
    /// </summary>
    public event EventHandler<SessionEndedArgs> SessionEnded
    {
        add
        {
            EventHandler<SessionEndedArgs> current = cheerHandler;
            EventHandler<SessionEndedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<SessionEndedArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref cheerHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<SessionEndedArgs> current = cheerHandler;
            EventHandler<SessionEndedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<SessionEndedArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref cheerHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// TimedOut is backed by rewardHandler, so both accessors below read and exchange that field.
    /// </summary>
    public event EventHandler<TimedOutArgs> TimedOut
    {
        add
        {
            EventHandler<TimedOutArgs> current = rewardHandler;
            EventHandler<TimedOutArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<TimedOutArgs>)CombineDelegates(original, value);
                // As in every add accessor here, the exchange only succeeds when rewardHandler is
                // unchanged since it was read. Otherwise the returned value seeds the next
                // attempt.
                current = Interlocked.CompareExchange(ref rewardHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<TimedOutArgs> current = rewardHandler;
            EventHandler<TimedOutArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<TimedOutArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref rewardHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// ResultReady is backed by moderationHandler, so both accessors below read and exchange that
    /// field.
    /// </summary>
    public event EventHandler<ResultReadyArgs> ResultReady
    {
        add
        {
            EventHandler<ResultReadyArgs> current = moderationHandler;
            EventHandler<ResultReadyArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<ResultReadyArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref moderationHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        // Removal goes through the same field as add, so a handler added here is found again only
        // by this remove.
        remove
        {
            EventHandler<ResultReadyArgs> current = moderationHandler;
            EventHandler<ResultReadyArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ResultReadyArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref moderationHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// ItemRemoved is backed by chatHandler, so both accessors below read and exchange that field.
    /// </summary>
    public event EventHandler<ItemRemovedArgs> ItemRemoved
    {
        add
        {
            EventHandler<ItemRemovedArgs> current = chatHandler;
            EventHandler<ItemRemovedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<ItemRemovedArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref chatHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        remove
        {
            EventHandler<ItemRemovedArgs> current = chatHandler;
            EventHandler<ItemRemovedArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ItemRemovedArgs>)RemoveDelegate(original, value);
                // The loop ends only after the reduced list has been stored against the exact
                // snapshot it was built from.
                current = Interlocked.CompareExchange(ref chatHandler, reduced, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }
}
