/*
 * Exposes nine events whose add and remove accessors update their backing delegate fields without
 * taking a lock, plus plain properties over further fields of the class. Each accessor reads the
 * field once and builds a new delegate from that snapshot with CombineDelegates or RemoveDelegate.
 * It then publishes the result with Interlocked.CompareExchange, which succeeds only if no other
 * thread replaced the field in between; otherwise it retries against the value that thread wrote.
 * The properties read and write their fields directly, with no validation or synchronization.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class PageCache : IrcClientBase
{
    /// <summary>
    /// ItemsChanged keeps its subscribers in viewerListHandler. The accessor pattern below is
    /// repeated for every event in this class, with only the field and handler type changing.
    /// </summary>
    public event EventHandler<List<ChatViewer>> ItemsChanged
    {
        add
        {
            // The snapshot is taken once before the loop. Later passes reuse the value
            // CompareExchange returned rather than reading the field again.
            EventHandler<List<ChatViewer>> current = viewerListHandler;
            EventHandler<List<ChatViewer>> original;
            do
            {
                original = current;
                // The candidate is built from the snapshot, not from the live field, so a
                // concurrent change is caught by the exchange below instead of being silently
                // overwritten.
                var combined = (EventHandler<List<ChatViewer>>)CombineDelegates(original, value);
                // CompareExchange writes combined only if viewerListHandler still equals original,
                // and it returns whatever the field held. For example, thread A snapshots H while
                // thread B first swaps in H+X. A's exchange then returns H+X, which differs from
                // H, so A loops, combines with H+X and keeps X.
                current = Interlocked.CompareExchange(ref viewerListHandler, combined, original);
            }
            while (current != original);
        }
        // Removal uses the same retry loop, so an unsubscribe racing an add on another thread
        // cannot discard that thread's change.
        remove
        {
            EventHandler<List<ChatViewer>> current = viewerListHandler;
            EventHandler<List<ChatViewer>> original;
            do
            {
                original = current;
                // Whatever RemoveDelegate returns is published as is, including for a handler that
                // was never subscribed. The loop ends as soon as one exchange finds the field
                // unchanged.
                var reduced = (EventHandler<List<ChatViewer>>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref viewerListHandler, reduced, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// ItemsReset keeps its subscribers in itemsReset, using the same compare-and-retry loop.
    /// </summary>
    public event EventHandler<List<ChatViewer>> ItemsReset
    {
        add
        {
            EventHandler<List<ChatViewer>> current = itemsReset;
            EventHandler<List<ChatViewer>> original;
            do
            {
                original = current;
                var combined = (EventHandler<List<ChatViewer>>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref itemsReset, combined, original);
            }
            while (current != original);
        }
        remove
        {
            EventHandler<List<ChatViewer>> current = itemsReset;
            EventHandler<List<ChatViewer>> original;
            do
            {
                original = current;
                var reduced = (EventHandler<List<ChatViewer>>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref itemsReset, reduced, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Subscribing to Loading adds to the EntryAdded field, so handlers attached here run only when
    /// EntryAdded is invoked.
    /// </summary>
    public event EventHandler<DurationPayload> Loading
    {
        add
        {
            EventHandler<DurationPayload> current = EntryAdded;
            EventHandler<DurationPayload> original;
            do
            {
                original = current;
                var combined = (EventHandler<DurationPayload>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref EntryAdded, combined, original);
            }
            while (current != original);
        }
        remove
        {
            EventHandler<DurationPayload> current = EntryAdded;
            EventHandler<DurationPayload> original;
            do
            {
                original = current;
                var reduced = (EventHandler<DurationPayload>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref EntryAdded, reduced, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Handlers attached to Loaded are stored in TextChanged and run only when TextChanged is
    /// invoked.
    /// </summary>
    public event EventHandler<MessageText> Loaded
    {
        add
        {
            EventHandler<MessageText> current = TextChanged;
            EventHandler<MessageText> original;
            do
            {
                original = current;
                var combined = (EventHandler<MessageText>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref TextChanged, combined, original);
            }
            while (current != original);
        }
        remove
        {
            EventHandler<MessageText> current = TextChanged;
            EventHandler<MessageText> original;
            do
            {
                original = current;
                var reduced = (EventHandler<MessageText>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref TextChanged, reduced, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Handlers attached to Failed are stored in MessageReceived and run only when MessageReceived
    /// is invoked.
    /// </summary>
    public event EventHandler<TargetedMessage> Failed
    {
        add
        {
            EventHandler<TargetedMessage> current = MessageReceived;
            EventHandler<TargetedMessage> original;
            do
            {
                original = current;
                var combined = (EventHandler<TargetedMessage>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref MessageReceived, combined, original);
            }
            while (current != original);
        }
        remove
        {
            EventHandler<TargetedMessage> current = MessageReceived;
            EventHandler<TargetedMessage> original;
            do
            {
                original = current;
                var reduced = (EventHandler<TargetedMessage>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref MessageReceived, reduced, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Refreshed2 wraps the non-generic EventHandler field Refreshed, so its handlers take plain
    /// EventArgs.
    /// </summary>
    public event EventHandler Refreshed2
    {
        add
        {
            EventHandler current = Refreshed;
            EventHandler original;
            do
            {
                original = current;
                var combined = (EventHandler)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref Refreshed, combined, original);
            }
            while (current != original);
        }
        remove
        {
            EventHandler current = Refreshed;
            EventHandler original;
            do
            {
                original = current;
                var reduced = (EventHandler)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref Refreshed, reduced, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Handlers attached to Navigated are stored in updatedHandler and receive
    /// ViewerUpdateEventArgs.
    /// </summary>
    public event EventHandler<ViewerUpdateEventArgs> Navigated
    {
        add
        {
            EventHandler<ViewerUpdateEventArgs> current = updatedHandler;
            EventHandler<ViewerUpdateEventArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<ViewerUpdateEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref updatedHandler, combined, original);
            }
            while (current != original);
        }
        remove
        {
            EventHandler<ViewerUpdateEventArgs> current = updatedHandler;
            EventHandler<ViewerUpdateEventArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ViewerUpdateEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref updatedHandler, reduced, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Handlers attached to Saving are stored in EntryLoaded and run only when EntryLoaded is
    /// invoked.
    /// </summary>
    public event EventHandler<EntryLoadedEventArgs> Saving
    {
        add
        {
            EventHandler<EntryLoadedEventArgs> current = EntryLoaded;
            EventHandler<EntryLoadedEventArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<EntryLoadedEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref EntryLoaded, combined, original);
            }
            while (current != original);
        }
        remove
        {
            EventHandler<EntryLoadedEventArgs> current = EntryLoaded;
            EventHandler<EntryLoadedEventArgs> original;
            do
            {
                original = current;
                var reduced = (EventHandler<EntryLoadedEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref EntryLoaded, reduced, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Handlers attached to Closed are stored in EntryChanged and receive ResubNotice payloads.
    /// </summary>
    public event EventHandler<ResubNotice> Closed
    {
        add
        {
            EventHandler<ResubNotice> current = EntryChanged;
            EventHandler<ResubNotice> original;
            do
            {
                original = current;
                var combined = (EventHandler<ResubNotice>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref EntryChanged, combined, original);
            }
            while (current != original);
        }
        remove
        {
            EventHandler<ResubNotice> current = EntryChanged;
            EventHandler<ResubNotice> original;
            do
            {
                original = current;
                var reduced = (EventHandler<ResubNotice>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref EntryChanged, reduced, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// The getter hands out the channelList reference itself, so callers can change its contents.
    /// Only this class and derived classes can replace the list.
    /// </summary>
    public List<string> Tags
    {
        get => channelList;
        protected set => channelList = value;
    }

    /// <summary>
    /// IsBusy reads and writes reconnectEnabled with no synchronization, unlike the event fields
    /// above.
    /// </summary>
    public bool IsBusy
    {
        get => reconnectEnabled;
        set => reconnectEnabled = value;
    }

    /// <summary>
    /// IsLoggedIn reads and writes keepAlive directly.
    /// </summary>
    public bool IsLoggedIn
    {
        get => keepAlive;
        set => keepAlive = value;
    }

    /// <summary>
    /// IsReadOnly reads and writes isConnected directly.
    /// </summary>
    public bool IsReadOnly
    {
        get => isConnected;
        set => isConnected = value;
    }

    /// <summary>
    /// IsSelected reads and writes isDisposed. Setting it changes only the field and runs no other
    /// code.
    /// </summary>
    public bool IsSelected
    {
        get => isDisposed;
        set => isDisposed = value;
    }

    /// <summary>
    /// Zero counts as having a position: a Position of 0 gives true, and -1 gives false.
    /// </summary>
    public bool HasPosition => Position >= 0;

    /// <summary>
    /// The setter accepts any int, including negatives, which HasPosition then reports as no
    /// position.
    /// </summary>
    public int Position
    {
        get => position;
        set => position = value;
    }

    /// <summary>
    /// Derived from Count: 3 gives true, while 0 or any negative value gives false.
    /// </summary>
    public bool IsNotEmpty => Count > 0;

    /// <summary>
    /// Count is a stored value that callers set, not one computed from a collection, so nothing
    /// here keeps it in step with the size of any list.
    /// </summary>
    public int Count
    {
        get => count;
        set => count = value;
    }
}
