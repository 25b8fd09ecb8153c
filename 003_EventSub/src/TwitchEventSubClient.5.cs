using System;
using System.Threading;

public partial class TwitchEventSubClient
{
    /// <summary>
    /// Opened3 uses the same lock-free pattern as every event below. Each event has its own backing
    /// field, so heavy use of one event never makes another retry.
    /// </summary>
    public event EventHandler<NotebookSavedArgs> Opened3
    {
        add
        {
            // This is read once, before the loop. After that, each new snapshot comes from
            // CompareExchange's return value, so the field is never read twice without a check in
            // between.
            EventHandler<NotebookSavedArgs> current = openedHandler;
            EventHandler<NotebookSavedArgs> previous;
            // There is no retry limit. The loop ends on the first pass that finds the field still
            // holding the snapshot the new list was built from. Example: threads adding A and B
            // both read snapshot S. One stores S+A. The other's exchange returns S+A, which is not
            // S, so it rebuilds as S+A+B instead of overwriting A.
            do
            {
                previous = current;
                // The new list is built only from the local snapshot, never from the field. A
                // concurrent change can then only cause a retry, not a lost or half-applied
                // update.
                EventHandler<NotebookSavedArgs> combined = (EventHandler<NotebookSavedArgs>)CombineDelegates(previous, value);
                // This stores the new list only if the field still refers to the snapshot. Either
                // way it returns the value it found, which becomes the next snapshot. A plain
                // assignment here would let two racing adds both build from the same snapshot, and
                // one handler would silently vanish.
                current = Interlocked.CompareExchange(ref openedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            // Removal mirrors add. A removal that loses the race is rebuilt from the newer list,
            // so it cannot bring back a handler another thread just removed.
            EventHandler<NotebookSavedArgs> current = openedHandler;
            EventHandler<NotebookSavedArgs> previous;
            do
            {
                previous = current;
                // The cast back to the event's type throws InvalidCastException if a non-null
                // result of another delegate type comes back. A null result passes the cast.
                EventHandler<NotebookSavedArgs> reduced = (EventHandler<NotebookSavedArgs>)RemoveDelegate(previous, value);
                // The loop compares with ReferenceEquals rather than ==, because delegate ==
                // compares invocation lists. A different list with equal contents must still count
                // as a change, matching the reference comparison CompareExchange made.
                current = Interlocked.CompareExchange(ref openedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// This follows the same compare-exchange loop as Opened3, on closedHandler2.
    /// </summary>
    public event EventHandler<ReportGeneratedArgs> Closed2
    {
        add
        {
            EventHandler<ReportGeneratedArgs> current = closedHandler2;
            EventHandler<ReportGeneratedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ReportGeneratedArgs> combined = (EventHandler<ReportGeneratedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref closedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ReportGeneratedArgs> current = closedHandler2;
            EventHandler<ReportGeneratedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ReportGeneratedArgs> reduced = (EventHandler<ReportGeneratedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref closedHandler2, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// This follows the same compare-exchange loop as Opened3, on savedHandler.
    /// </summary>
    public event EventHandler<ProfileUpdatedArgs> Saved
    {
        add
        {
            EventHandler<ProfileUpdatedArgs> current = savedHandler;
            EventHandler<ProfileUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ProfileUpdatedArgs> combined = (EventHandler<ProfileUpdatedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ProfileUpdatedArgs> current = savedHandler;
            EventHandler<ProfileUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ProfileUpdatedArgs> reduced = (EventHandler<ProfileUpdatedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref savedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// This follows the same compare-exchange loop as Opened3, on loadedHandler.
    /// </summary>
    public event EventHandler<UserLoggedInArgs> Loaded2
    {
        add
        {
            EventHandler<UserLoggedInArgs> current = loadedHandler;
            EventHandler<UserLoggedInArgs> previous;
            do
            {
                previous = current;
                EventHandler<UserLoggedInArgs> combined = (EventHandler<UserLoggedInArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<UserLoggedInArgs> current = loadedHandler;
            EventHandler<UserLoggedInArgs> previous;
            do
            {
                previous = current;
                EventHandler<UserLoggedInArgs> reduced = (EventHandler<UserLoggedInArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref loadedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// This follows the same compare-exchange loop as Opened3, on changedHandler.
    /// </summary>
    public event EventHandler<TicketClosedArgs> Changed
    {
        add
        {
            EventHandler<TicketClosedArgs> current = changedHandler;
            EventHandler<TicketClosedArgs> previous;
            do
            {
                previous = current;
                EventHandler<TicketClosedArgs> combined = (EventHandler<TicketClosedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref changedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<TicketClosedArgs> current = changedHandler;
            EventHandler<TicketClosedArgs> previous;
            do
            {
                previous = current;
                EventHandler<TicketClosedArgs> reduced = (EventHandler<TicketClosedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref changedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// This follows the same compare-exchange loop as Opened3, on resetHandler.
    /// </summary>
    public event EventHandler<ResetArgs> Reset
    {
        add
        {
            EventHandler<ResetArgs> current = resetHandler;
            EventHandler<ResetArgs> previous;
            do
            {
                previous = current;
                EventHandler<ResetArgs> combined = (EventHandler<ResetArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref resetHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ResetArgs> current = resetHandler;
            EventHandler<ResetArgs> previous;
            do
            {
                previous = current;
                EventHandler<ResetArgs> reduced = (EventHandler<ResetArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref resetHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// This follows the same compare-exchange loop as Opened3, on failedHandler.
    /// </summary>
    public event EventHandler<DataSyncedArgs> Failed2
    {
        add
        {
            EventHandler<DataSyncedArgs> current = failedHandler;
            EventHandler<DataSyncedArgs> previous;
            do
            {
                previous = current;
                EventHandler<DataSyncedArgs> combined = (EventHandler<DataSyncedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref failedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<DataSyncedArgs> current = failedHandler;
            EventHandler<DataSyncedArgs> previous;
            do
            {
                previous = current;
                EventHandler<DataSyncedArgs> reduced = (EventHandler<DataSyncedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref failedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// This follows the same compare-exchange loop as Opened3, on startedHandler.
    /// </summary>
    public event EventHandler<CartUpdatedArgs> Started
    {
        add
        {
            EventHandler<CartUpdatedArgs> current = startedHandler;
            EventHandler<CartUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<CartUpdatedArgs> combined = (EventHandler<CartUpdatedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref startedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<CartUpdatedArgs> current = startedHandler;
            EventHandler<CartUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<CartUpdatedArgs> reduced = (EventHandler<CartUpdatedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref startedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// This follows the same compare-exchange loop as Opened3, on stoppedHandler.
    /// </summary>
    public event EventHandler<CommentAddedArgs> Stopped3
    {
        add
        {
            EventHandler<CommentAddedArgs> current = stoppedHandler;
            EventHandler<CommentAddedArgs> previous;
            do
            {
                previous = current;
                EventHandler<CommentAddedArgs> combined = (EventHandler<CommentAddedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<CommentAddedArgs> current = stoppedHandler;
            EventHandler<CommentAddedArgs> previous;
            do
            {
                previous = current;
                EventHandler<CommentAddedArgs> reduced = (EventHandler<CommentAddedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref stoppedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// This follows the same compare-exchange loop as Opened3, on expiredHandler.
    /// </summary>
    public event EventHandler<StockChangedArgs> Expired
    {
        add
        {
            EventHandler<StockChangedArgs> current = expiredHandler;
            EventHandler<StockChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<StockChangedArgs> combined = (EventHandler<StockChangedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref expiredHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<StockChangedArgs> current = expiredHandler;
            EventHandler<StockChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<StockChangedArgs> reduced = (EventHandler<StockChangedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref expiredHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }
}
