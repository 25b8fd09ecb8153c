/*
 * Exposes nine events whose add and remove accessors update their backing delegate fields through
 * a compare-and-exchange retry loop instead of a lock, plus properties that read and write backing
 * fields declared elsewhere in the partial class. Each accessor reads the current delegate, builds
 * a new one with CombineDelegates2 or RemoveDelegate2, and installs it only if the field still
 * holds the value it started from. Several events and properties store into fields whose names
 * differ from their own, for example ItemsChanged into ViewersUpdated and IsPinned into
 * isDisposed, so a change to one of those fields shows through the public member. HasIndex and
 * HasEntries are derived from EntryIndex and EntryCount and hold no state of their own.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class ShieldModeService : ChatClientBase
{
    #region Event Handlers
    /// <summary>
    /// Subscribers are stored in the ViewersUpdated field, so invoking ViewersUpdated is what
    /// reaches handlers added through ItemsChanged.
    /// </summary>
    public event EventHandler<List<Subscription>> ItemsChanged
    {
        add
        {
            // The snapshot taken here is only a starting guess; the loop below replaces it with
            // whatever the field actually held if another thread changed it in the meantime.
            EventHandler<List<Subscription>> current = ViewersUpdated;
            EventHandler<List<Subscription>> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<List<Subscription>>)CombineDelegates2(previous, value);
                // CompareExchange writes combined only when ViewersUpdated still equals previous,
                // and returns the value it found either way. Example: this thread reads handler
                // list A, another thread swaps in A+B, then this exchange finds A+B, writes
                // nothing and returns A+B; since A+B differs from A the loop reruns and combines
                // onto A+B, so B is not dropped.
                current = Interlocked.CompareExchange(ref ViewersUpdated, combined, previous);
            } while (current != previous);
        }
        // Removal mirrors add: the reduced delegate from RemoveDelegate2 is installed only if the
        // field is unchanged since it was read, otherwise the loop retries against the newer
        // value.
        remove
        {
            EventHandler<List<Subscription>> current = ViewersUpdated;
            EventHandler<List<Subscription>> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<List<Subscription>>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref ViewersUpdated, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Same retry pattern as ItemsChanged, with itemsLoadedHandler as the backing field.
    /// </summary>
    public event EventHandler<List<Subscription>> ItemsLoaded
    {
        add
        {
            EventHandler<List<Subscription>> current = itemsLoadedHandler;
            EventHandler<List<Subscription>> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<List<Subscription>>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref itemsLoadedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<List<Subscription>> current = itemsLoadedHandler;
            EventHandler<List<Subscription>> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<List<Subscription>>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref itemsLoadedHandler, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Backed by MessageReceived2; add and remove each loop until the exchange finds the same value
    /// they read.
    /// </summary>
    public event EventHandler<MessageEventArgs> Evicted
    {
        add
        {
            EventHandler<MessageEventArgs> current = MessageReceived2;
            EventHandler<MessageEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<MessageEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref MessageReceived2, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<MessageEventArgs> current = MessageReceived2;
            EventHandler<MessageEventArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<MessageEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref MessageReceived2, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Backed by NoticeReceived2, with the same add and remove retry loop.
    /// </summary>
    public event EventHandler<NoticeEventArgs> Invalidated
    {
        add
        {
            EventHandler<NoticeEventArgs> current = NoticeReceived2;
            EventHandler<NoticeEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<NoticeEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref NoticeReceived2, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<NoticeEventArgs> current = NoticeReceived2;
            EventHandler<NoticeEventArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<NoticeEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref NoticeReceived2, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Backed by UserStateChanged2, with the same add and remove retry loop.
    /// </summary>
    public event EventHandler<UserEventArgs> Refreshed
    {
        add
        {
            EventHandler<UserEventArgs> current = UserStateChanged2;
            EventHandler<UserEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<UserEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref UserStateChanged2, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<UserEventArgs> current = UserStateChanged2;
            EventHandler<UserEventArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<UserEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref UserStateChanged2, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Non-generic EventHandler backed by Disconnected, so handlers added through Cleared run when
    /// Disconnected is invoked.
    /// </summary>
    public event EventHandler Cleared
    {
        add
        {
            EventHandler current = Disconnected;
            EventHandler previous;
            do
            {
                previous = current;
                var combined = (EventHandler)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref Disconnected, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler current = Disconnected;
            EventHandler previous;
            do
            {
                previous = current;
                var remaining = (EventHandler)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref Disconnected, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Backed by ClearChatReceived, with the same add and remove retry loop.
    /// </summary>
    public event EventHandler<ClearChatEventArgs> Added
    {
        add
        {
            EventHandler<ClearChatEventArgs> current = ClearChatReceived;
            EventHandler<ClearChatEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ClearChatEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref ClearChatReceived, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<ClearChatEventArgs> current = ClearChatReceived;
            EventHandler<ClearChatEventArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<ClearChatEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref ClearChatReceived, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Backed by valueChanged, with the same add and remove retry loop.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs> Removed
    {
        add
        {
            EventHandler<ValueChangedEventArgs> current = valueChanged;
            EventHandler<ValueChangedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ValueChangedEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref valueChanged, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<ValueChangedEventArgs> current = valueChanged;
            EventHandler<ValueChangedEventArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<ValueChangedEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref valueChanged, remaining, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Backed by valueFailed; as in every accessor here, the result of CombineDelegates2 or
    /// RemoveDelegate2 is cast to the event's delegate type, so a result of another type would
    /// throw InvalidCastException before the exchange.
    /// </summary>
    public event EventHandler<ValueFailedEventArgs> Expired
    {
        add
        {
            EventHandler<ValueFailedEventArgs> current = valueFailed;
            EventHandler<ValueFailedEventArgs> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ValueFailedEventArgs>)CombineDelegates2(previous, value);
                current = Interlocked.CompareExchange(ref valueFailed, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<ValueFailedEventArgs> current = valueFailed;
            EventHandler<ValueFailedEventArgs> previous;
            do
            {
                previous = current;
                var remaining = (EventHandler<ValueFailedEventArgs>)RemoveDelegate2(previous, value);
                current = Interlocked.CompareExchange(ref valueFailed, remaining, previous);
            } while (current != previous);
        }
    }
    #endregion

    /// <summary>
    /// Returns the queuedMessages list itself rather than a copy, so callers that add or remove
    /// items change the list this class holds; only this class and derived classes can replace it.
    /// </summary>
    public List<string> PageNames
    {
        get { return queuedMessages; }
        protected set { queuedMessages = value; }
    }

    /// <summary>
    /// Reads and writes isConnected directly, with no checks and no event raised on change.
    /// </summary>
    public bool IsEnabled
    {
        get { return isConnected; }
        set { isConnected = value; }
    }

    /// <summary>
    /// Backed by autoReconnect; the setter stores the value with no checks.
    /// </summary>
    public bool IsLoaded
    {
        get { return autoReconnect; }
        set { autoReconnect = value; }
    }

    /// <summary>
    /// Plain flag over isDirty; nothing in these accessors sets or clears it on its own.
    /// </summary>
    public bool IsDirty
    {
        get { return isDirty; }
        set { isDirty = value; }
    }

    /// <summary>
    /// Backed by isDisposed, so setting IsPinned changes that field directly.
    /// </summary>
    public bool IsPinned
    {
        get { return isDisposed; }
        set { isDisposed = value; }
    }

    /// <summary>
    /// Zero counts as a valid index: EntryIndex 0 gives true, -1 gives false.
    /// </summary>
    public bool HasIndex => EntryIndex >= 0;

    /// <summary>
    /// The setter accepts any int, including negatives, which HasIndex then reports as having no
    /// index.
    /// </summary>
    public int EntryIndex
    {
        get { return entryIndex; }
        set { entryIndex = value; }
    }

    /// <summary>
    /// Only strictly positive counts report entries: EntryCount 0 or any negative value gives
    /// false, 1 gives true.
    /// </summary>
    public bool HasEntries => EntryCount > 0;

    /// <summary>
    /// No range check here, so a negative count can be stored and makes HasEntries false.
    /// </summary>
    public int EntryCount
    {
        get { return entryCount; }
        set { entryCount = value; }
    }
}
