/*
 * Exposes the service's public events and state flags. Each event's add and remove accessors
 * update a private handler field with an Interlocked.CompareExchange retry loop, so subscribers on
 * different threads do not lose each other's changes and no lock is taken. Events read and write
 * fields whose names differ from the event names; for example, RecordsChanged is stored in
 * ViewersUpdated and StatusChanged in pageLoadedHandler. Code that raises an event must therefore
 * invoke the field named in that event's accessors. The properties wrap fields from the other part
 * of the partial class, and two of them are flags derived from counts.
 */
using System.Collections.Generic;

public partial class ShieldModeService : ChatServiceBase {
  /// <summary>
  /// RecordsChanged subscribers are kept in the ViewersUpdated field. RecordsLoaded uses the same
  /// handler type but a separate field, so the two events never share subscribers.
  /// </summary>
  public event System.EventHandler<List<PendingItem>> RecordsChanged {
    add {
      // The field is read once here. Later passes reuse the value CompareExchange returns instead
      // of reading the field again.
      System.EventHandler<List<PendingItem>> current = ViewersUpdated;
      System.EventHandler<List<PendingItem>> original;
      // The loop ends only when the returned value is the same reference as the snapshot, which
      // means the write took effect. The object casts make the test one of reference identity,
      // which is how CompareExchange decides. Delegate equality would instead compare invocation
      // lists.
      do {
        original = current;
        // The new handler is built from the snapshot only. The field is not written yet, so this
        // result is thrown away if another thread changes the field first.
        var combined = (System.EventHandler<List<PendingItem>>)CombineDelegates(original, value);
        // CompareExchange stores combined only if the field still holds original, and it returns
        // what the field held either way. Example: threads A and B both read null, and A swaps
        // first. B gets back A's handler, which is not its null snapshot, so B loops and combines
        // onto A's handler instead of overwriting it.
        current = System.Threading.Interlocked.CompareExchange(ref ViewersUpdated, combined, original);
      } while ((object)current != (object)original);
    }
    remove {
      System.EventHandler<List<PendingItem>> current = ViewersUpdated;
      System.EventHandler<List<PendingItem>> original;
      do {
        original = current;
        // Removal uses the same pattern. The RemoveDelegate result is computed against the
        // snapshot and published only if no other thread changed the field in between.
        var remaining = (System.EventHandler<List<PendingItem>>)RemoveDelegate(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref ViewersUpdated, remaining, original);
      } while ((object)current != (object)original);
    }
  }

  /// <summary>
  /// RecordsLoaded subscribers live in messagesUpdatedHandler.
  /// </summary>
  public event System.EventHandler<List<PendingItem>> RecordsLoaded {
    add {
      System.EventHandler<List<PendingItem>> current = messagesUpdatedHandler;
      System.EventHandler<List<PendingItem>> original;
      do {
        original = current;
        var combined = (System.EventHandler<List<PendingItem>>)CombineDelegates(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref messagesUpdatedHandler, combined, original);
      } while ((object)current != (object)original);
    }
    remove {
      System.EventHandler<List<PendingItem>> current = messagesUpdatedHandler;
      System.EventHandler<List<PendingItem>> original;
      do {
        original = current;
        var remaining = (System.EventHandler<List<PendingItem>>)RemoveDelegate(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref messagesUpdatedHandler, remaining, original);
      } while ((object)current != (object)original);
    }
  }

  /// <summary>
  /// StatusChanged is backed by pageLoadedHandler. Its accessors match those above except for the
  /// field and the handler type.
  /// </summary>
  public event System.EventHandler<StatusChangedEventArgs> StatusChanged {
    add {
      System.EventHandler<StatusChangedEventArgs> current = pageLoadedHandler;
      System.EventHandler<StatusChangedEventArgs> original;
      do {
        original = current;
        var combined = (System.EventHandler<StatusChangedEventArgs>)CombineDelegates(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref pageLoadedHandler, combined, original);
      } while ((object)current != (object)original);
    }
    remove {
      System.EventHandler<StatusChangedEventArgs> current = pageLoadedHandler;
      System.EventHandler<StatusChangedEventArgs> original;
      do {
        original = current;
        var remaining = (System.EventHandler<StatusChangedEventArgs>)RemoveDelegate(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref pageLoadedHandler, remaining, original);
      } while ((object)current != (object)original);
    }
  }

  /// <summary>
  /// ErrorRaised stores its PageUpdatedEventArgs handlers in pageUpdatedHandler.
  /// </summary>
  public event System.EventHandler<PageUpdatedEventArgs> ErrorRaised {
    add {
      System.EventHandler<PageUpdatedEventArgs> current = pageUpdatedHandler;
      System.EventHandler<PageUpdatedEventArgs> original;
      do {
        original = current;
        var combined = (System.EventHandler<PageUpdatedEventArgs>)CombineDelegates(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref pageUpdatedHandler, combined, original);
      } while ((object)current != (object)original);
    }
    remove {
      System.EventHandler<PageUpdatedEventArgs> current = pageUpdatedHandler;
      System.EventHandler<PageUpdatedEventArgs> original;
      do {
        original = current;
        var remaining = (System.EventHandler<PageUpdatedEventArgs>)RemoveDelegate(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref pageUpdatedHandler, remaining, original);
      } while ((object)current != (object)original);
    }
  }

