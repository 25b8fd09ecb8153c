/*
 * Exposes chat events and simple state flags for the client. Every event's add and remove accessor
 * passes its backing delegate field by reference to one of two shared helpers. Those helpers
 * update the field with a compare-and-swap retry loop, so concurrent subscribe and unsubscribe
 * calls do not overwrite each other. The remaining properties mostly read and write plain fields.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class ChatApi : TwitchChatClientBase
{
    public event EventHandler<List<ChatItem>> ItemsAdded
    {
        // Subscription goes through the lock-free helper rather than a plain += on the field.
        add { AddEventHandler(ref itemsAddedHandler, value); }
        remove { RemoveEventHandler(ref itemsAddedHandler, value); }
    }

    public event EventHandler<List<ChatItem>> ItemsRemoved
    {
        add { AddEventHandler(ref itemsRemovedHandler, value); }
        remove { RemoveEventHandler(ref itemsRemovedHandler, value); }
    }

    public event EventHandler<DelayInfo> StatusChanged
    {
        add { AddEventHandler(ref ErrorRaised, value); }
        remove { RemoveEventHandler(ref ErrorRaised, value); }
    }

    public event EventHandler<PlainAlert> Progress
    {
        add { AddEventHandler(ref StatusChanged2, value); }
        remove { RemoveEventHandler(ref StatusChanged2, value); }
    }

    public event EventHandler<ReplyMessage> Loaded
    {
        add { AddEventHandler(ref dataChanged, value); }
        remove { RemoveEventHandler(ref dataChanged, value); }
    }

    public event EventHandler Refreshed
    {
        add { AddEventHandler(ref Closed2, value); }
        remove { RemoveEventHandler(ref Closed2, value); }
    }

    public event EventHandler<SubscriptionMessage2> SubscriptionReceived
    {
        add { AddEventHandler(ref responded, value); }
        remove { RemoveEventHandler(ref responded, value); }
    }

    public event EventHandler<CharityDonation> CharityDonationReceived
    {
        add { AddEventHandler(ref completed, value); }
        remove { RemoveEventHandler(ref completed, value); }
    }

    public event EventHandler<ChatMessage> ValueChanged
    {
        add { AddEventHandler(ref MessageReceived, value); }
        remove { RemoveEventHandler(ref MessageReceived, value); }
    }

    public List<string> Tags
    {
        get { return ignoredUsers; }
        protected set { ignoredUsers = value; }
    }

    public bool IsEnabled
    {
        get { return _9akgVpoWdeqGSB6G6r33LtgPOpb; }
        set { _9akgVpoWdeqGSB6G6r33LtgPOpb = value; }
    }
    public bool IsBusy
    {
        get { return isBusy; }
        set { isBusy = value; }
    }

    public bool IsActive
    {
        get { return isActive; }
        set { isActive = value; }
    }
    public bool IsSelected
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }

    /// <summary>
    /// The selection check is derived from SelectedIndex, so -1 means no selection and 0 counts as
    /// a selection.
    /// </summary>
    public bool HasSelection
    {
        get { return SelectedIndex >= 0; }
    }
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set { selectedIndex = value; }
    }

    /// <summary>
    /// HasItems reads the stored ItemCount field rather than counting a list, so it is only correct
    /// if ItemCount is kept up to date.
    /// </summary>
    public bool HasItems
    {
        get { return ItemCount > 0; }
    }

    public int ItemCount
    {
        get { return itemCount; }
        set { itemCount = value; }
    }

    /// <summary>
    /// Takes a snapshot of the field, builds a new delegate from it with CombineDelegates2, and
    /// publishes that only if the field still holds the snapshot.
    /// </summary>
    private void AddEventHandler<T>(ref T handler, T value) where T : class
    {
        T current = handler;
        T original;
        do
        {
            original = current;
            T combined = (T)(object)CombineDelegates2((Delegate)(object)original, (Delegate)(object)value);
            // CompareExchange returns the value it found, so a mismatch means another thread
            // changed the field; the loop then retries using that newer value.
            current = Interlocked.CompareExchange(ref handler, combined, original);
        }
        while (current != original);
    }

    /// <summary>
    /// Mirrors AddEventHandler, building the new value with RemoveDelegate2 inside the same retry
    /// loop.
    /// </summary>
    private void RemoveEventHandler<T>(ref T handler, T value) where T : class
    {
        T current = handler;
        T original;
        do
        {
            original = current;
            T remaining = (T)(object)RemoveDelegate2((Delegate)(object)original, (Delegate)(object)value);
            current = Interlocked.CompareExchange(ref handler, remaining, original);
        }
        while (current != original);
    }
}
