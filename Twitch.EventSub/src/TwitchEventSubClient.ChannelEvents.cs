/*
 * Declares ten public events on TwitchEventSubClient whose add and remove accessors each keep
 * their subscriber list in a private delegate field and update it without taking a lock. Every
 * accessor runs the same compare-and-swap loop: take a snapshot of the field, build a new delegate
 * from that snapshot through CombineDelegates or RemoveDelegate, then publish it with
 * Interlocked.CompareExchange only if the field still holds the snapshot. When another thread has
 * swapped the field in between, the loop retries from the value it found, so concurrent
 * subscribers and unsubscribers do not overwrite each other.
 */
using System;
using System.Threading;

public partial class TwitchEventSubClient
{
    /// <summary>
    /// Opened2 keeps its subscribers in itemSelectedHandler. Any other code that writes that field
    /// must use the same CompareExchange pattern, or it can race with these accessors and drop a
    /// subscription.
    /// </summary>
    public event EventHandler<ItemSelectedArgs> Opened2
    {
        add
        {
            // A plain read is enough here. If the value is stale, the first CompareExchange fails
            // and returns the live value, which costs only one extra pass of the loop.
            EventHandler<ItemSelectedArgs> current = itemSelectedHandler;
            EventHandler<ItemSelectedArgs> previous;
            do
            {
                // previous fixes both the snapshot that the new delegate is built from and the
                // value that the swap expects to find in the field.
                previous = current;
                // combined is derived from the snapshot, not from the field, so it is only correct
                // to publish while the field still equals previous.
                EventHandler<ItemSelectedArgs> combined = (EventHandler<ItemSelectedArgs>)CombineDelegates(previous, value);
                // CompareExchange stores combined only if itemSelectedHandler still references
                // previous, and it returns the value the field held before the call. Example: the
                // field holds H1 and threads A and B both take H1 as their snapshot. B stores H1+Y
                // first, so A's swap fails and returns H1+Y. A then retries and combines X onto
                // H1+Y, which keeps both subscribers. The loop ends once the returned value is the
                // snapshot itself, compared by reference.
                current = Interlocked.CompareExchange(ref itemSelectedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            // Removal mirrors add. The snapshot taken here is only a starting point, and the loop
            // refreshes it on each failed swap.
            EventHandler<ItemSelectedArgs> current = itemSelectedHandler;
            EventHandler<ItemSelectedArgs> previous;
            do
            {
                previous = current;
                // RemoveDelegate works on the snapshot. If another add or remove lands first, the
                // swap below fails and the removal is redone against the newer list instead of an
                // outdated one.
                EventHandler<ItemSelectedArgs> remaining = (EventHandler<ItemSelectedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref itemSelectedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Closed2 runs the same loop on orderCancelledHandler. Only the field and the
    /// OrderCancelledArgs type differ from the accessors above.
    /// </summary>
    public event EventHandler<OrderCancelledArgs> Closed2
    {
        add
        {
            EventHandler<OrderCancelledArgs> current = orderCancelledHandler;
            EventHandler<OrderCancelledArgs> previous;
            do
            {
                previous = current;
                EventHandler<OrderCancelledArgs> combined = (EventHandler<OrderCancelledArgs>)CombineDelegates(previous, value);
                // This swap succeeds only when no other thread replaced orderCancelledHandler
                // since the snapshot was taken.
                current = Interlocked.CompareExchange(ref orderCancelledHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<OrderCancelledArgs> current = orderCancelledHandler;
            EventHandler<OrderCancelledArgs> previous;
            do
            {
                previous = current;
                EventHandler<OrderCancelledArgs> remaining = (EventHandler<OrderCancelledArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref orderCancelledHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Loaded stores its subscribers in listRefreshedHandler.
    /// </summary>
    public event EventHandler<ListRefreshedArgs> Loaded
    {
        add
        {
            EventHandler<ListRefreshedArgs> current = listRefreshedHandler;
            EventHandler<ListRefreshedArgs> previous;
            do
            {
                previous = current;
                // The cast throws InvalidCastException if CombineDelegates returns a delegate of
                // any type other than EventHandler<ListRefreshedArgs>.
                EventHandler<ListRefreshedArgs> combined = (EventHandler<ListRefreshedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref listRefreshedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ListRefreshedArgs> current = listRefreshedHandler;
            EventHandler<ListRefreshedArgs> previous;
            do
            {
                previous = current;
                EventHandler<ListRefreshedArgs> remaining = (EventHandler<ListRefreshedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref listRefreshedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Saved3 stores its subscribers in playlistUpdatedHandler.
    /// </summary>
    public event EventHandler<PlaylistUpdatedArgs> Saved3
    {
        add
        {
            EventHandler<PlaylistUpdatedArgs> current = playlistUpdatedHandler;
            EventHandler<PlaylistUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<PlaylistUpdatedArgs> combined = (EventHandler<PlaylistUpdatedArgs>)CombineDelegates(previous, value);
                // On failure the returned value becomes current, and the next pass rebuilds
                // combined from it.
                current = Interlocked.CompareExchange(ref playlistUpdatedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<PlaylistUpdatedArgs> current = playlistUpdatedHandler;
            EventHandler<PlaylistUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<PlaylistUpdatedArgs> remaining = (EventHandler<PlaylistUpdatedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref playlistUpdatedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Renamed stores its subscribers in otherHandler1, using ModeratorActionArgs as its argument
    /// type.
    /// </summary>
    public event EventHandler<ModeratorActionArgs> Renamed
    {
        add
        {
            EventHandler<ModeratorActionArgs> current = otherHandler1;
            EventHandler<ModeratorActionArgs> previous;
            do
            {
                previous = current;
                EventHandler<ModeratorActionArgs> combined = (EventHandler<ModeratorActionArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref otherHandler1, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ModeratorActionArgs> current = otherHandler1;
            EventHandler<ModeratorActionArgs> previous;
            do
            {
                previous = current;
                EventHandler<ModeratorActionArgs> remaining = (EventHandler<ModeratorActionArgs>)RemoveDelegate(previous, value);
                // Because the field is compared by reference, a remove that overlaps a concurrent
                // add retries here against the newly combined list.
                current = Interlocked.CompareExchange(ref otherHandler1, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Deleted stores its subscribers in chatSentHandler.
    /// </summary>
    public event EventHandler<ChatSentArgs> Deleted
    {
        add
        {
            EventHandler<ChatSentArgs> current = chatSentHandler;
            EventHandler<ChatSentArgs> previous;
            do
            {
                previous = current;
                EventHandler<ChatSentArgs> combined = (EventHandler<ChatSentArgs>)CombineDelegates(previous, value);
                // Each pass allocates a fresh combined value from the latest snapshot. Heavy
                // contention therefore means more retries, not lost updates.
                current = Interlocked.CompareExchange(ref chatSentHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ChatSentArgs> current = chatSentHandler;
            EventHandler<ChatSentArgs> previous;
            do
            {
                previous = current;
                EventHandler<ChatSentArgs> remaining = (EventHandler<ChatSentArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref chatSentHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Connected stores its subscribers in taskStartedHandler.
    /// </summary>
    public event EventHandler<TaskStartedArgs> Connected
    {
        add
        {
            EventHandler<TaskStartedArgs> current = taskStartedHandler;
            EventHandler<TaskStartedArgs> previous;
            do
            {
                previous = current;
                EventHandler<TaskStartedArgs> combined = (EventHandler<TaskStartedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref taskStartedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<TaskStartedArgs> current = taskStartedHandler;
            EventHandler<TaskStartedArgs> previous;
            do
            {
                previous = current;
                EventHandler<TaskStartedArgs> remaining = (EventHandler<TaskStartedArgs>)RemoveDelegate(previous, value);
                // When this swap succeeds, remaining becomes the list that later reads of
                // taskStartedHandler observe.
                current = Interlocked.CompareExchange(ref taskStartedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Disconnected stores its subscribers in otherHandler2, using FileReceivedArgs as its argument
    /// type.
    /// </summary>
    public event EventHandler<FileReceivedArgs> Disconnected
    {
        add
        {
            EventHandler<FileReceivedArgs> current = otherHandler2;
            EventHandler<FileReceivedArgs> previous;
            do
            {
                previous = current;
                EventHandler<FileReceivedArgs> combined = (EventHandler<FileReceivedArgs>)CombineDelegates(previous, value);
                // The retry check compares against previous, the snapshot, and not against
                // combined, the value just built.
                current = Interlocked.CompareExchange(ref otherHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<FileReceivedArgs> current = otherHandler2;
            EventHandler<FileReceivedArgs> previous;
            do
            {
                previous = current;
                EventHandler<FileReceivedArgs> remaining = (EventHandler<FileReceivedArgs>)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref otherHandler2, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Started stores its subscribers in errorOccurredHandler.
    /// </summary>
    public event EventHandler<ErrorOccurredArgs> Started
    {
        add
        {
            EventHandler<ErrorOccurredArgs> current = errorOccurredHandler;
            EventHandler<ErrorOccurredArgs> previous;
            do
            {
                previous = current;
                EventHandler<ErrorOccurredArgs> combined = (EventHandler<ErrorOccurredArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref errorOccurredHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<ErrorOccurredArgs> current = errorOccurredHandler;
            EventHandler<ErrorOccurredArgs> previous;
            do
            {
                previous = current;
                EventHandler<ErrorOccurredArgs> remaining = (EventHandler<ErrorOccurredArgs>)RemoveDelegate(previous, value);
                // A failed swap leaves errorOccurredHandler untouched, so nothing partial is ever
                // visible to other threads.
                current = Interlocked.CompareExchange(ref errorOccurredHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Stopped stores its subscribers in vendorUpdatedHandler, following the same add and remove
    /// loop as every event in this class part.
    /// </summary>
    public event EventHandler<VendorUpdatedArgs> Stopped
    {
        add
        {
            EventHandler<VendorUpdatedArgs> current = vendorUpdatedHandler;
            EventHandler<VendorUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<VendorUpdatedArgs> combined = (EventHandler<VendorUpdatedArgs>)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref vendorUpdatedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<VendorUpdatedArgs> current = vendorUpdatedHandler;
            EventHandler<VendorUpdatedArgs> previous;
            do
            {
                previous = current;
                EventHandler<VendorUpdatedArgs> remaining = (EventHandler<VendorUpdatedArgs>)RemoveDelegate(previous, value);
                // The loop ends only after a swap in which the value returned matches the snapshot
                // this removal was computed from.
                current = Interlocked.CompareExchange(ref vendorUpdatedHandler, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }
}