  /// <summary>
  /// ProgressUpdated passes a ReplyRequest as its argument and is backed by pageRemovedHandler.
  /// </summary>
  public event System.EventHandler<ReplyRequest> ProgressUpdated {
    add {
      System.EventHandler<ReplyRequest> current = pageRemovedHandler;
      System.EventHandler<ReplyRequest> original;
      do {
        original = current;
        var combined = (System.EventHandler<ReplyRequest>)CombineDelegates(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref pageRemovedHandler, combined, original);
      } while ((object)current != (object)original);
    }
    remove {
      System.EventHandler<ReplyRequest> current = pageRemovedHandler;
      System.EventHandler<ReplyRequest> original;
      do {
        original = current;
        var remaining = (System.EventHandler<ReplyRequest>)RemoveDelegate(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref pageRemovedHandler, remaining, original);
      } while ((object)current != (object)original);
    }
  }

  /// <summary>
  /// Closed uses the non-generic EventHandler and is stored in stateChangedHandler.
  /// </summary>
  public event System.EventHandler Closed {
    add {
      System.EventHandler current = stateChangedHandler;
      System.EventHandler original;
      do {
        original = current;
        var combined = (System.EventHandler)CombineDelegates(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref stateChangedHandler, combined, original);
      } while ((object)current != (object)original);
    }
    remove {
      System.EventHandler current = stateChangedHandler;
      System.EventHandler original;
      do {
        original = current;
        var remaining = (System.EventHandler)RemoveDelegate(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref stateChangedHandler, remaining, original);
      } while ((object)current != (object)original);
    }
  }

  /// <summary>
  /// FailureReported subscribers are combined into the PageFailed field.
  /// </summary>
  public event System.EventHandler<PageFailedArgs> FailureReported {
    add {
      System.EventHandler<PageFailedArgs> current = PageFailed;
      System.EventHandler<PageFailedArgs> original;
      do {
        original = current;
        var combined = (System.EventHandler<PageFailedArgs>)CombineDelegates(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref PageFailed, combined, original);
      } while ((object)current != (object)original);
    }
    remove {
      System.EventHandler<PageFailedArgs> current = PageFailed;
      System.EventHandler<PageFailedArgs> original;
      do {
        original = current;
        var remaining = (System.EventHandler<PageFailedArgs>)RemoveDelegate(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref PageFailed, remaining, original);
      } while ((object)current != (object)original);
    }
  }

  /// <summary>
  /// ResultReady subscribers are combined into the PageTimed field.
  /// </summary>
  public event System.EventHandler<ResultReadyEventArgs> ResultReady {
    add {
      System.EventHandler<ResultReadyEventArgs> current = PageTimed;
      System.EventHandler<ResultReadyEventArgs> original;
      do {
        original = current;
        var combined = (System.EventHandler<ResultReadyEventArgs>)CombineDelegates(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref PageTimed, combined, original);
      } while ((object)current != (object)original);
    }
    remove {
      System.EventHandler<ResultReadyEventArgs> current = PageTimed;
      System.EventHandler<ResultReadyEventArgs> original;
      do {
        original = current;
        var remaining = (System.EventHandler<ResultReadyEventArgs>)RemoveDelegate(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref PageTimed, remaining, original);
      } while ((object)current != (object)original);
    }
  }

  /// <summary>
  /// TimedOut subscribers are combined into the PageErrored field.
  /// </summary>
  public event System.EventHandler<TimedOutEventArgs> TimedOut {
    add {
      System.EventHandler<TimedOutEventArgs> current = PageErrored;
      System.EventHandler<TimedOutEventArgs> original;
      do {
        original = current;
        var combined = (System.EventHandler<TimedOutEventArgs>)CombineDelegates(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref PageErrored, combined, original);
      } while ((object)current != (object)original);
    }
    remove {
      System.EventHandler<TimedOutEventArgs> current = PageErrored;
      System.EventHandler<TimedOutEventArgs> original;
      do {
        original = current;
        var remaining = (System.EventHandler<TimedOutEventArgs>)RemoveDelegate(original, value);
        current = System.Threading.Interlocked.CompareExchange(ref PageErrored, remaining, original);
      } while ((object)current != (object)original);
    }
  }

  /// <summary>
  /// The getter returns the stored list itself, not a copy. Callers that add or remove items change
  /// the service's own list, while only derived classes can replace the list.
  /// </summary>
  public List<string> JoinedChannels { get { return joinedChannels; } protected set { joinedChannels = value; } }

  /// <summary>
  /// IsLoaded and IsBusy read and write shouldReconnect and shouldRetry directly. They have no
  /// change notification and, unlike the event accessors above, no interlocked access.
  /// </summary>
  public bool IsLoaded { get { return shouldReconnect; } set { shouldReconnect = value; } }
  public bool IsBusy { get { return shouldRetry; } set { shouldRetry = value; } }

  /// <summary>
  /// IsEnabled is a direct wrapper over isEnabled, and IsVisible is stored in isRunning2.
  /// </summary>
  public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }
  public bool IsVisible { get { return isRunning2; } set { isRunning2 = value; } }

  /// <summary>
  /// True whenever RetryCount is zero or more, so it is false only for negative values. For
  /// example, -1 gives false and 0 gives true. RetryCount itself is stored in pageIndex, and its
  /// setter accepts any int.
  /// </summary>
  public bool HasRetries { get { return RetryCount >= 0; } }
  public int RetryCount { get { return pageIndex; } set { pageIndex = value; } }

  /// <summary>
  /// True only for a positive ActiveCount, so 0 or any negative value gives false. The ActiveCount
  /// setter writes activeCount without range checks.
  /// </summary>
  public bool HasActive { get { return ActiveCount > 0; } }
  public int ActiveCount { get { return activeCount; } set { activeCount = value; } }
}
