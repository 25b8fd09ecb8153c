public partial class TwitchEventSubClient
{
    /// <summary>
    /// FirstEvent keeps its subscribers in the progressChangedHandler field. It uses explicit add
    /// and remove accessors so that threads can subscribe and unsubscribe at the same time without
    /// taking a lock. Both accessors must name the same field, or removals would act on a different
    /// list than additions.
    /// </summary>
    public event System.EventHandler<ProgressChangedArgs> FirstEvent {
        add {
            // The field is read only once, here. On any later pass the snapshot comes from the
            // value that CompareExchange returns, so the loop never needs to read the field again.
            System.EventHandler<ProgressChangedArgs> current = progressChangedHandler;
            // original keeps the exact snapshot that the new delegate is built from, and
            // CompareExchange uses it as the expected value.
            System.EventHandler<ProgressChangedArgs> original;
            do {
                // The loop ends only when CompareExchange returns the very instance held in
                // original. This is checked with ReferenceEquals rather than ==, because delegate
                // == compares invocation lists. With ==, a different but equal-looking delegate
                // written by another thread would end the loop even though this thread's update
                // was never stored.
                original = current;
                // CombineDelegates works on the local snapshot, and its result is cast back to the
                // handler type. If it returned a delegate of some other type, the cast would throw
                // InvalidCastException before CompareExchange runs, so the field would stay
                // unchanged.
                System.EventHandler<ProgressChangedArgs> updated = (System.EventHandler<ProgressChangedArgs>)CombineDelegates(original, value);
                // CompareExchange stores updated only if progressChangedHandler still holds the same
                // instance that was read into original, and it returns whatever the field held. If
                // another thread swapped the field in between, that returned value becomes the
                // next original and the combine is redone on it. Example: two threads add A and B
                // to an empty field. Both read null and the first stores its result. The second
                // finds a non-null value, so it retries CombineDelegates on that value and B, and
                // neither handler is dropped.
                current = System.Threading.Interlocked.CompareExchange(ref progressChangedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        // remove mirrors add. It builds a delegate from the snapshot without value, then publishes
        // it only if the field still holds that snapshot, and otherwise redoes the step on the
        // value it got back.
        remove {
            System.EventHandler<ProgressChangedArgs> current = progressChangedHandler;
            System.EventHandler<ProgressChangedArgs> original;
            do {
                original = current;
                // RemoveDelegate also acts only on the local snapshot, so an attempt that loses
                // the race leaves nothing half-changed in the field.
                System.EventHandler<ProgressChangedArgs> updated = (System.EventHandler<ProgressChangedArgs>)RemoveDelegate(original, value);
                // Take a race between a remove and an add: thread one removes A while thread two
                // adds B to a field holding A. Whichever CompareExchange stores second finds a new
                // instance in the field, so it redoes its step on that instance, and the final
                // value reflects both changes.
                current = System.Threading.Interlocked.CompareExchange(ref progressChangedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
    /// <summary>
    /// SecondEvent follows the same lock-free pattern as FirstEvent, with sessionExpiredHandler as
    /// its only storage.
    /// </summary>
    public event System.EventHandler<SessionExpiredArgs> SecondEvent {
        add {
            System.EventHandler<SessionExpiredArgs> current = sessionExpiredHandler;
            System.EventHandler<SessionExpiredArgs> original;
            do {
                original = current;
                System.EventHandler<SessionExpiredArgs> updated = (System.EventHandler<SessionExpiredArgs>)CombineDelegates(original, value);
                // The loop can repeat only if another thread changed sessionExpiredHandler between
                // the read and this call. That other thread succeeded, so each failed pass means
                // some update was stored.
                current = System.Threading.Interlocked.CompareExchange(ref sessionExpiredHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        remove {
            System.EventHandler<SessionExpiredArgs> current = sessionExpiredHandler;
            System.EventHandler<SessionExpiredArgs> original;
            do {
                original = current;
                System.EventHandler<SessionExpiredArgs> updated = (System.EventHandler<SessionExpiredArgs>)RemoveDelegate(original, value);
                // Adds and removes on this event share one field, so they retry against each other
                // in the same way as two adds do.
                current = System.Threading.Interlocked.CompareExchange(ref sessionExpiredHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
    /// <summary>
    /// ThirdEvent stores its subscribers in shoutoutHandler and uses the same read, build,
    /// compare-and-swap loop.
    /// </summary>
    public event System.EventHandler<ShoutoutEventArgs> ThirdEvent {
        add {
            System.EventHandler<ShoutoutEventArgs> current = shoutoutHandler;
            System.EventHandler<ShoutoutEventArgs> original;
            do {
                original = current;
                System.EventHandler<ShoutoutEventArgs> updated = (System.EventHandler<ShoutoutEventArgs>)CombineDelegates(original, value);
                // Only the delegate built from the latest snapshot is ever stored, so no
                // subscription made meanwhile by another thread is overwritten.
                current = System.Threading.Interlocked.CompareExchange(ref shoutoutHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        // Removal from shoutoutHandler retries in the same way, working on the returned value
        // rather than on a fresh read.
        remove {
            System.EventHandler<ShoutoutEventArgs> current = shoutoutHandler;
            System.EventHandler<ShoutoutEventArgs> original;
            do {
                original = current;
                System.EventHandler<ShoutoutEventArgs> updated = (System.EventHandler<ShoutoutEventArgs>)RemoveDelegate(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref shoutoutHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
    /// <summary>
    /// FourthEvent is backed by profileViewedHandler, and both of its accessors swap that field
    /// with the same retry loop.
    /// </summary>
    public event System.EventHandler<ProfileViewedArgs> FourthEvent {
        add {
            System.EventHandler<ProfileViewedArgs> current = profileViewedHandler;
            System.EventHandler<ProfileViewedArgs> original;
            do {
                original = current;
                System.EventHandler<ProfileViewedArgs> updated = (System.EventHandler<ProfileViewedArgs>)CombineDelegates(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref profileViewedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        // Removing from profileViewedHandler uses the identity check on the returned value to know
        // when its update has been stored.
        remove {
            System.EventHandler<ProfileViewedArgs> current = profileViewedHandler;
            System.EventHandler<ProfileViewedArgs> original;
            do {
                original = current;
                System.EventHandler<ProfileViewedArgs> updated = (System.EventHandler<ProfileViewedArgs>)RemoveDelegate(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref profileViewedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
    /// <summary>
    /// FifthEvent is backed by downloadFinishedHandler, and it subscribes and unsubscribes with the
    /// same lock-free loop.
    /// </summary>
    public event System.EventHandler<DownloadFinishedArgs> FifthEvent {
        add {
            System.EventHandler<DownloadFinishedArgs> current = downloadFinishedHandler;
            System.EventHandler<DownloadFinishedArgs> original;
            do {
                original = current;
                System.EventHandler<DownloadFinishedArgs> updated = (System.EventHandler<DownloadFinishedArgs>)CombineDelegates(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref downloadFinishedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        // The remove for downloadFinishedHandler is the add loop with RemoveDelegate in place of
        // CombineDelegates.
        remove {
            System.EventHandler<DownloadFinishedArgs> current = downloadFinishedHandler;
            System.EventHandler<DownloadFinishedArgs> original;
            do {
                original = current;
                System.EventHandler<DownloadFinishedArgs> updated = (System.EventHandler<DownloadFinishedArgs>)RemoveDelegate(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref downloadFinishedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
    /// <summary>
    /// SixthEvent keeps its handlers in categoryChangedHandler and uses the same compare-and-swap
    /// accessors.
    /// </summary>
    public event System.EventHandler<CategoryChangedArgs> SixthEvent {
        add {
            System.EventHandler<CategoryChangedArgs> current = categoryChangedHandler;
            System.EventHandler<CategoryChangedArgs> original;
            do {
                original = current;
                System.EventHandler<CategoryChangedArgs> updated = (System.EventHandler<CategoryChangedArgs>)CombineDelegates(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref categoryChangedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        // Concurrent removals from categoryChangedHandler each retry until their snapshot matches
        // the field, so two removes cannot cancel each other out.
        remove {
            System.EventHandler<CategoryChangedArgs> current = categoryChangedHandler;
            System.EventHandler<CategoryChangedArgs> original;
            do {
                original = current;
                System.EventHandler<CategoryChangedArgs> updated = (System.EventHandler<CategoryChangedArgs>)RemoveDelegate(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref categoryChangedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
    /// <summary>
    /// SeventhEvent keeps its handlers in photoTaggedHandler, and its add and remove accessors both
    /// swap that field.
    /// </summary>
    public event System.EventHandler<PhotoTaggedArgs> SeventhEvent {
        add {
            System.EventHandler<PhotoTaggedArgs> current = photoTaggedHandler;
            System.EventHandler<PhotoTaggedArgs> original;
            do {
                original = current;
                System.EventHandler<PhotoTaggedArgs> updated = (System.EventHandler<PhotoTaggedArgs>)CombineDelegates(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref photoTaggedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        // The remove for photoTaggedHandler follows the add loop, changing only which helper
        // builds the new delegate.
        remove {
            System.EventHandler<PhotoTaggedArgs> current = photoTaggedHandler;
            System.EventHandler<PhotoTaggedArgs> original;
            do {
                original = current;
                System.EventHandler<PhotoTaggedArgs> updated = (System.EventHandler<PhotoTaggedArgs>)RemoveDelegate(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref photoTaggedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
    /// <summary>
    /// EighthEvent is stored in otherHandler6, which does not follow the naming of the other
    /// fields. It is still the one field that both of this event's accessors read and swap.
    /// </summary>
    public event System.EventHandler<BasketChangedArgs> EighthEvent {
        add {
            // This snapshot of otherHandler6 is what CombineDelegates extends and what
            // CompareExchange expects to still find in the field.
            System.EventHandler<BasketChangedArgs> current = otherHandler6;
            System.EventHandler<BasketChangedArgs> original;
            do {
                original = current;
                System.EventHandler<BasketChangedArgs> updated = (System.EventHandler<BasketChangedArgs>)CombineDelegates(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref otherHandler6, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        // Removal works on otherHandler6 as well. Pointing this accessor at any other field would
        // let handlers added here never be removed.
        remove {
            System.EventHandler<BasketChangedArgs> current = otherHandler6;
            System.EventHandler<BasketChangedArgs> original;
            do {
                original = current;
                System.EventHandler<BasketChangedArgs> updated = (System.EventHandler<BasketChangedArgs>)RemoveDelegate(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref otherHandler6, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
    /// <summary>
    /// NinthEvent keeps its subscribers in reviewPostedHandler and uses the same lock-free add and
    /// remove loops.
    /// </summary>
    public event System.EventHandler<ReviewPostedArgs> NinthEvent {
        add {
            System.EventHandler<ReviewPostedArgs> current = reviewPostedHandler;
            System.EventHandler<ReviewPostedArgs> original;
            do {
                original = current;
                System.EventHandler<ReviewPostedArgs> updated = (System.EventHandler<ReviewPostedArgs>)CombineDelegates(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref reviewPostedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        // The remove for reviewPostedHandler retries on the value CompareExchange returns until no
        // other thread has moved the field in between.
        remove {
            System.EventHandler<ReviewPostedArgs> current = reviewPostedHandler;
            System.EventHandler<ReviewPostedArgs> original;
            do {
                original = current;
                System.EventHandler<ReviewPostedArgs> updated = (System.EventHandler<ReviewPostedArgs>)RemoveDelegate(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref reviewPostedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
    /// <summary>
    /// TenthEvent keeps its subscribers in noteSavedHandler and follows the same accessor pattern
    /// as the other nine events.
    /// </summary>
    public event System.EventHandler<NoteSavedArgs> TenthEvent {
        add {
            System.EventHandler<NoteSavedArgs> current = noteSavedHandler;
            System.EventHandler<NoteSavedArgs> original;
            do {
                original = current;
                System.EventHandler<NoteSavedArgs> updated = (System.EventHandler<NoteSavedArgs>)CombineDelegates(original, value);
                current = System.Threading.Interlocked.CompareExchange(ref noteSavedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
        // The remove for noteSavedHandler builds a reduced delegate from its snapshot and stores
        // it only if the field is unchanged.
        remove {
            System.EventHandler<NoteSavedArgs> current = noteSavedHandler;
            System.EventHandler<NoteSavedArgs> original;
            do {
                original = current;
                System.EventHandler<NoteSavedArgs> updated = (System.EventHandler<NoteSavedArgs>)RemoveDelegate(original, value);
                // As in every accessor here, a thread may pass through the loop several times
                // under contention. Each extra pass happens only because another thread's update
                // went in first.
                current = System.Threading.Interlocked.CompareExchange(ref noteSavedHandler, updated, original);
            } while (!ReferenceEquals(current, original));
        }
    }
}
