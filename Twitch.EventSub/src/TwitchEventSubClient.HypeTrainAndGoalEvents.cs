/*
 * Exposes eleven public events, each backed by its own private handler field, with add and remove
 * accessors that update that field without taking a lock. Each accessor reads the field into a
 * local, builds a new handler list from that snapshot through the class's CombineDelegates or
 * RemoveDelegate helper, and tries to publish it with Interlocked.CompareExchange. If another
 * thread changed the field in between, the accessor retries with the value it just saw.
 * Subscribers attach with += and detach with -= from any thread, in any order, and the other
 * members of the partial class read the same fields.
 */
using System;
using System.Threading;

public partial class TwitchEventSubClient
{
	/// <summary>
	/// Subscribing to Ready changes productAddedHandler, so this event is raised with
	/// ProductAddedArgs.
	/// </summary>
	public event EventHandler<ProductAddedArgs> Ready
	{
		add
		{
			// The field is read only once, before the loop; every retry takes its snapshot from
			// CompareExchange's return value instead.
			EventHandler<ProductAddedArgs> current = productAddedHandler;
			EventHandler<ProductAddedArgs> original;
			do
			{
				// The combined list is built from original, and the swap only succeeds if the
				// field still holds original, so a handler added concurrently is never lost. For
				// example, A reads H1, then B stores H1+H2. A's swap finds H1+H2, not H1, so
				// nothing is stored and the loop repeats with original = H1+H2, producing
				// H1+H2+value.
				original = current;
				// The cast turns the helper's result back into the field's handler type so it can
				// be passed to CompareExchange.
				var combined = (EventHandler<ProductAddedArgs>)CombineDelegates(original, value);
				// Stores combined only if productAddedHandler still holds original. Either way it returns
				// what the field held, and that value feeds the next attempt.
				current = Interlocked.CompareExchange(ref productAddedHandler, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		// Removal uses the same retry loop as add, with RemoveDelegate in place of
		// CombineDelegates.
		remove
		{
			EventHandler<ProductAddedArgs> current = productAddedHandler;
			EventHandler<ProductAddedArgs> original;
			do
			{
				original = current;
				// Because remaining comes from the snapshot, an add by another thread that lands
				// first makes the swap fail. The removal is then applied again to the list that
				// includes the new handler.
				var remaining = (EventHandler<ProductAddedArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref productAddedHandler, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}

	/// <summary>
	/// Closed3 repeats the pattern over shipmentDispatchedHandler. The accessors of the eleven
	/// events share only the two helpers, so a change to this loop has to be copied into each one
	/// by hand.
	/// </summary>
	public event EventHandler<ShipmentDispatchedArgs> Closed3
	{
		add
		{
			EventHandler<ShipmentDispatchedArgs> current = shipmentDispatchedHandler;
			EventHandler<ShipmentDispatchedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ShipmentDispatchedArgs>)CombineDelegates(original, value);
				// Success is decided by reference identity. A field replaced by a different
				// delegate instance counts as changed and causes a retry, even if that instance
				// holds the same handlers.
				current = Interlocked.CompareExchange(ref shipmentDispatchedHandler, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		remove
		{
			EventHandler<ShipmentDispatchedArgs> current = shipmentDispatchedHandler;
			EventHandler<ShipmentDispatchedArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<ShipmentDispatchedArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref shipmentDispatchedHandler, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}

	/// <summary>
	/// Opened4 writes otherHandler4 and carries ScheduleChangedArgs.
	/// </summary>
	public event EventHandler<ScheduleChangedArgs> Opened4
	{
		add
		{
			EventHandler<ScheduleChangedArgs> current = otherHandler4;
			EventHandler<ScheduleChangedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ScheduleChangedArgs>)CombineDelegates(original, value);
				// A failed swap leaves otherHandler4 untouched, so a failed attempt never leaves a
				// half-built list in the field.
				current = Interlocked.CompareExchange(ref otherHandler4, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		remove
		{
			EventHandler<ScheduleChangedArgs> current = otherHandler4;
			EventHandler<ScheduleChangedArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<ScheduleChangedArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref otherHandler4, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}

	/// <summary>
	/// Updated writes imageUploadedHandler with the same add and remove loops.
	/// </summary>
	public event EventHandler<ImageUploadedArgs> Updated
	{
		add
		{
			EventHandler<ImageUploadedArgs> current = imageUploadedHandler;
			EventHandler<ImageUploadedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ImageUploadedArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref imageUploadedHandler, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		remove
		{
			EventHandler<ImageUploadedArgs> current = imageUploadedHandler;
			EventHandler<ImageUploadedArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<ImageUploadedArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref imageUploadedHandler, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}

	/// <summary>
	/// Saved2 writes inviteSentHandler and carries InviteSentArgs.
	/// </summary>
	public event EventHandler<InviteSentArgs> Saved2
	{
		add
		{
			EventHandler<InviteSentArgs> current = inviteSentHandler;
			EventHandler<InviteSentArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<InviteSentArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref inviteSentHandler, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		remove
		{
			EventHandler<InviteSentArgs> current = inviteSentHandler;
			EventHandler<InviteSentArgs> original;
			do
			{
				original = current;
				// Whatever RemoveDelegate returns, including when value is not in the list, is
				// what gets published here.
				var remaining = (EventHandler<InviteSentArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref inviteSentHandler, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}

	/// <summary>
	/// Loaded3 writes orderPlacedHandler and carries OrderPlacedArgs.
	/// </summary>
	public event EventHandler<OrderPlacedArgs> Loaded3
	{
		add
		{
			EventHandler<OrderPlacedArgs> current = orderPlacedHandler;
			EventHandler<OrderPlacedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<OrderPlacedArgs>)CombineDelegates(original, value);
				// When several threads subscribe at once, each swap that succeeds makes the others
				// retry. Every handler is still added exactly once per += call.
				current = Interlocked.CompareExchange(ref orderPlacedHandler, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		remove
		{
			EventHandler<OrderPlacedArgs> current = orderPlacedHandler;
			EventHandler<OrderPlacedArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<OrderPlacedArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref orderPlacedHandler, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}

	/// <summary>
	/// Started4 writes bookingConfirmedHandler and carries BookingConfirmedArgs.
	/// </summary>
	public event EventHandler<BookingConfirmedArgs> Started4
	{
		add
		{
			EventHandler<BookingConfirmedArgs> current = bookingConfirmedHandler;
			EventHandler<BookingConfirmedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<BookingConfirmedArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref bookingConfirmedHandler, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		remove
		{
			EventHandler<BookingConfirmedArgs> current = bookingConfirmedHandler;
			EventHandler<BookingConfirmedArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<BookingConfirmedArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref bookingConfirmedHandler, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}

	/// <summary>
	/// Stopped2 writes otherHandler5 and carries TargetReachedArgs.
	/// </summary>
	public event EventHandler<TargetReachedArgs> Stopped2
	{
		add
		{
			EventHandler<TargetReachedArgs> current = otherHandler5;
			EventHandler<TargetReachedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<TargetReachedArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref otherHandler5, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		remove
		{
			EventHandler<TargetReachedArgs> current = otherHandler5;
			EventHandler<TargetReachedArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<TargetReachedArgs>)RemoveDelegate(original, value);
				// When removal contends with another thread, the swap is retried until it succeeds
				// against an unchanged otherHandler5.
				current = Interlocked.CompareExchange(ref otherHandler5, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}

	/// <summary>
	/// Failed writes subscriptionRenewedHandler and carries SubscriptionRenewedArgs.
	/// </summary>
	public event EventHandler<SubscriptionRenewedArgs> Failed
	{
		add
		{
			EventHandler<SubscriptionRenewedArgs> current = subscriptionRenewedHandler;
			EventHandler<SubscriptionRenewedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<SubscriptionRenewedArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref subscriptionRenewedHandler, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		remove
		{
			EventHandler<SubscriptionRenewedArgs> current = subscriptionRenewedHandler;
			EventHandler<SubscriptionRenewedArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<SubscriptionRenewedArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref subscriptionRenewedHandler, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}

	/// <summary>
	/// Refreshed writes refundIssuedHandler and carries RefundIssuedArgs.
	/// </summary>
	public event EventHandler<RefundIssuedArgs> Refreshed
	{
		add
		{
			EventHandler<RefundIssuedArgs> current = refundIssuedHandler;
			EventHandler<RefundIssuedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<RefundIssuedArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref refundIssuedHandler, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		remove
		{
			EventHandler<RefundIssuedArgs> current = refundIssuedHandler;
			EventHandler<RefundIssuedArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<RefundIssuedArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref refundIssuedHandler, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}

	/// <summary>
	/// Cleared writes paymentFailedHandler and carries PaymentFailedArgs. It is the last of the
	/// eleven events built on this pattern.
	/// </summary>
	public event EventHandler<PaymentFailedArgs> Cleared
	{
		add
		{
			EventHandler<PaymentFailedArgs> current = paymentFailedHandler;
			EventHandler<PaymentFailedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<PaymentFailedArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref paymentFailedHandler, combined, original);
			}
			while (!ReferenceEquals(current, original));
		}
		remove
		{
			EventHandler<PaymentFailedArgs> current = paymentFailedHandler;
			EventHandler<PaymentFailedArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<PaymentFailedArgs>)RemoveDelegate(original, value);
				// As in every remove accessor, the loop ends only after paymentFailedHandler has
				// been replaced in a single swap with the list computed from the value it held at
				// that moment.
				current = Interlocked.CompareExchange(ref paymentFailedHandler, remaining, original);
			}
			while (!ReferenceEquals(current, original));
		}
	}
}
