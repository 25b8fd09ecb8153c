/*
 * Exposes StoreClient's notification events and a set of state properties. Each event keeps its
 * subscribers in a private delegate field and changes that field through a compare-and-swap retry
 * loop instead of a lock, so a change made by another thread in the meantime is retried rather
 * than overwritten. Every add accessor passes the current field value and the new handler to
 * CombineDelegates2, and every remove accessor passes them to RemoveDelegate2. The result is then
 * cast back to the event's delegate type. The properties read and write fields directly, and
 * HasSelection and HasItems derive their answers from SelectedIndex and Count.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class StoreClient : CacheBase
{
    /// <summary>
    /// ViewersUpdated keeps its subscribers in viewersUpdated, and its add and remove accessors set
    /// the pattern that every event in this file repeats with only the field and delegate type
    /// changed.
    /// </summary>
    public event EventHandler<List<UserChannelEventArgs>> ViewersUpdated
    {
        add
        {
            // original holds the latest value seen in the field, and previous holds the value the
            // current attempt is built from.
            EventHandler<List<UserChannelEventArgs>> original, previous;
            original = viewersUpdated;

            do
            {
                previous = original;
                // The new list is computed from the snapshot rather than the live field, so it is
                // only valid if the field has not moved since the snapshot was taken.
                var updated = (EventHandler<List<UserChannelEventArgs>>)CombineDelegates2(previous, value);

                // CompareExchange stores updated only if viewersUpdated still equals previous, and
                // it returns whatever the field held at that moment. Example: this thread reads
                // list A, then another thread installs A plus H2. The exchange finds A plus H2,
                // leaves it in place and returns it, so the loop goes round again and combines
                // onto A plus H2 instead of discarding H2.
                original = Interlocked.CompareExchange(ref viewersUpdated, updated, previous);
            } while (original != previous);
        }
        remove
        {
            EventHandler<List<UserChannelEventArgs>> original, previous;
            original = viewersUpdated;

            do
            {
                previous = original;
                // Removal retries the same way as add, so a handler removed while another thread
                // subscribes is taken out of the latest list.
                var updated = (EventHandler<List<UserChannelEventArgs>>)RemoveDelegate2(previous, value);

                original = Interlocked.CompareExchange(ref viewersUpdated, updated, previous);
            } while (original != previous);
        }
    }

    /// <summary>
    /// ItemsRemoved is backed by batchSentHandler, not by a field named after the event.
    /// </summary>
    public event EventHandler<List<UserChannelEventArgs>> ItemsRemoved
    {
        add
        {
            EventHandler<List<UserChannelEventArgs>> original, previous;
            original = batchSentHandler;

            do
            {
                previous = original;
                var updated = (EventHandler<List<UserChannelEventArgs>>)CombineDelegates2(previous, value);

                original = Interlocked.CompareExchange(ref batchSentHandler, updated, previous);
            } while (original != previous);
        }
        remove
        {
            EventHandler<List<UserChannelEventArgs>> original, previous;
            original = batchSentHandler;

            do
            {
                previous = original;
                var updated = (EventHandler<List<UserChannelEventArgs>>)RemoveDelegate2(previous, value);

                original = Interlocked.CompareExchange(ref batchSentHandler, updated, previous);
            } while (original != previous);
        }
    }

    /// <summary>
    /// EntryChanged is backed by entryChangedHandler and carries a DurationPayload.
    /// </summary>
    public event EventHandler<DurationPayload> EntryChanged
    {
        add
        {
            EventHandler<DurationPayload> original, previous;
            original = entryChangedHandler;

            do
            {
                previous = original;
                var updated = (EventHandler<DurationPayload>)CombineDelegates2(previous, value);

                original = Interlocked.CompareExchange(ref entryChangedHandler, updated, previous);
            } while (original != previous);
        }
        remove
        {
            EventHandler<DurationPayload> original, previous;
            original = entryChangedHandler;

            do
            {
                previous = original;
                var updated = (EventHandler<DurationPayload>)RemoveDelegate2(previous, value);

                original = Interlocked.CompareExchange(ref entryChangedHandler, updated, previous);
            } while (original != previous);
        }
    }

    /// <summary>
    /// Closed3 is backed by settingUpdatedHandler and carries SettingUpdatedArgs.
    /// </summary>
    public event EventHandler<SettingUpdatedArgs> Closed3
    {
        add
        {
            EventHandler<SettingUpdatedArgs> original, previous;
            original = settingUpdatedHandler;

            do
            {
                previous = original;
                var updated = (EventHandler<SettingUpdatedArgs>)CombineDelegates2(previous, value);

                original = Interlocked.CompareExchange(ref settingUpdatedHandler, updated, previous);
            } while (original != previous);
        }
        remove
        {
            EventHandler<SettingUpdatedArgs> original, previous;
            original = settingUpdatedHandler;

            do
            {
                previous = original;
                var updated = (EventHandler<SettingUpdatedArgs>)RemoveDelegate2(previous, value);

                original = Interlocked.CompareExchange(ref settingUpdatedHandler, updated, previous);
            } while (original != previous);
        }
    }

    /// <summary>
    /// Updated is backed by requestIssuedHandler and carries RequestIssuedArgs.
    /// </summary>
    public event EventHandler<RequestIssuedArgs> Updated
    {
        add
        {
            EventHandler<RequestIssuedArgs> original, previous;
            original = requestIssuedHandler;

            do
            {
                previous = original;
                var updated = (EventHandler<RequestIssuedArgs>)CombineDelegates2(previous, value);

                original = Interlocked.CompareExchange(ref requestIssuedHandler, updated, previous);
            } while (original != previous);
        }
        remove
        {
            EventHandler<RequestIssuedArgs> original, previous;
            original = requestIssuedHandler;

            do
            {
                previous = original;
                var updated = (EventHandler<RequestIssuedArgs>)RemoveDelegate2(previous, value);

                original = Interlocked.CompareExchange(ref requestIssuedHandler, updated, previous);
            } while (original != previous);
        }
    }

    /// <summary>
    /// Loaded uses the non-generic EventHandler and is backed by stateRefreshedHandler.
    /// </summary>
    public event EventHandler Loaded
    {
        add
        {
            EventHandler original, previous;
            original = stateRefreshedHandler;

            do
            {
                previous = original;
                // The cast here is to plain EventHandler, matching the type of
                // stateRefreshedHandler.
                var updated = (EventHandler)CombineDelegates2(previous, value);

                original = Interlocked.CompareExchange(ref stateRefreshedHandler, updated, previous);
            } while (original != previous);
        }
        remove
        {
            EventHandler original, previous;
            original = stateRefreshedHandler;

            do
            {
                previous = original;
                var updated = (EventHandler)RemoveDelegate2(previous, value);

                original = Interlocked.CompareExchange(ref stateRefreshedHandler, updated, previous);
            } while (original != previous);
        }
    }

    /// <summary>
    /// Faulted is backed by clearChatReceived and carries a SubscriptionChatMessage.
    /// </summary>
    public event EventHandler<SubscriptionChatMessage> Faulted
    {
        add
        {
            EventHandler<SubscriptionChatMessage> original, previous;
            original = clearChatReceived;

            do
            {
                previous = original;
                var updated = (EventHandler<SubscriptionChatMessage>)CombineDelegates2(previous, value);

                original = Interlocked.CompareExchange(ref clearChatReceived, updated, previous);
            } while (original != previous);
        }
        remove
        {
            EventHandler<SubscriptionChatMessage> original, previous;
            original = clearChatReceived;

            do
            {
                previous = original;
                var updated = (EventHandler<SubscriptionChatMessage>)RemoveDelegate2(previous, value);

                original = Interlocked.CompareExchange(ref clearChatReceived, updated, previous);
            } while (original != previous);
        }
    }

    /// <summary>
    /// UserNoticeReceived is backed by userNoticeReceived and carries UserNoticeArgs.
    /// </summary>
    public event EventHandler<UserNoticeArgs> UserNoticeReceived
    {
        add
        {
            EventHandler<UserNoticeArgs> original, previous;
            original = userNoticeReceived;

            do
            {
                previous = original;
                var updated = (EventHandler<UserNoticeArgs>)CombineDelegates2(previous, value);

                original = Interlocked.CompareExchange(ref userNoticeReceived, updated, previous);
            } while (original != previous);
        }
        remove
        {
            EventHandler<UserNoticeArgs> original, previous;
            original = userNoticeReceived;

            do
            {
                previous = original;
                var updated = (EventHandler<UserNoticeArgs>)RemoveDelegate2(previous, value);

                original = Interlocked.CompareExchange(ref userNoticeReceived, updated, previous);
            } while (original != previous);
        }
    }

    /// <summary>
    /// Refreshed is backed by pageLoadedHandler and carries PageLoadedArgs.
    /// </summary>
    public event EventHandler<PageLoadedArgs> Refreshed
    {
        add
        {
            EventHandler<PageLoadedArgs> original, previous;
            original = pageLoadedHandler;

            do
            {
                previous = original;
                var updated = (EventHandler<PageLoadedArgs>)CombineDelegates2(previous, value);

                original = Interlocked.CompareExchange(ref pageLoadedHandler, updated, previous);
            } while (original != previous);
        }
        remove
        {
            EventHandler<PageLoadedArgs> original, previous;
            original = pageLoadedHandler;

            do
            {
                previous = original;
                var updated = (EventHandler<PageLoadedArgs>)RemoveDelegate2(previous, value);

                original = Interlocked.CompareExchange(ref pageLoadedHandler, updated, previous);
            } while (original != previous);
        }
    }

    /// <summary>
    /// Tags hands out the tags list itself, so callers can change its contents even though only
    /// StoreClient and derived classes can replace the list.
    /// </summary>
    public List<string> Tags
    {
        get { return tags; }
        protected set { tags = value; }
    }

    /// <summary>
    /// IsReadOnly reads and writes autoReconnect with no checks and no notification.
    /// </summary>
    public bool IsReadOnly
    {
        get { return autoReconnect; }
        set { autoReconnect = value; }
    }

    /// <summary>
    /// IsDirty reads and writes isOpen.
    /// </summary>
    public bool IsDirty
    {
        get { return isOpen; }
        set { isOpen = value; }
    }

    /// <summary>
    /// IsEnabled reads and writes isAuthenticated.
    /// </summary>
    public bool IsEnabled
    {
        get { return isAuthenticated; }
        set { isAuthenticated = value; }
    }

    /// <summary>
    /// IsVisible reads and writes isClosed.
    /// </summary>
    public bool IsVisible
    {
        get { return isClosed; }
        set { isClosed = value; }
    }

    /// <summary>
    /// HasSelection treats any non-negative SelectedIndex as a selection, so 0 gives true and -1
    /// gives false.
    /// </summary>
    public bool HasSelection => SelectedIndex >= 0;

    /// <summary>
    /// SelectedIndex reads and writes retryCount, and the setter accepts any int, so HasSelection
    /// follows whatever value is stored.
    /// </summary>
    public int SelectedIndex
    {
        get { return retryCount; }
        set { retryCount = value; }
    }

    /// <summary>
    /// HasItems is true only when Count is at least 1, so zero or any negative value gives false.
    /// </summary>
    public bool HasItems => Count > 0;

    /// <summary>
    /// Count wraps count and, like the other properties, is a plain field access with no
    /// Interlocked call, unlike the event accessors above.
    /// </summary>
    public int Count
    {
        get { return count; }
        set { count = value; }
    }
}
