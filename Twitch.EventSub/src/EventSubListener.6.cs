/*
 * Keeps ten handler fields and exposes each through an event whose add and remove accessors update
 * the field without taking a lock. Each accessor reads the field, builds a new handler from that
 * snapshot and the incoming value through CombineDelegates or RemoveDelegate, and publishes it
 * with Interlocked.CompareExchange, retrying if another thread changed the field in between. Event
 * names and payload types pair as declared: Saved carries ChannelChatMessagePayload and Reset
 * carries ChannelVipAddPayload. Subscribers must therefore match the payload type, not the name.
 */
using System;
using System.Threading;

public partial class EventSubListener {
	/// <summary>
	/// Backing field for Changed. It is null until the first add succeeds, and being private, only
	/// code inside this class can invoke it.
	/// </summary>
	private EventHandler<ChangedArgs> changedHandler;

	public event EventHandler<ChangedArgs> Changed {
		add {
			// The field is read once before the loop. Later passes reuse the value CompareExchange
			// returned rather than reading the field again.
			EventHandler<ChangedArgs> eventHandler = this.changedHandler;
			EventHandler<ChangedArgs> eventHandler2;
			do {
				// eventHandler2 is the value this pass expects to still be in the field, and the
				// new handler is built from it.
				eventHandler2 = eventHandler;
				// The candidate is built from the snapshot, not the live field. The field is
				// written only by the CompareExchange below.
				EventHandler<ChangedArgs> value2 = (EventHandler<ChangedArgs>)CombineDelegates(eventHandler2, value);
				// CompareExchange stores value2 only if the field still holds eventHandler2, and
				// it returns whatever the field held. For example, if A and B both read null and A
				// stores first, B's exchange returns A's handler. B then loops and combines with
				// A's handler, so neither subscription is lost.
				eventHandler = Interlocked.CompareExchange(ref this.changedHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
		remove {
			// Removal uses the same retry pattern as add, with RemoveDelegate computing the
			// reduced handler from the snapshot.
			EventHandler<ChangedArgs> eventHandler = this.changedHandler;
			EventHandler<ChangedArgs> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChangedArgs> value2 = (EventHandler<ChangedArgs>)RemoveDelegate(eventHandler2, value);
				// If another thread added or removed in between, the removal is recomputed against
				// that newer value, so the other thread's change is kept.
				eventHandler = Interlocked.CompareExchange(ref this.changedHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Backing field for Loaded2, whose payload type is ChannelAdBreakBeginPayload.
	/// </summary>
	private EventHandler<ChannelAdBreakBeginPayload> channelAdBreakBeginHandler;

	/// <summary>
	/// This repeats the Changed pattern. Each accessor loops until its exchange finds the exact
	/// snapshot it built from.
	/// </summary>
	public event EventHandler<ChannelAdBreakBeginPayload> Loaded2 {
		add {
			EventHandler<ChannelAdBreakBeginPayload> eventHandler = this.channelAdBreakBeginHandler;
			EventHandler<ChannelAdBreakBeginPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelAdBreakBeginPayload> value2 = (EventHandler<ChannelAdBreakBeginPayload>)CombineDelegates(eventHandler2, value);
				// A failed exchange hands back the current field value, which seeds the next pass
				// without a separate read.
				eventHandler = Interlocked.CompareExchange(ref this.channelAdBreakBeginHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
		remove {
			EventHandler<ChannelAdBreakBeginPayload> eventHandler = this.channelAdBreakBeginHandler;
			EventHandler<ChannelAdBreakBeginPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelAdBreakBeginPayload> value2 = (EventHandler<ChannelAdBreakBeginPayload>)RemoveDelegate(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelAdBreakBeginHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Backing field for Saved, whose payload type is ChannelChatMessagePayload.
	/// </summary>
	private EventHandler<ChannelChatMessagePayload> channelChatMessageHandler;

	/// <summary>
	/// The add and remove accessors follow the same compare-and-retry steps as Changed.
	/// </summary>
	public event EventHandler<ChannelChatMessagePayload> Saved {
		add {
			EventHandler<ChannelChatMessagePayload> eventHandler = this.channelChatMessageHandler;
			EventHandler<ChannelChatMessagePayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelChatMessagePayload> value2 = (EventHandler<ChannelChatMessagePayload>)CombineDelegates(eventHandler2, value);
				// The loop exits only when the returned value equals the snapshot, which means
				// this thread's value2 was stored.
				eventHandler = Interlocked.CompareExchange(ref this.channelChatMessageHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
		remove {
			EventHandler<ChannelChatMessagePayload> eventHandler = this.channelChatMessageHandler;
			EventHandler<ChannelChatMessagePayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelChatMessagePayload> value2 = (EventHandler<ChannelChatMessagePayload>)RemoveDelegate(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelChatMessageHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Backing field for Closed2, whose payload type is ChannelChatClearPayload.
	/// </summary>
	private EventHandler<ChannelChatClearPayload> channelChatClearHandler;

	/// <summary>
	/// Accessors use the same snapshot, build and exchange loop as the events above.
	/// </summary>
	public event EventHandler<ChannelChatClearPayload> Closed2 {
		add {
			EventHandler<ChannelChatClearPayload> eventHandler = this.channelChatClearHandler;
			EventHandler<ChannelChatClearPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelChatClearPayload> value2 = (EventHandler<ChannelChatClearPayload>)CombineDelegates(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelChatClearHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
		remove {
			EventHandler<ChannelChatClearPayload> eventHandler = this.channelChatClearHandler;
			EventHandler<ChannelChatClearPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelChatClearPayload> value2 = (EventHandler<ChannelChatClearPayload>)RemoveDelegate(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelChatClearHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Backing field for Opened3, whose payload type is ChannelChatNotificationPayload.
	/// </summary>
	private EventHandler<ChannelChatNotificationPayload> channelChatNotificationHandler;

	/// <summary>
	/// Unlike the other accessors, these use var and omit this, but the declared types and steps
	/// are the same as the others.
	/// </summary>
	public event EventHandler<ChannelChatNotificationPayload> Opened3 {
		add {
			EventHandler<ChannelChatNotificationPayload> eventHandler = channelChatNotificationHandler;
			EventHandler<ChannelChatNotificationPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				// The cast is needed because the result of CombineDelegates must be converted back
				// to the typed EventHandler before it can be exchanged into the field.
				var value2 = (EventHandler<ChannelChatNotificationPayload>)CombineDelegates(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref channelChatNotificationHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
		remove {
			EventHandler<ChannelChatNotificationPayload> eventHandler = channelChatNotificationHandler;
			EventHandler<ChannelChatNotificationPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				var value2 = (EventHandler<ChannelChatNotificationPayload>)RemoveDelegate(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref channelChatNotificationHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Backing field for Started, whose payload type is ChannelBanPayload.
	/// </summary>
	private EventHandler<ChannelBanPayload> channelBanHandler;

	/// <summary>
	/// Concurrent adds and removes on Started are serialised by the retry loop, not a lock. Under
	/// contention a thread may pass through the loop more than once.
	/// </summary>
	public event EventHandler<ChannelBanPayload> Started {
		add {
			EventHandler<ChannelBanPayload> eventHandler = this.channelBanHandler;
			EventHandler<ChannelBanPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelBanPayload> value2 = (EventHandler<ChannelBanPayload>)CombineDelegates(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelBanHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
		remove {
			EventHandler<ChannelBanPayload> eventHandler = this.channelBanHandler;
			EventHandler<ChannelBanPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelBanPayload> value2 = (EventHandler<ChannelBanPayload>)RemoveDelegate(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelBanHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Backing field for Stopped, whose payload type is ChannelUnbanPayload.
	/// </summary>
	private EventHandler<ChannelUnbanPayload> channelUnbanHandler;

	/// <summary>
	/// This uses the same lock-free add and remove as Started, on its own field, so the two events
	/// never contend with each other.
	/// </summary>
	public event EventHandler<ChannelUnbanPayload> Stopped {
		add {
			EventHandler<ChannelUnbanPayload> eventHandler = this.channelUnbanHandler;
			EventHandler<ChannelUnbanPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelUnbanPayload> value2 = (EventHandler<ChannelUnbanPayload>)CombineDelegates(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelUnbanHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
		remove {
			EventHandler<ChannelUnbanPayload> eventHandler = this.channelUnbanHandler;
			EventHandler<ChannelUnbanPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelUnbanPayload> value2 = (EventHandler<ChannelUnbanPayload>)RemoveDelegate(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelUnbanHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Backing field for ModeratorAdded, whose payload type is ChannelModeratorAddPayload.
	/// </summary>
	private EventHandler<ChannelModeratorAddPayload> channelModeratorAddHandler;

	/// <summary>
	/// Each accessor retries its exchange until no other thread has changed
	/// channelModeratorAddHandler since the snapshot.
	/// </summary>
	public event EventHandler<ChannelModeratorAddPayload> ModeratorAdded {
		add {
			EventHandler<ChannelModeratorAddPayload> eventHandler = this.channelModeratorAddHandler;
			EventHandler<ChannelModeratorAddPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelModeratorAddPayload> value2 = (EventHandler<ChannelModeratorAddPayload>)CombineDelegates(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelModeratorAddHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
		remove {
			EventHandler<ChannelModeratorAddPayload> eventHandler = this.channelModeratorAddHandler;
			EventHandler<ChannelModeratorAddPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelModeratorAddPayload> value2 = (EventHandler<ChannelModeratorAddPayload>)RemoveDelegate(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelModeratorAddHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Backing field for Failed2, whose payload type is ChannelModeratorRemovePayload.
	/// </summary>
	private EventHandler<ChannelModeratorRemovePayload> channelModeratorRemoveHandler;

	/// <summary>
	/// Accessors follow the shared pattern, and each pass rebuilds value2 from the latest snapshot
	/// instead of reusing the previous candidate.
	/// </summary>
	public event EventHandler<ChannelModeratorRemovePayload> Failed2 {
		add {
			EventHandler<ChannelModeratorRemovePayload> eventHandler = this.channelModeratorRemoveHandler;
			EventHandler<ChannelModeratorRemovePayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelModeratorRemovePayload> value2 = (EventHandler<ChannelModeratorRemovePayload>)CombineDelegates(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelModeratorRemoveHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
		remove {
			EventHandler<ChannelModeratorRemovePayload> eventHandler = this.channelModeratorRemoveHandler;
			EventHandler<ChannelModeratorRemovePayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelModeratorRemovePayload> value2 = (EventHandler<ChannelModeratorRemovePayload>)RemoveDelegate(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelModeratorRemoveHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Backing field for Reset, whose payload type is ChannelVipAddPayload.
	/// </summary>
	private EventHandler<ChannelVipAddPayload> channelVipAddHandler;

	/// <summary>
	/// The add and remove accessors mirror every other event here. Any edit to the retry loop
	/// should be made to all ten accessor pairs alike.
	/// </summary>
	public event EventHandler<ChannelVipAddPayload> Reset {
		add {
			EventHandler<ChannelVipAddPayload> eventHandler = this.channelVipAddHandler;
			EventHandler<ChannelVipAddPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelVipAddPayload> value2 = (EventHandler<ChannelVipAddPayload>)CombineDelegates(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref this.channelVipAddHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
		remove {
			EventHandler<ChannelVipAddPayload> eventHandler = this.channelVipAddHandler;
			EventHandler<ChannelVipAddPayload> eventHandler2;
			do {
				eventHandler2 = eventHandler;
				EventHandler<ChannelVipAddPayload> value2 = (EventHandler<ChannelVipAddPayload>)RemoveDelegate(eventHandler2, value);
				// The exchange targets channelVipAddHandler itself, so a failed pass leaves the
				// field as the other thread set it.
				eventHandler = Interlocked.CompareExchange(ref this.channelVipAddHandler, value2, eventHandler2);
			} while (eventHandler != eventHandler2);
		}
	}
}
