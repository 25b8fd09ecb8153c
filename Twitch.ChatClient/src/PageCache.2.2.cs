/*
 * Exposes the cache's events and state flags over private fields declared elsewhere in the partial
 * class. Each public event's add and remove accessors go through two shared helpers, which update
 * the backing delegate field without a lock, so handlers can attach and detach from any thread.
 * The properties pass straight through to fields, except two flags derived from Index and Count.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class PageCache : IrcClientBase
{
    #region Events

    public event EventHandler<List<UserChannelEventArgs>> ItemsAdded
    {
        add { Subscribe(ref ViewerListChanged, value); }
        remove { Unsubscribe(ref ViewerListChanged, value); }
    }

    public event EventHandler<List<UserChannelEventArgs>> ItemsRemoved
    {
        add { Subscribe(ref completedBatchHandler, value); }
        remove { Unsubscribe(ref completedBatchHandler, value); }
    }

    public event EventHandler<ItemEventArgs> Opened3
    {
        add { Subscribe(ref ItemUpdated, value); }
        remove { Unsubscribe(ref ItemUpdated, value); }
    }

    public event EventHandler<KeyEventArgs> Closing
    {
        add { Subscribe(ref KeyUpdated, value); }
        remove { Unsubscribe(ref KeyUpdated, value); }
    }

    public event EventHandler<ReplyMessage> Refreshed3
    {
        add { Subscribe(ref messageHandler, value); }
        remove { Unsubscribe(ref messageHandler, value); }
    }

    public event EventHandler Started2
    {
        add { Subscribe(ref Refreshed, value); }
        remove { Unsubscribe(ref Refreshed, value); }
    }

    public event EventHandler<NoticeEventArgs> Reset
    {
        add { Subscribe(ref NoticeReceived, value); }
        remove { Unsubscribe(ref NoticeReceived, value); }
    }

    public event EventHandler<LatencyEventArgs> Validating
    {
        add { Subscribe(ref LatencyMeasured, value); }
        remove { Unsubscribe(ref LatencyMeasured, value); }
    }

    public event EventHandler<StateEventArgs> StatusChanged
    {
        add { Subscribe(ref StateChanged, value); }
        remove { Unsubscribe(ref StateChanged, value); }
    }

    /// <summary>
    /// Retries until no other thread has changed the field between the read and the swap.
    /// CompareExchange returns the field's current value; if that differs from previous, the
    /// combine is redone on the newer list. The casts go through object because T is only
    /// constrained to class, not Delegate.
    /// </summary>
    private static void Subscribe<T>(ref T field, T value) where T : class
    {
        T current = field;
        T previous;
        do
        {
            previous = current;
            // Combining with a null previous yields value itself, so the first subscriber needs no
            // special case.
            T combined = (T)(object)Delegate.Combine((Delegate)(object)previous, (Delegate)(object)value);
            current = Interlocked.CompareExchange(ref field, combined, previous);
        }
        while ((object)current != (object)previous);
    }

    private static void Unsubscribe<T>(ref T field, T value) where T : class
    {
        T current = field;
        T previous;
        do
        {
            previous = current;
            // Delegate.Remove drops the last matching occurrence; removing the only handler yields
            // null, leaving the field empty.
            T remaining = (T)(object)Delegate.Remove((Delegate)(object)previous, (Delegate)(object)value);
            current = Interlocked.CompareExchange(ref field, remaining, previous);
        }
        while ((object)current != (object)previous);
    }

    #endregion

    #region Properties

    public List<string> Names
    {
        get => joinedRooms;
        protected set => joinedRooms = value;
    }

    public bool IsLoaded
    {
        get => isEnabled;
        set => isEnabled = value;
    }

    public bool IsValid
    {
        get => isRunning;
        set => isRunning = value;
    }

    public bool IsEnabled
    {
        get => isEnabled2;
        set => isEnabled2 = value;
    }

    public bool IsBusy
    {
        get => isBusy;
        set => isBusy = value;
    }

    /// <summary>
    /// An Index of -1 gives false, while 0 gives true.
    /// </summary>
    public bool HasIndex => Index >= 0;

    public int Index
    {
        get => index;
        set => index = value;
    }

    /// <summary>
    /// A Count of zero or below reports no items.
    /// </summary>
    public bool HasItems => Count > 0;

    public int Count
    {
        get => count;
        set => count = value;
    }

    #endregion
}
