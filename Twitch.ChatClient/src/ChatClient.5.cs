public partial class ChatClient : IrcClientBase2
{
    /// <summary>
    /// ItemsAdded keeps its subscribers in the ViewersChanged delegate field, so code that raises
    /// ViewersChanged reaches handlers attached here; both accessors update that field with a
    /// lock-free compare-and-swap loop rather than a lock.
    /// </summary>
    public event System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>> ItemsAdded
    {
        add
        {
            System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>> original = default, updated = default;
            // The field is read only once, before the loop; each later pass starts from the value
            // CompareExchange handed back, not from a fresh read.
            System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>> current = this.ViewersChanged;
            do
            {
                original = current;
                // Delegate.Combine builds a new invocation list and leaves the old one unchanged;
                // with a null original the result is just value, and adding the same handler twice
                // puts it in the list twice, so it runs twice per raise.
                updated = (System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>>)System.Delegate.Combine(original, value);
                // CompareExchange stores updated only if the field still holds original, and
                // returns what it found; if thread A read null while thread B stored h1, A gets h1
                // back, the loop sees h1 differ from null, and A recombines onto h1 so neither
                // handler is lost.
                current = System.Threading.Interlocked.CompareExchange(ref this.ViewersChanged, updated, original);
            }
            while (current != original);
        }
        remove
        {
            System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>> original = default, updated = default;
            System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>> current = this.ViewersChanged;
            // The remove accessor takes the same snapshot-and-swap path as add, but builds the
            // candidate list with Delegate.Remove instead of Combine.
            do
            {
                original = current;
                // Delegate.Remove takes out the last matching occurrence of value; a handler that
                // was never added leaves the list as it was, and removing the only handler leaves
                // the field null, so code raising this event has to allow for null.
                updated = (System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>>)System.Delegate.Remove(original, value);
                // As in add, a failed swap means another thread changed the list, so the removal
                // is redone against the list that is there now.
                current = System.Threading.Interlocked.CompareExchange(ref this.ViewersChanged, updated, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// ItemsRemoved stores its subscribers in itemsRemovedHandler and uses the same retry loop as
    /// ItemsAdded.
    /// </summary>
    public event System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>> ItemsRemoved
    {
        add
        {
            System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>> original = default, updated = default;
            System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>> current = this.itemsRemovedHandler;
            do
            {
                original = current;
                // The cast is needed because Combine returns the base Delegate type; both operands
                // share the event's delegate type, so the result always has that type or is null.
                updated = (System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>>)System.Delegate.Combine(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.itemsRemovedHandler, updated, original);
            }
            while (current != original);
        }
        remove
        {
            System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>> original = default, updated = default;
            System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>> current = this.itemsRemovedHandler;
            do
            {
                original = current;
                // Removing a handler that is not in the list yields the same list, so the swap
                // succeeds and nothing changes.
                updated = (System.EventHandler<System.Collections.Generic.List<UserChannelEventArgs>>)System.Delegate.Remove(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.itemsRemovedHandler, updated, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Progress keeps its subscribers in the MessageReceived2 field, so raising MessageReceived2
    /// with a DelayPayload calls them.
    /// </summary>
    public event System.EventHandler<DelayPayload> Progress
    {
        add
        {
            System.EventHandler<DelayPayload> original = default, updated = default;
            System.EventHandler<DelayPayload> current = this.MessageReceived2;
            do
            {
                original = current;
                updated = (System.EventHandler<DelayPayload>)System.Delegate.Combine(original, value);
                // The loop ends as soon as one swap succeeds; under contention it may take several
                // passes, each redoing only the Combine.
                current = System.Threading.Interlocked.CompareExchange(ref this.MessageReceived2, updated, original);
            }
            while (current != original);
        }
        remove
        {
            System.EventHandler<DelayPayload> original = default, updated = default;
            System.EventHandler<DelayPayload> current = this.MessageReceived2;
            do
            {
                original = current;
                updated = (System.EventHandler<DelayPayload>)System.Delegate.Remove(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.MessageReceived2, updated, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Error stores its subscribers in the UserJoined field, so code raising UserJoined with
    /// ChannelEventArgs calls handlers attached through Error.
    /// </summary>
    public event System.EventHandler<ChannelEventArgs> Error
    {
        add
        {
            System.EventHandler<ChannelEventArgs> original = default, updated = default;
            System.EventHandler<ChannelEventArgs> current = this.UserJoined;
            do
            {
                original = current;
                updated = (System.EventHandler<ChannelEventArgs>)System.Delegate.Combine(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.UserJoined, updated, original);
            }
            while (current != original);
        }
        remove
        {
            System.EventHandler<ChannelEventArgs> original = default, updated = default;
            System.EventHandler<ChannelEventArgs> current = this.UserJoined;
            do
            {
                original = current;
                updated = (System.EventHandler<ChannelEventArgs>)System.Delegate.Remove(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.UserJoined, updated, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// StatusChanged2 keeps its subscribers in the WhisperReceived field with ReplyPayload
    /// arguments.
    /// </summary>
    public event System.EventHandler<ReplyPayload> StatusChanged2
    {
        add
        {
            System.EventHandler<ReplyPayload> original = default, updated = default;
            System.EventHandler<ReplyPayload> current = this.WhisperReceived;
            do
            {
                original = current;
                updated = (System.EventHandler<ReplyPayload>)System.Delegate.Combine(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.WhisperReceived, updated, original);
            }
            while (current != original);
        }
        remove
        {
            System.EventHandler<ReplyPayload> original = default, updated = default;
            System.EventHandler<ReplyPayload> current = this.WhisperReceived;
            do
            {
                original = current;
                updated = (System.EventHandler<ReplyPayload>)System.Delegate.Remove(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.WhisperReceived, updated, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Started is a non-generic EventHandler whose subscribers live in the Disconnected field; the
    /// swap loop is the same as for the generic events.
    /// </summary>
    public event System.EventHandler Started
    {
        add
        {
            System.EventHandler original = default, updated = default;
            System.EventHandler current = this.Disconnected;
            do
            {
                original = current;
                updated = (System.EventHandler)System.Delegate.Combine(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.Disconnected, updated, original);
            }
            while (current != original);
        }
        remove
        {
            System.EventHandler original = default, updated = default;
            System.EventHandler current = this.Disconnected;
            do
            {
                original = current;
                updated = (System.EventHandler)System.Delegate.Remove(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.Disconnected, updated, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Completed keeps its subscribers in the ViewerLeft field with ViewerLeftArgs arguments.
    /// </summary>
    public event System.EventHandler<ViewerLeftArgs> Completed
    {
        add
        {
            System.EventHandler<ViewerLeftArgs> original = default, updated = default;
            System.EventHandler<ViewerLeftArgs> current = this.ViewerLeft;
            do
            {
                original = current;
                updated = (System.EventHandler<ViewerLeftArgs>)System.Delegate.Combine(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.ViewerLeft, updated, original);
            }
            while (current != original);
        }
        remove
        {
            System.EventHandler<ViewerLeftArgs> original = default, updated = default;
            System.EventHandler<ViewerLeftArgs> current = this.ViewerLeft;
            do
            {
                original = current;
                updated = (System.EventHandler<ViewerLeftArgs>)System.Delegate.Remove(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.ViewerLeft, updated, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Retrying keeps its subscribers in the MessageReceived3 field with MessageEventArgs3
    /// arguments.
    /// </summary>
    public event System.EventHandler<MessageEventArgs3> Retrying
    {
        add
        {
            System.EventHandler<MessageEventArgs3> original = default, updated = default;
            System.EventHandler<MessageEventArgs3> current = this.MessageReceived3;
            do
            {
                original = current;
                updated = (System.EventHandler<MessageEventArgs3>)System.Delegate.Combine(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.MessageReceived3, updated, original);
            }
            while (current != original);
        }
        remove
        {
            System.EventHandler<MessageEventArgs3> original = default, updated = default;
            System.EventHandler<MessageEventArgs3> current = this.MessageReceived3;
            do
            {
                original = current;
                updated = (System.EventHandler<MessageEventArgs3>)System.Delegate.Remove(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.MessageReceived3, updated, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// Cancelled keeps its subscribers in the StatusChanged field with StatusEventArgs arguments.
    /// </summary>
    public event System.EventHandler<StatusEventArgs> Cancelled
    {
        add
        {
            System.EventHandler<StatusEventArgs> original = default, updated = default;
            System.EventHandler<StatusEventArgs> current = this.StatusChanged;
            do
            {
                original = current;
                updated = (System.EventHandler<StatusEventArgs>)System.Delegate.Combine(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.StatusChanged, updated, original);
            }
            while (current != original);
        }
        remove
        {
            System.EventHandler<StatusEventArgs> original = default, updated = default;
            System.EventHandler<StatusEventArgs> current = this.StatusChanged;
            do
            {
                original = current;
                updated = (System.EventHandler<StatusEventArgs>)System.Delegate.Remove(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.StatusChanged, updated, original);
            }
            while (current != original);
        }
    }

    /// <summary>
    /// The getter hands out the stored list itself, so callers can add or remove entries without
    /// the setter; only this class and subclasses can replace the whole list.
    /// </summary>
    public System.Collections.Generic.List<string> Channels
    {
        get { return this._DIGNLZxH1q24zpEGDtEDeLExems; }
        protected set { _DIGNLZxH1q24zpEGDtEDeLExems = value; }
    }

    /// <summary>
    /// IsActive2 is a plain stored flag; setting it runs no other code.
    /// </summary>
    public bool IsActive2
    {
        get { return this._fFm2knn7RAERuCy5g5sEalbiHNC; }
        set { _fFm2knn7RAERuCy5g5sEalbiHNC = value; }
    }

    /// <summary>
    /// IsVerbose reads and writes the ShouldReconnect member directly, so a change through either
    /// name shows up in both.
    /// </summary>
    public bool IsVerbose
    {
        get { return this.ShouldReconnect; }
        set { this.ShouldReconnect = value; }
    }

    /// <summary>
    /// IsPaused shares the isDirty field, so setting one changes the other.
    /// </summary>
    public bool IsPaused
    {
        get { return this.isDirty; }
        set { isDirty = value; }
    }

    /// <summary>
    /// IsEnabled is a plain stored flag with no checks or side effects.
    /// </summary>
    public bool IsEnabled
    {
        get { return this._ORvmb8RIZkzWoSECC2eIH4oxin7; }
        set { _ORvmb8RIZkzWoSECC2eIH4oxin7 = value; }
    }

    /// <summary>
    /// HasSelection is computed on every read from SelectedIndex: -1 gives false, 0 gives true, and
    /// any negative value counts as no selection.
    /// </summary>
    public bool HasSelection
    {
        get { return this.SelectedIndex >= 0; }
    }

    /// <summary>
    /// SelectedIndex is stored in retryCount and the setter does no range check, so an index past
    /// ItemCount is kept and HasSelection still reports true.
    /// </summary>
    public int SelectedIndex
    {
        get { return this.retryCount; }
        set { retryCount = value; }
    }

    /// <summary>
    /// HasItems reads only ItemCount, not Channels.Count, so it reflects whatever count was last
    /// assigned.
    /// </summary>
    public bool HasItems
    {
        get { return this.ItemCount > 0; }
    }

    /// <summary>
    /// ItemCount is a separately stored value, not derived from any list; a negative value is
    /// accepted, and with it HasItems returns false.
    /// </summary>
    public int ItemCount
    {
        get { return this.itemCount; }
        set { itemCount = value; }
    }
}
