/*
 * Adds and removes subscribers for ten events without taking a lock. Each event has its own
 * private delegate field, and both of its accessors run the same retry loop. The loop reads the
 * field, builds a new delegate with CombineDelegates or RemoveDelegate, and publishes it with
 * Interlocked.CompareExchange. If another thread changed the field in the meantime, the loop
 * starts over from the newer value. Because each event uses a separate field, contention on one
 * event never makes another event's loop retry.
 */
using System;
using System.Threading;

public partial class TwitchEventSubClient
{
    /// <summary>
    /// Subscriptions to Opened3 are stored in notebookSavedHandler and changed only through the
    /// compare-and-swap loops below, so concurrent add and remove calls cannot overwrite each
    /// other.
    /// </summary>
    public event EventHandler<NotebookSavedArgs> Opened3
    {
        add
        {
            // The field is read only once before the loop. After that, each pass gets the latest
            // value from CompareExchange's return, so no second plain read is needed.
            EventHandler<NotebookSavedArgs> current = notebookSavedHandler;
            EventHandler<NotebookSavedArgs> previous;
            do
            {
                // Example: thread A reads null, then thread B installs h1. A's exchange sees h1
                // where it expected null, so it writes nothing and returns h1. A then loops with
                // previous = h1 and combines onto h1, so B's handler survives.
                previous = current;
                // The new delegate is built from the local snapshot, not from the field, so the
                // field is left untouched until the exchange below succeeds.
                EventHandler<NotebookSavedArgs> combined = (EventHandler<NotebookSavedArgs>)CombineDelegates(previous, value);
                // The field is replaced only if it still holds the same reference as previous. The
                // return value is what the field held just before the call, and the loop condition
                // uses it to tell whether the write happened.
                current = Interlocked.CompareExchange(ref notebookSavedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        // The mirror of add: it removes value from the snapshot and retries in the same way when
        // another thread has changed the field since it was read.
        remove
        {
            EventHandler<NotebookSavedArgs> current = notebookSavedHandler;
            EventHandler<NotebookSavedArgs> previous;
            do
            {
                previous = current;
                // RemoveDelegate works on the snapshot, so a handler added by another thread
                // between the read and the exchange is not lost. The exchange fails and the
                // removal is redone on the newer list.
                EventHandler<NotebookSavedArgs> reduced = (EventHandler<NotebookSavedArgs>)RemoveDelegate(previous, value);
                // Success is detected by reference identity, as CompareExchange itself does.
                // Delegate equality by value could report a match even when the exchange had not
                // written anything.
                current = Interlocked.CompareExchange(ref notebookSavedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Closed4 follows the same lock-free add and remove pattern, backed by reportGeneratedHandler.
    /// </summary>
    public event EventHandler<ReportGeneratedArgs> Closed4
    {
        add
        {
            EventHandler<ReportGeneratedArgs> current = reportGeneratedHandler;
            EventHandler<ReportGeneratedArgs> previous;
            do
            {
                previous = current;
                // If CombineDelegates returns a delegate of another type, this cast throws before
                // the field is touched, so the stored list stays as it was.
                EventHandler<ReportGeneratedArgs> combined = (EventHandler<ReportGeneratedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref reportGeneratedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ReportGeneratedArgs> current = reportGeneratedHandler;
            EventHandler<ReportGeneratedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ReportGeneratedArgs> reduced = (EventHandler<ReportGeneratedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref reportGeneratedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Saved keeps its subscribers in profileUpdatedHandler and updates them with the same
    /// compare-and-swap retry.
    /// </summary>
    public event EventHandler<ProfileUpdatedArgs> Saved
    {
        add
        {
            EventHandler<ProfileUpdatedArgs> current = profileUpdatedHandler;
            EventHandler<ProfileUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ProfileUpdatedArgs> combined = (EventHandler<ProfileUpdatedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref profileUpdatedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ProfileUpdatedArgs> current = profileUpdatedHandler;
            EventHandler<ProfileUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ProfileUpdatedArgs> reduced = (EventHandler<ProfileUpdatedArgs>)RemoveDelegate(previous, value);
                // If the exchange returns something other than previous, that value becomes the
                // next pass's snapshot. The loop repeats until one pass's exchange lands on an
                // unchanged field.
                current = Interlocked.CompareExchange(ref profileUpdatedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Loaded2 is backed by userLoggedInHandler and uses the same accessor pattern.
    /// </summary>
    public event EventHandler<UserLoggedInArgs> Loaded2
    {
        add
        {
            EventHandler<UserLoggedInArgs> current = userLoggedInHandler;
            EventHandler<UserLoggedInArgs> previous;
            do
            {
                previous = current;
                EventHandler<UserLoggedInArgs> combined = (EventHandler<UserLoggedInArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref userLoggedInHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<UserLoggedInArgs> current = userLoggedInHandler;
            EventHandler<UserLoggedInArgs> previous;
            do
            {
                previous = current;
                EventHandler<UserLoggedInArgs> reduced = (EventHandler<UserLoggedInArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref userLoggedInHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Changed is backed by ticketClosedHandler. Its add and remove retry independently of every
    /// other event here.
    /// </summary>
    public event EventHandler<TicketClosedArgs> Changed
    {
        add
        {
            EventHandler<TicketClosedArgs> current = ticketClosedHandler;
            EventHandler<TicketClosedArgs> previous;
            do
            {
                previous = current;
                EventHandler<TicketClosedArgs> combined = (EventHandler<TicketClosedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref ticketClosedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<TicketClosedArgs> current = ticketClosedHandler;
            EventHandler<TicketClosedArgs> previous;
            do
            {
                previous = current;
                EventHandler<TicketClosedArgs> reduced = (EventHandler<TicketClosedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref ticketClosedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Reset is backed by otherHandler3 with the same loop.
    /// </summary>
    public event EventHandler<LoginAttemptArgs> Reset
    {
        add
        {
            EventHandler<LoginAttemptArgs> current = otherHandler3;
            EventHandler<LoginAttemptArgs> previous;
            do
            {
                previous = current;
                EventHandler<LoginAttemptArgs> combined = (EventHandler<LoginAttemptArgs>)CombineDelegates(previous, value);
                // Each failed exchange costs one more call to CombineDelegates. Under heavy
                // contention the loop may repeat several times, but every pass that fails means
                // another thread's write did succeed.
                current = Interlocked.CompareExchange(ref otherHandler3, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<LoginAttemptArgs> current = otherHandler3;
            EventHandler<LoginAttemptArgs> previous;
            do
            {
                previous = current;
                EventHandler<LoginAttemptArgs> reduced = (EventHandler<LoginAttemptArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref otherHandler3, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Failed2 is backed by dataSyncedHandler with the same add and remove loops.
    /// </summary>
    public event EventHandler<DataSyncedArgs> Failed2
    {
        add
        {
            EventHandler<DataSyncedArgs> current = dataSyncedHandler;
            EventHandler<DataSyncedArgs> previous;
            do
            {
                previous = current;
                EventHandler<DataSyncedArgs> combined = (EventHandler<DataSyncedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref dataSyncedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<DataSyncedArgs> current = dataSyncedHandler;
            EventHandler<DataSyncedArgs> previous;
            do
            {
                previous = current;
                EventHandler<DataSyncedArgs> reduced = (EventHandler<DataSyncedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref dataSyncedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Started3 is backed by cartUpdatedHandler with the same pattern.
    /// </summary>
    public event EventHandler<CartUpdatedArgs> Started3
    {
        add
        {
            EventHandler<CartUpdatedArgs> current = cartUpdatedHandler;
            EventHandler<CartUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<CartUpdatedArgs> combined = (EventHandler<CartUpdatedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref cartUpdatedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<CartUpdatedArgs> current = cartUpdatedHandler;
            EventHandler<CartUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<CartUpdatedArgs> reduced = (EventHandler<CartUpdatedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref cartUpdatedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Stopped3 is backed by commentAddedHandler with the same pattern.
    /// </summary>
    public event EventHandler<CommentAddedArgs> Stopped3
    {
        add
        {
            EventHandler<CommentAddedArgs> current = commentAddedHandler;
            EventHandler<CommentAddedArgs> previous;
            do
            {
                previous = current;
                EventHandler<CommentAddedArgs> combined = (EventHandler<CommentAddedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref commentAddedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<CommentAddedArgs> current = commentAddedHandler;
            EventHandler<CommentAddedArgs> previous;
            do
            {
                previous = current;
                EventHandler<CommentAddedArgs> reduced = (EventHandler<CommentAddedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref commentAddedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Expired is backed by stockChangedHandler. Like the other events, it publishes a new delegate
    /// only through CompareExchange, never by direct assignment.
    /// </summary>
    public event EventHandler<StockChangedArgs> Expired
    {
        add
        {
            EventHandler<StockChangedArgs> current = stockChangedHandler;
            EventHandler<StockChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<StockChangedArgs> combined = (EventHandler<StockChangedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref stockChangedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<StockChangedArgs> current = stockChangedHandler;
            EventHandler<StockChangedArgs> previous;
            do
            {
                previous = current;
                EventHandler<StockChangedArgs> reduced = (EventHandler<StockChangedArgs>)RemoveDelegate(previous, value);
                // The remove loop ends only after the reduced delegate has replaced exactly the
                // snapshot it was built from.
                current = Interlocked.CompareExchange(ref stockChangedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }
}
