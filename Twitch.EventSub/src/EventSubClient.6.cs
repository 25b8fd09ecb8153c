/*
 * Exposes eleven public events whose add and remove accessors update private delegate fields
 * without a lock. Each accessor reads its field and builds a new value from it with the
 * CombineHandlers or RemoveHandler helper. It then publishes that value with
 * Interlocked.CompareExchange, repeating whenever another thread changed the field in between.
 * Every event keeps its handlers in exactly one field and no two events share a field, so
 * subscriptions to different events never contend. Several backing field names do not match their
 * event names, so read the mapping from each accessor.
 */
using System;

public partial class EventSubClient {
    /// <summary>
    /// Subscribers attached here are stored in adBreakHandler. The accessors below rewrite that
    /// field only through a compare-and-swap retry loop, so concurrent add and remove calls from
    /// several threads cannot overwrite one another's change.
    /// </summary>
    public event EventHandler<BadgeEventArgs> Opened {
        add {
            // previous holds the snapshot the new value was built from, and updated holds the
            // candidate that replaces it. Both are reassigned on every pass of the loop.
            EventHandler<BadgeEventArgs> previous = default, updated = default;
            // A plain read gives the first snapshot. If it is already stale, the first
            // CompareExchange simply fails and the loop retries with the value that call returns.
            var current = adBreakHandler;
            // The loop ends only when the exchange found the same instance the candidate was built
            // from. The while test casts both sides to object so it compares references rather
            // than using the delegate equality operator, which compares invocation lists.
            do {
                previous = current;
                // The helper's result is cast back to the event's delegate type. A result of some
                // other type would throw InvalidCastException here, before the field is touched.
                updated = (EventHandler<BadgeEventArgs>)CombineHandlers(previous, value);
                // CompareExchange stores updated only if adBreakHandler still holds previous, and
                // returns whatever it found. Example: thread A reads X, then thread B swaps X for
                // Y. A's exchange sees Y, leaves the field alone and returns Y. The loop test sees
                // that Y differs from X, so A rebuilds from Y and tries again.
                current = System.Threading.Interlocked.CompareExchange<EventHandler<BadgeEventArgs>>(ref adBreakHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
        // Removal uses the same retry loop as add and differs only in the helper that derives the
        // new value.
        remove {
            EventHandler<BadgeEventArgs> previous = default, updated = default;
            var current = adBreakHandler;
            do {
                previous = current;
                // The new value is derived from the same snapshot that the exchange below compares
                // against, so a removal computed from stale state is never published.
                updated = (EventHandler<BadgeEventArgs>)RemoveHandler(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<BadgeEventArgs>>(ref adBreakHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
    /// <summary>
    /// Closed3 keeps its handlers in channelPointAddHandler and uses the same lock-free add and
    /// remove pattern as Opened.
    /// </summary>
    public event EventHandler<VaultEventArgs> Closed3 {
        add {
            EventHandler<VaultEventArgs> previous = default, updated = default;
            var current = channelPointAddHandler;
            do {
                previous = current;
                updated = (EventHandler<VaultEventArgs>)CombineHandlers(previous, value);
                // If the exchange loses a race, the value it returns becomes the next snapshot, so
                // a retry never rereads the field separately.
                current = System.Threading.Interlocked.CompareExchange<EventHandler<VaultEventArgs>>(ref channelPointAddHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
        remove {
            EventHandler<VaultEventArgs> previous = default, updated = default;
            var current = channelPointAddHandler;
            do {
                previous = current;
                updated = (EventHandler<VaultEventArgs>)RemoveHandler(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<VaultEventArgs>>(ref channelPointAddHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
    /// <summary>
    /// DataReceived2 is backed by channelPointRemoveHandler, which receives both additions and
    /// removals through these accessors.
    /// </summary>
    public event EventHandler<WalletEventArgs> DataReceived2 {
        add {
            EventHandler<WalletEventArgs> previous = default, updated = default;
            var current = channelPointRemoveHandler;
            do {
                previous = current;
                updated = (EventHandler<WalletEventArgs>)CombineHandlers(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<WalletEventArgs>>(ref channelPointRemoveHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
        remove {
            EventHandler<WalletEventArgs> previous = default, updated = default;
            var current = channelPointRemoveHandler;
            do {
                previous = current;
                updated = (EventHandler<WalletEventArgs>)RemoveHandler(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<WalletEventArgs>>(ref channelPointRemoveHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
    /// <summary>
    /// Connected2 stores its subscribers in charityHandler.
    /// </summary>
    public event EventHandler<GrantEventArgs> Connected2 {
        add {
            EventHandler<GrantEventArgs> previous = default, updated = default;
            var current = charityHandler;
            do {
                previous = current;
                updated = (EventHandler<GrantEventArgs>)CombineHandlers(previous, value);
                // Under contention this may run several passes, each building a fresh candidate.
                // Only the candidate whose snapshot still matches the field is kept, and the
                // others are discarded.
                current = System.Threading.Interlocked.CompareExchange<EventHandler<GrantEventArgs>>(ref charityHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
        remove {
            EventHandler<GrantEventArgs> previous = default, updated = default;
            var current = charityHandler;
            do {
                previous = current;
                updated = (EventHandler<GrantEventArgs>)RemoveHandler(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<GrantEventArgs>>(ref charityHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
    /// <summary>
    /// Disconnected is backed by disconnected2. These accessors replace the field as a whole
    /// through CompareExchange rather than changing the delegate it points to.
    /// </summary>
    public event EventHandler<ShipmentEventArgs> Disconnected {
        add {
            EventHandler<ShipmentEventArgs> previous = default, updated = default;
            var current = disconnected2;
            do {
                previous = current;
                updated = (EventHandler<ShipmentEventArgs>)CombineHandlers(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<ShipmentEventArgs>>(ref disconnected2, updated, previous);
            } while ((object)current != (object)previous);
        }
        remove {
            EventHandler<ShipmentEventArgs> previous = default, updated = default;
            var current = disconnected2;
            do {
                previous = current;
                updated = (EventHandler<ShipmentEventArgs>)RemoveHandler(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<ShipmentEventArgs>>(ref disconnected2, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
    /// <summary>
    /// ErrorRaised keeps its handlers in conduitHandler.
    /// </summary>
    public event EventHandler<VoucherEventArgs> ErrorRaised {
        add {
            EventHandler<VoucherEventArgs> previous = default, updated = default;
            var current = conduitHandler;
            do {
                previous = current;
                updated = (EventHandler<VoucherEventArgs>)CombineHandlers(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<VoucherEventArgs>>(ref conduitHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
        remove {
            EventHandler<VoucherEventArgs> previous = default, updated = default;
            var current = conduitHandler;
            do {
                previous = current;
                // When a remove races with an add on conduitHandler, one of them wins the exchange
                // and the other retries from the winner's result, so neither change is lost.
                updated = (EventHandler<VoucherEventArgs>)RemoveHandler(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<VoucherEventArgs>>(ref conduitHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
    /// <summary>
    /// Started3 is backed by the field started.
    /// </summary>
    public event EventHandler<TokenEventArgs> Started3 {
        add {
            EventHandler<TokenEventArgs> previous = default, updated = default;
            var current = started;
            do {
                previous = current;
                // value is passed to CombineHandlers without a null check, so a null subscriber is
                // handled however that helper treats it.
                updated = (EventHandler<TokenEventArgs>)CombineHandlers(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<TokenEventArgs>>(ref started, updated, previous);
            } while ((object)current != (object)previous);
        }
        remove {
            EventHandler<TokenEventArgs> previous = default, updated = default;
            var current = started;
            do {
                previous = current;
                updated = (EventHandler<TokenEventArgs>)RemoveHandler(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<TokenEventArgs>>(ref started, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
    /// <summary>
    /// Stopped2 keeps its handlers in shoutoutHandler.
    /// </summary>
    public event EventHandler<InvoiceEventArgs> Stopped2 {
        add {
            EventHandler<InvoiceEventArgs> previous = default, updated = default;
            var current = shoutoutHandler;
            do {
                previous = current;
                updated = (EventHandler<InvoiceEventArgs>)CombineHandlers(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<InvoiceEventArgs>>(ref shoutoutHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
        remove {
            EventHandler<InvoiceEventArgs> previous = default, updated = default;
            var current = shoutoutHandler;
            do {
                previous = current;
                updated = (EventHandler<InvoiceEventArgs>)RemoveHandler(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<InvoiceEventArgs>>(ref shoutoutHandler, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
    /// <summary>
    /// Saving is backed by the field saving, whose name differs from the event's only in case.
    /// </summary>
    public event EventHandler<OfferEventArgs> Saving {
        add {
            EventHandler<OfferEventArgs> previous = default, updated = default;
            var current = saving;
            do {
                previous = current;
                updated = (EventHandler<OfferEventArgs>)CombineHandlers(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<OfferEventArgs>>(ref saving, updated, previous);
            } while ((object)current != (object)previous);
        }
        remove {
            EventHandler<OfferEventArgs> previous = default, updated = default;
            var current = saving;
            do {
                previous = current;
                updated = (EventHandler<OfferEventArgs>)RemoveHandler(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<OfferEventArgs>>(ref saving, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
    /// <summary>
    /// Saved is backed by saved2.
    /// </summary>
    public event EventHandler<OrderEventArgs> Saved {
        add {
            EventHandler<OrderEventArgs> previous = default, updated = default;
            var current = saved2;
            do {
                previous = current;
                updated = (EventHandler<OrderEventArgs>)CombineHandlers(previous, value);
                // The exchange targets saved2 by reference, so the compare and the store happen as
                // one atomic step on that field alone.
                current = System.Threading.Interlocked.CompareExchange<EventHandler<OrderEventArgs>>(ref saved2, updated, previous);
            } while ((object)current != (object)previous);
        }
        remove {
            EventHandler<OrderEventArgs> previous = default, updated = default;
            var current = saved2;
            do {
                previous = current;
                updated = (EventHandler<OrderEventArgs>)RemoveHandler(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<OrderEventArgs>>(ref saved2, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
    /// <summary>
    /// Refreshed stores its handlers in followV2Handler, the last of the eleven backing fields.
    /// </summary>
    public event EventHandler<QuoteEventArgs> Refreshed {
        add {
            EventHandler<QuoteEventArgs> previous = default, updated = default;
            var current = followV2Handler;
            do {
                previous = current;
                updated = (EventHandler<QuoteEventArgs>)CombineHandlers(previous, value);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<QuoteEventArgs>>(ref followV2Handler, updated, previous);
            } while ((object)current != (object)previous);
        }
        remove {
            EventHandler<QuoteEventArgs> previous = default, updated = default;
            var current = followV2Handler;
            do {
                previous = current;
                updated = (EventHandler<QuoteEventArgs>)RemoveHandler(previous, value);
                // The loop exits only after this exchange has actually published the removal to
                // followV2Handler.
                current = System.Threading.Interlocked.CompareExchange<EventHandler<QuoteEventArgs>>(ref followV2Handler, updated, previous);
            } while ((object)current != (object)previous);
        }
    }
}
