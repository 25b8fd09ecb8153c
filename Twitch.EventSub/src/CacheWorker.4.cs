/*
 * Exposes ten public events of CacheWorker whose add and remove accessors update their backing
 * delegate fields without taking a lock. Each accessor reads the field once, builds a new handler
 * chain from that snapshot with CombineDelegates or RemoveDelegate, and publishes it with
 * Interlocked.CompareExchange. If another thread changed the field in the meantime, the accessor
 * retries on the newer value. Concurrent subscribe and unsubscribe calls therefore cannot
 * overwrite each other's result. The ten events repeat one pattern and differ only in the argument
 * type and the field they write.
 */
using System;
using System.Threading;

public partial class CacheWorker {
    /// <summary>
    /// Subscriptions are stored in the sessionOpened field, which both accessors below replace as a
    /// whole rather than edit in place.
    /// </summary>
    public event EventHandler<ChannelUpdateArgs> SessionOpened {
        add {
            // A single read of the field gives the starting snapshot; later passes of the loop
            // take their snapshot from what CompareExchange returns instead of reading the field
            // again.
            EventHandler<ChannelUpdateArgs> current = sessionOpened;
            EventHandler<ChannelUpdateArgs> original;
            do {
                original = current;
                // The new chain is built from the snapshot only, so it is correct exactly when the
                // field still holds that snapshot at the moment of the exchange.
                var updated = (EventHandler<ChannelUpdateArgs>)CombineDelegates(original, value);
                // CompareExchange stores updated only if sessionOpened still equals original and
                // returns the value it found. For example, thread A reads null, thread B then
                // stores handler H1, and A's exchange finds H1 instead of null, so nothing is
                // written. A loops with original set to H1 and combines its handler onto H1, and
                // both subscriptions survive.
                current = Interlocked.CompareExchange(ref sessionOpened, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        // Unsubscribing mirrors the add loop, so a removal racing with an add on another thread
        // retries instead of restoring the field to a chain that lacks the other thread's change.
        remove {
            EventHandler<ChannelUpdateArgs> current = sessionOpened;
            EventHandler<ChannelUpdateArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelUpdateArgs>)RemoveDelegate(original, value);
                // The loop test uses ReferenceEquals because CompareExchange compares references.
                // The delegate == operator compares invocation lists, so a distinct but equal
                // chain could stop the loop although the exchange wrote nothing.
                current = Interlocked.CompareExchange(ref sessionOpened, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same lock-free pattern as SessionOpened, applied to the sessionClosed field.
    /// </summary>
    public event EventHandler<ChannelFollowArgs> SessionClosed {
        add {
            EventHandler<ChannelFollowArgs> current = sessionClosed;
            EventHandler<ChannelFollowArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelFollowArgs>)CombineDelegates(original, value);
                // A failed exchange leaves sessionClosed untouched, so a retry never publishes a
                // chain built from an outdated snapshot.
                current = Interlocked.CompareExchange(ref sessionClosed, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        remove {
            EventHandler<ChannelFollowArgs> current = sessionClosed;
            EventHandler<ChannelFollowArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelFollowArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref sessionClosed, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// The accessors of MessageReceived2 read and write the messageReceived field.
    /// </summary>
    public event EventHandler<ChannelSubscribeArgs> MessageReceived2 {
        add {
            EventHandler<ChannelSubscribeArgs> current = messageReceived;
            EventHandler<ChannelSubscribeArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelSubscribeArgs>)CombineDelegates(original, value);
                // Only a successful exchange changes messageReceived; every failed pass costs one
                // new chain and one more attempt.
                current = Interlocked.CompareExchange(ref messageReceived, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        remove {
            EventHandler<ChannelSubscribeArgs> current = messageReceived;
            EventHandler<ChannelSubscribeArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelSubscribeArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref messageReceived, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Subscriptions live in messageSent and are updated with the same retry loop.
    /// </summary>
    public event EventHandler<ChannelSubscriptionEndArgs> MessageSent {
        add {
            EventHandler<ChannelSubscriptionEndArgs> current = messageSent;
            EventHandler<ChannelSubscriptionEndArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelSubscriptionEndArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref messageSent, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        remove {
            EventHandler<ChannelSubscriptionEndArgs> current = messageSent;
            EventHandler<ChannelSubscriptionEndArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelSubscriptionEndArgs>)RemoveDelegate(original, value);
                // A handler removed here is dropped only from the chain built from this pass's
                // snapshot; the removal takes effect once the exchange succeeds.
                current = Interlocked.CompareExchange(ref messageSent, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Same pattern over errorRaised. Code that reads the field before an exchange keeps the chain
    /// it read, because the field is replaced and never edited in place.
    /// </summary>
    public event EventHandler<ModerationEventArgs> ErrorRaised {
        add {
            EventHandler<ModerationEventArgs> current = errorRaised;
            EventHandler<ModerationEventArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ModerationEventArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref errorRaised, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        remove {
            EventHandler<ModerationEventArgs> current = errorRaised;
            EventHandler<ModerationEventArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ModerationEventArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref errorRaised, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// Handlers for StatusChanged are kept in statusChanged and replaced atomically on each add or
    /// remove.
    /// </summary>
    public event EventHandler<ChannelSubscriptionMessageArgs> StatusChanged {
        add {
            EventHandler<ChannelSubscriptionMessageArgs> current = statusChanged;
            EventHandler<ChannelSubscriptionMessageArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelSubscriptionMessageArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref statusChanged, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        remove {
            EventHandler<ChannelSubscriptionMessageArgs> current = statusChanged;
            EventHandler<ChannelSubscriptionMessageArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelSubscriptionMessageArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref statusChanged, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// ProgressChanged follows the same compare-and-swap loop over progressChanged.
    /// </summary>
    public event EventHandler<ChannelCheerArgs> ProgressChanged {
        add {
            EventHandler<ChannelCheerArgs> current = progressChanged;
            EventHandler<ChannelCheerArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelCheerArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref progressChanged, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        remove {
            EventHandler<ChannelCheerArgs> current = progressChanged;
            EventHandler<ChannelCheerArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelCheerArgs>)RemoveDelegate(original, value);
                // The loop ends only after an exchange in which progressChanged still matched the
                // snapshot used to build updated.
                current = Interlocked.CompareExchange(ref progressChanged, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// TimedOut stores its handlers in timedOut, using the same lock-free add and remove.
    /// </summary>
    public event EventHandler<ChannelRaidArgs> TimedOut {
        add {
            EventHandler<ChannelRaidArgs> current = timedOut;
            EventHandler<ChannelRaidArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelRaidArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref timedOut, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        remove {
            EventHandler<ChannelRaidArgs> current = timedOut;
            EventHandler<ChannelRaidArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelRaidArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref timedOut, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// ConfigChanged keeps its handlers in configChanged and replaces the whole chain on each
    /// change.
    /// </summary>
    public event EventHandler<ChannelBanArgs> ConfigChanged {
        add {
            EventHandler<ChannelBanArgs> current = configChanged;
            EventHandler<ChannelBanArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelBanArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref configChanged, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        remove {
            EventHandler<ChannelBanArgs> current = configChanged;
            EventHandler<ChannelBanArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelBanArgs>)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref configChanged, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }

    /// <summary>
    /// ShuttingDown uses the same loop over shuttingDown, so subscribers can attach or detach from
    /// any thread.
    /// </summary>
    public event EventHandler<ChannelUnbanArgs> ShuttingDown {
        add {
            EventHandler<ChannelUnbanArgs> current = shuttingDown;
            EventHandler<ChannelUnbanArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelUnbanArgs>)CombineDelegates(original, value);
                current = Interlocked.CompareExchange(ref shuttingDown, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        remove {
            EventHandler<ChannelUnbanArgs> current = shuttingDown;
            EventHandler<ChannelUnbanArgs> original;
            do {
                original = current;
                var updated = (EventHandler<ChannelUnbanArgs>)RemoveDelegate(original, value);
                // As in every accessor here, the cast recovers the typed handler from the result
                // of RemoveDelegate before the exchange.
                current = Interlocked.CompareExchange(ref shuttingDown, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
}
