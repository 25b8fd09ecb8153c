/*
 * Holds the current Account for this PageCache and exposes a set of typed events, each backed by
 * its own private delegate field. Every add and remove accessor updates its field with a
 * compare-and-swap retry loop instead of a lock. Subscribers on different threads can therefore
 * attach or detach at the same time without overwriting each other's changes. Each event's
 * invocation list lives only in its backing field, so raising an event means reading that field.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class PageCache : IrcClientBase
{
    #region "Public Properties"

    /// <summary>
    /// Starts as null, so State returns null and ReadName receives null until the private setter
    /// assigns an Account.
    /// </summary>
    private Account currentState = null;
    public Account State
    {
        get { return currentState; }
        // The setter is private, so only code inside PageCache can replace the current account.
        private set { currentState = value; }
    }

    /// <summary>
    /// Recomputed from State through ReadName on every read and never cached, so it always follows
    /// the latest assignment to State.
    /// </summary>
    private string StateName
    {
        get { return ReadName(State); }
    }

    #endregion

    #region "Private Variables"

    /// <summary>
    /// Each field holds the whole invocation list of one event, and its name does not match that
    /// event: readHandler backs Opened, writeHandler backs Closed2, errorHandler backs
    /// DataReceived, errorHandler2 backs Error, connectedHandler backs Progress, pendingHandler
    /// backs Timeout, roleChangedHandler backs StreakUpdated, statusChangedHandler backs
    /// Disconnected2, and stateChangedHandler backs StateChanged.
    /// </summary>
    private EventHandler<ReadEventArgs> readHandler;
    private EventHandler<MessageEventArgs2> writeHandler;
    private EventHandler<RaidInfo> errorHandler;
    private EventHandler<ErrorArgs> errorHandler2;
    private EventHandler<GiftSummary> connectedHandler;
    private EventHandler<GiftSubscription> pendingHandler;
    private EventHandler<SubStreakInfo> roleChangedHandler;
    private EventHandler<MessageBase> statusChangedHandler;
    private EventHandler<ReservedPayload> stateChangedHandler;
    private EventHandler<List<ChatterEntry>> viewerListHandler;
    private EventHandler<List<ChatterEntry>> itemsReset;
    private EventHandler<DurationPayload> EntryAdded;
    private EventHandler<TextPayload> TextChanged;
    private EventHandler<TargetedMessage> MessageReceived;
    private EventHandler Refreshed;
    private EventHandler<ViewerUpdateEventArgs> updatedHandler;
    private EventHandler<EntryLoadedEventArgs> EntryLoaded;
    private EventHandler<ResubNotice> EntryChanged;

    private bool isRunning;
    private bool isConnected;
    private bool isDisposed;
    private int position;
    private int count;
    private const int MaxPendingItems = 50;
    private const int MaxBatchSize = 50;

    #endregion

    #region "Events"

    /// <summary>
    /// The add and remove accessors never write readHandler directly. Each builds a new delegate
    /// from a snapshot and publishes it only if the field still holds that snapshot.
    /// </summary>
    public event EventHandler<ReadEventArgs> Opened
    {
        add
        {
            // Taken once before the loop. Later passes reuse the value CompareExchange returns
            // instead of reading the field again.
            EventHandler<ReadEventArgs> current = readHandler;
            EventHandler<ReadEventArgs> previous;
            do
            {
                previous = current;
                // CombineDelegates works on the snapshot alone, so nothing shared changes until
                // the exchange below succeeds.
                var combined = (EventHandler<ReadEventArgs>)CombineDelegates(previous, value);
                // Writes combined only if readHandler still equals previous, comparing by
                // reference, and always returns the value the field held. For example, thread A
                // reads null and thread B then installs h1. A's exchange then returns h1, which
                // differs from null, so A loops, combines its handler with h1 and tries again. The
                // loop ends only when one exchange succeeds, so B's handler is kept.
                current = Interlocked.CompareExchange(ref readHandler, combined, previous);
            } while (current != previous);
        }
        // Mirrors add. RemoveDelegate is applied to the latest snapshot, and the loop retries
        // until that snapshot is still current when swapped in.
        remove
        {
            EventHandler<ReadEventArgs> current = readHandler;
            EventHandler<ReadEventArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<ReadEventArgs>)RemoveDelegate(previous, value);
                // A concurrent add or remove between the snapshot and this exchange makes it fail
                // and return the newer list. The removal is then repeated against that list rather
                // than undoing the other thread's change.
                current = Interlocked.CompareExchange(ref readHandler, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Uses the same snapshot, build and compare-exchange loop as Opened, but on writeHandler.
    /// </summary>
    public event EventHandler<MessageEventArgs2> Closed2
    {
        add
        {
            EventHandler<MessageEventArgs2> current = writeHandler;
            EventHandler<MessageEventArgs2> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<MessageEventArgs2>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref writeHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<MessageEventArgs2> current = writeHandler;
            EventHandler<MessageEventArgs2> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<MessageEventArgs2>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref writeHandler, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Backed by errorHandler, a different field from errorHandler2 behind Error. Subscribing to
    /// DataReceived therefore never affects Error's handlers, and the reverse also holds.
    /// </summary>
    public event EventHandler<RaidInfo> DataReceived
    {
        add
        {
            EventHandler<RaidInfo> current = errorHandler;
            EventHandler<RaidInfo> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<RaidInfo>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref errorHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<RaidInfo> current = errorHandler;
            EventHandler<RaidInfo> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<RaidInfo>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref errorHandler, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Retries on errorHandler2 exactly as the other accessors do on their own fields. Contention
    /// on one event never forces another event's loop to retry.
    /// </summary>
    public event EventHandler<ErrorArgs> Error
    {
        add
        {
            EventHandler<ErrorArgs> current = errorHandler2;
            EventHandler<ErrorArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ErrorArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref errorHandler2, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<ErrorArgs> current = errorHandler2;
            EventHandler<ErrorArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<ErrorArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref errorHandler2, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// connectedHandler is the only field this event's accessors touch, following the same
    /// lock-free pattern.
    /// </summary>
    public event EventHandler<GiftSummary> Progress
    {
        add
        {
            EventHandler<GiftSummary> current = connectedHandler;
            EventHandler<GiftSummary> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<GiftSummary>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref connectedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<GiftSummary> current = connectedHandler;
            EventHandler<GiftSummary> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<GiftSummary>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref connectedHandler, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Backed by pendingHandler. The accessors swap only that field and leave the MaxPendingItems
    /// limit untouched.
    /// </summary>
    public event EventHandler<GiftSubscription> Timeout
    {
        add
        {
            EventHandler<GiftSubscription> current = pendingHandler;
            EventHandler<GiftSubscription> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<GiftSubscription>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref pendingHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<GiftSubscription> current = pendingHandler;
            EventHandler<GiftSubscription> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<GiftSubscription>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref pendingHandler, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Backed by roleChangedHandler. Add and remove loop until their compare-exchange finds the
    /// field unchanged since the snapshot.
    /// </summary>
    public event EventHandler<SubStreakInfo> StreakUpdated
    {
        add
        {
            EventHandler<SubStreakInfo> current = roleChangedHandler;
            EventHandler<SubStreakInfo> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<SubStreakInfo>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref roleChangedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<SubStreakInfo> current = roleChangedHandler;
            EventHandler<SubStreakInfo> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<SubStreakInfo>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref roleChangedHandler, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// statusChangedHandler holds this event's subscribers, updated with the same retry loop.
    /// </summary>
    public event EventHandler<MessageBase> Disconnected2
    {
        add
        {
            EventHandler<MessageBase> current = statusChangedHandler;
            EventHandler<MessageBase> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<MessageBase>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref statusChangedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<MessageBase> current = statusChangedHandler;
            EventHandler<MessageBase> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<MessageBase>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref statusChangedHandler, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Assigning State does not raise this event, because the State setter only stores the value in
    /// currentState. Subscribers live in stateChangedHandler and are swapped in with the same
    /// compare-exchange loop.
    /// </summary>
    public event EventHandler<ReservedPayload> StateChanged
    {
        add
        {
            EventHandler<ReservedPayload> current = stateChangedHandler;
            EventHandler<ReservedPayload> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ReservedPayload>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref stateChangedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<ReservedPayload> current = stateChangedHandler;
            EventHandler<ReservedPayload> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<ReservedPayload>)RemoveDelegate(previous, value);
                // As in every remove accessor here, the loop stops once the field still held
                // previous at the moment of the exchange.
                current = Interlocked.CompareExchange(ref stateChangedHandler, remaining, previous);
            } while (current != previous);
        }
    }

    #endregion
}
