/*
 * Exposes ten public events on the listener. Each event has its own delegate field and
 * hand-written add and remove accessors. Every accessor runs the same lock-free loop: read the
 * field, build a new delegate with CombineHandlers or RemoveHandler, then publish it with
 * Interlocked.CompareExchange only if the field still holds the value that was read. Threads can
 * therefore subscribe and unsubscribe at the same time without a lock, and a racing update is
 * never silently overwritten.
 */
using System;
using System.Threading;

public partial class EventSubListener {

    /// <summary>
    /// ValueChanged keeps its subscribers in valueChangedHandler. Both accessors change that field
    /// only through the compare-exchange below, never by plain assignment.
    /// </summary>
    public event EventHandler<RouteArgs> ValueChanged {
        add {
            EventHandler<RouteArgs> original;
            // This snapshot is read once before the first attempt. After a failed exchange, the
            // loop reuses the value CompareExchange returned instead of reading the field again.
            EventHandler<RouteArgs> current = valueChangedHandler;
            do {
                original = current;
                // The combined delegate is built from the snapshot, not the live field, so it is
                // only correct while the field still equals original. The cast turns the result
                // back into the event's handler type.
                EventHandler<RouteArgs> combined = (EventHandler<RouteArgs>)CombineHandlers(original, value);
                // CompareExchange stores combined only if the field still references original, and
                // it returns what the field held. Example: the field holds X and two threads add A
                // and B. Thread 1 publishes the combination of X and A. Thread 2's exchange then
                // returns that new delegate rather than X, so thread 2 loops and combines B onto
                // it, and A is kept.
                current = Interlocked.CompareExchange(ref valueChangedHandler, combined, original);
            } while ((object)current != (object)original);
        }
        // Removal uses the same retry loop. A concurrent add that lands between the read and the
        // write makes the exchange fail, so the removal is recomputed instead of writing back a
        // stale list without the new handler.
        remove {
            EventHandler<RouteArgs> original;
            EventHandler<RouteArgs> current = valueChangedHandler;
            do {
                original = current;
                // remaining depends only on the snapshot. The field ends up holding whatever
                // RemoveHandler returns for that snapshot and value.
                EventHandler<RouteArgs> remaining = (EventHandler<RouteArgs>)RemoveHandler(original, value);
                // The loop ends once the returned reference is the snapshot itself. The casts to
                // object in the condition force a reference comparison, which matches how
                // CompareExchange decides success. Without them, the delegate equality operator
                // would compare invocation lists instead.
                current = Interlocked.CompareExchange(ref valueChangedHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Loaded is backed by loadedHandler2. Each event in this class uses a separate field, so
    /// contention on one event never makes another event's accessor retry.
    /// </summary>
    public event EventHandler<HostArgs> Loaded {
        add {
            EventHandler<HostArgs> original;
            EventHandler<HostArgs> current = loadedHandler2;
            do {
                original = current;
                EventHandler<HostArgs> combined = (EventHandler<HostArgs>)CombineHandlers(original, value);
                // If another thread changed loadedHandler2 after the snapshot, this exchange
                // leaves the field untouched, and the loop retries with the value it returned.
                current = Interlocked.CompareExchange(ref loadedHandler2, combined, original);
            } while ((object)current != (object)original);
        }
        remove {
            EventHandler<HostArgs> original;
            EventHandler<HostArgs> current = loadedHandler2;
            do {
                original = current;
                EventHandler<HostArgs> remaining = (EventHandler<HostArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref loadedHandler2, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Saved3 is backed by savedHandler2 and follows the same add and remove protocol.
    /// </summary>
    public event EventHandler<ViewportArgs> Saved3 {
        add {
            EventHandler<ViewportArgs> original;
            EventHandler<ViewportArgs> current = savedHandler2;
            do {
                original = current;
                EventHandler<ViewportArgs> combined = (EventHandler<ViewportArgs>)CombineHandlers(original, value);
                // A failed exchange discards combined, so building it on every attempt has no
                // visible effect beyond the retry.
                current = Interlocked.CompareExchange(ref savedHandler2, combined, original);
            } while ((object)current != (object)original);
        }
        remove {
            EventHandler<ViewportArgs> original;
            EventHandler<ViewportArgs> current = savedHandler2;
            do {
                original = current;
                EventHandler<ViewportArgs> remaining = (EventHandler<ViewportArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref savedHandler2, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Closed4 stores its handlers in closedHandler2.
    /// </summary>
    public event EventHandler<ScopeArgs> Closed4 {
        add {
            EventHandler<ScopeArgs> original;
            EventHandler<ScopeArgs> current = closedHandler2;
            do {
                original = current;
                EventHandler<ScopeArgs> combined = (EventHandler<ScopeArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref closedHandler2, combined, original);
            } while ((object)current != (object)original);
        }
        remove {
            EventHandler<ScopeArgs> original;
            EventHandler<ScopeArgs> current = closedHandler2;
            do {
                original = current;
                EventHandler<ScopeArgs> remaining = (EventHandler<ScopeArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref closedHandler2, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Started2 uses startedHandler as its backing field.
    /// </summary>
    public event EventHandler<StepArgs> Started2 {
        add {
            EventHandler<StepArgs> original;
            EventHandler<StepArgs> current = startedHandler;
            do {
                original = current;
                EventHandler<StepArgs> combined = (EventHandler<StepArgs>)CombineHandlers(original, value);
                // The exchange succeeds on the first attempt when no other thread touches
                // startedHandler between the read and the write.
                current = Interlocked.CompareExchange(ref startedHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove {
            EventHandler<StepArgs> original;
            EventHandler<StepArgs> current = startedHandler;
            do {
                original = current;
                EventHandler<StepArgs> remaining = (EventHandler<StepArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref startedHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Stopped2 is backed by stoppedHandler.
    /// </summary>
    public event EventHandler<StopArgs> Stopped2 {
        add {
            EventHandler<StopArgs> original;
            EventHandler<StopArgs> current = stoppedHandler;
            do {
                original = current;
                EventHandler<StopArgs> combined = (EventHandler<StopArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref stoppedHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove {
            EventHandler<StopArgs> original;
            EventHandler<StopArgs> current = stoppedHandler;
            do {
                original = current;
                EventHandler<StopArgs> remaining = (EventHandler<StopArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref stoppedHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Connected keeps its subscribers in connectedHandler3.
    /// </summary>
    public event EventHandler<ConnectArgs> Connected {
        add {
            EventHandler<ConnectArgs> original;
            EventHandler<ConnectArgs> current = connectedHandler3;
            do {
                original = current;
                EventHandler<ConnectArgs> combined = (EventHandler<ConnectArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref connectedHandler3, combined, original);
            } while ((object)current != (object)original);
        }
        remove {
            EventHandler<ConnectArgs> original;
            EventHandler<ConnectArgs> current = connectedHandler3;
            do {
                original = current;
                EventHandler<ConnectArgs> remaining = (EventHandler<ConnectArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref connectedHandler3, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Disconnected2 stores its handlers in disconnectedHandler2.
    /// </summary>
    public event EventHandler<CookieArgs> Disconnected2 {
        add {
            EventHandler<CookieArgs> original;
            EventHandler<CookieArgs> current = disconnectedHandler2;
            do {
                original = current;
                EventHandler<CookieArgs> combined = (EventHandler<CookieArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref disconnectedHandler2, combined, original);
            } while ((object)current != (object)original);
        }
        remove {
            EventHandler<CookieArgs> original;
            EventHandler<CookieArgs> current = disconnectedHandler2;
            do {
                original = current;
                EventHandler<CookieArgs> remaining = (EventHandler<CookieArgs>)RemoveHandler(original, value);
                // After this exchange succeeds, disconnectedHandler2 holds the result of
                // RemoveHandler for the snapshot that was current at that moment.
                current = Interlocked.CompareExchange(ref disconnectedHandler2, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Refreshed2 is backed by refreshedHandler2.
    /// </summary>
    public event EventHandler<RefreshArgs> Refreshed2 {
        add {
            EventHandler<RefreshArgs> original;
            EventHandler<RefreshArgs> current = refreshedHandler2;
            do {
                original = current;
                EventHandler<RefreshArgs> combined = (EventHandler<RefreshArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref refreshedHandler2, combined, original);
            } while ((object)current != (object)original);
        }
        remove {
            EventHandler<RefreshArgs> original;
            EventHandler<RefreshArgs> current = refreshedHandler2;
            do {
                original = current;
                EventHandler<RefreshArgs> remaining = (EventHandler<RefreshArgs>)RemoveHandler(original, value);
                current = Interlocked.CompareExchange(ref refreshedHandler2, remaining, original);
            } while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Resized keeps its subscribers in resizedHandler and uses the same retry loop as every other
    /// event in this class.
    /// </summary>
    public event EventHandler<FooterArgs> Resized {
        add {
            EventHandler<FooterArgs> original;
            EventHandler<FooterArgs> current = resizedHandler;
            do {
                original = current;
                EventHandler<FooterArgs> combined = (EventHandler<FooterArgs>)CombineHandlers(original, value);
                current = Interlocked.CompareExchange(ref resizedHandler, combined, original);
            } while ((object)current != (object)original);
        }
        remove {
            EventHandler<FooterArgs> original;
            EventHandler<FooterArgs> current = resizedHandler;
            do {
                original = current;
                EventHandler<FooterArgs> remaining = (EventHandler<FooterArgs>)RemoveHandler(original, value);
                // As in the other remove accessors, a concurrent change to resizedHandler makes
                // this exchange fail, so the removal is repeated against the newer list.
                current = Interlocked.CompareExchange(ref resizedHandler, remaining, original);
            } while ((object)current != (object)original);
        }
    }
}
