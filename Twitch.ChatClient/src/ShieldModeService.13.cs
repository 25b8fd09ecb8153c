/*
 * Holds the shared state of a chat service class that is split over several partial declarations:
 * the current user, a set of private handler fields, load flags, entry counters, two fixed limits,
 * and a series of public events. Each event's add and remove accessors update one handler field
 * without a lock. They read the field, build a new handler value from it with CombineDelegates2 or
 * RemoveDelegate2, and publish that value with Interlocked.CompareExchange, retrying if another
 * thread changed the field in between. Subscribers can therefore attach and detach from any thread
 * while other code reads the same fields to raise the events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Twitch.Common.Models;

public partial class ShieldModeService : ChatClientBase
{
	/// <summary>
	/// Backing store for CurrentUser; only code inside this class can replace it, through the
	/// private setter.
	/// </summary>
	private TwitchUser currentUser;
	private EventHandler<FollowStateArgs> statusChanged;
	private EventHandler<OnlineStatusArgs> updateRequested;
	private EventHandler<ChatMessageEventArgs> MessageReceived;
	private EventHandler<ProfileUpdateArgs> profileUpdatedHandler;
	private EventHandler<NoticeEventArgs2> NoticeReceived;
	private EventHandler<UserStateEventArgs> UserStateChanged;
	private EventHandler<SubscriptionEventArgs> SubscriptionReceived;
	private EventHandler<RoomStateEventArgs> RoomStateChanged;
	private EventHandler<EmoteRecord> chatStateChangedHandler;
	private EventHandler<List<Subscription>> ViewersUpdated;
	private EventHandler<List<Subscription>> itemsLoadedHandler;
	private EventHandler<MessageEventArgs> MessageReceived2;
	private EventHandler<NoticeEventArgs> NoticeReceived2;
	private EventHandler<UserEventArgs> UserStateChanged2;
	private EventHandler Disconnected;
	private EventHandler<ClearChatEventArgs> ClearChatReceived;
	private EventHandler<ValueChangedEventArgs> valueChanged;
	private EventHandler<ValueFailedEventArgs> valueFailed;

	public TwitchUser CurrentUser
	{
		get => currentUser;
		private set => currentUser = value;
	}
	/// <summary>
	/// Recomputed through GetUserName on every read from whatever CurrentUser holds at that moment,
	/// so it follows later changes to the user rather than caching a name.
	/// </summary>
	private string CurrentUserName => GetUserName(CurrentUser);

	private bool isLoaded = false;
	private bool isDirty = false;
	private bool isDisposed = false;
	private int entryIndex = 0;
	private int entryCount = 0;
	private const int _maxUserJoinsPerSecond = 50;
	private const int maxPageSize = 50;

	/// <summary>
	/// Subscribers are stored in statusChanged, and every event below repeats this same retry loop
	/// on its own field.
	/// </summary>
	public event EventHandler<FollowStateArgs> FollowStateChanged
	{
		add
		{
			EventHandler<FollowStateArgs> current = statusChanged;
			EventHandler<FollowStateArgs> original;
			do
			{
				original = current;
				// The explicit cast converts the helper's result to the field's type; a result of
				// any other delegate type would throw InvalidCastException here, before the field
				// is touched.
				var combined = (EventHandler<FollowStateArgs>)CombineDelegates2(original, value);
				// CompareExchange writes combined only if the field still equals original, and
				// always returns the value the field held. For example, thread 1 reads null and
				// builds {A} while thread 2 stores {B}. Thread 1's exchange then returns {B},
				// which differs from null, so it loops, combines A into {B} and stores {B, A}, and
				// neither handler is lost.
				current = Interlocked.CompareExchange(ref statusChanged, combined, original);
			} while (current != original);
		}
		// Removal mirrors the add loop with RemoveDelegate2, so a concurrent add or remove forces
		// a retry on the newer value instead of being overwritten.
		remove
		{
			EventHandler<FollowStateArgs> current = statusChanged;
			EventHandler<FollowStateArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<FollowStateArgs>)RemoveDelegate2(original, value);
				current = Interlocked.CompareExchange(ref statusChanged, remaining, original);
			} while (current != original);
		}
	}

	/// <summary>
	/// Same lock-free add and remove as FollowStateChanged, with subscribers kept in
	/// updateRequested.
	/// </summary>
	public event EventHandler<OnlineStatusArgs> OnlineStatusChanged
	{
		add
		{
			EventHandler<OnlineStatusArgs> current = updateRequested;
			EventHandler<OnlineStatusArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<OnlineStatusArgs>)CombineDelegates2(original, value);
				current = Interlocked.CompareExchange(ref updateRequested, combined, original);
			} while (current != original);
		}
		remove
		{
			EventHandler<OnlineStatusArgs> current = updateRequested;
			EventHandler<OnlineStatusArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<OnlineStatusArgs>)RemoveDelegate2(original, value);
				current = Interlocked.CompareExchange(ref updateRequested, remaining, original);
			} while (current != original);
		}
	}

	/// <summary>
	/// Stores subscribers in the field named MessageReceived, so code that raises this event must
	/// invoke that field.
	/// </summary>
	public event EventHandler<ChatMessageEventArgs> MessageReceived3
	{
		add
		{
			EventHandler<ChatMessageEventArgs> current = MessageReceived;
			EventHandler<ChatMessageEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ChatMessageEventArgs>)CombineDelegates2(original, value);
				current = Interlocked.CompareExchange(ref MessageReceived, combined, original);
			} while (current != original);
		}
		remove
		{
			EventHandler<ChatMessageEventArgs> current = MessageReceived;
			EventHandler<ChatMessageEventArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<ChatMessageEventArgs>)RemoveDelegate2(original, value);
				current = Interlocked.CompareExchange(ref MessageReceived, remaining, original);
			} while (current != original);
		}
	}

	/// <summary>
	/// Subscribers are kept in profileUpdatedHandler, using the same compare-and-retry add and
	/// remove.
	/// </summary>
	public event EventHandler<ProfileUpdateArgs> ProfileUpdated
	{
		add
		{
			EventHandler<ProfileUpdateArgs> current = profileUpdatedHandler;
			EventHandler<ProfileUpdateArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ProfileUpdateArgs>)CombineDelegates2(original, value);
				current = Interlocked.CompareExchange(ref profileUpdatedHandler, combined, original);
			} while (current != original);
		}
		remove
		{
			EventHandler<ProfileUpdateArgs> current = profileUpdatedHandler;
			EventHandler<ProfileUpdateArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<ProfileUpdateArgs>)RemoveDelegate2(original, value);
				current = Interlocked.CompareExchange(ref profileUpdatedHandler, remaining, original);
			} while (current != original);
		}
	}

	/// <summary>
	/// Subscribers of SubscriptionChanged live in the NoticeReceived field, typed
	/// EventHandler&lt;NoticeEventArgs2&gt;; raising this event means invoking that field.
	/// </summary>
	public event EventHandler<NoticeEventArgs2> SubscriptionChanged
	{
		add
		{
			EventHandler<NoticeEventArgs2> current = NoticeReceived;
			EventHandler<NoticeEventArgs2> original;
			do
			{
				original = current;
				var combined = (EventHandler<NoticeEventArgs2>)CombineDelegates2(original, value);
				current = Interlocked.CompareExchange(ref NoticeReceived, combined, original);
			} while (current != original);
		}
		remove
		{
			EventHandler<NoticeEventArgs2> current = NoticeReceived;
			EventHandler<NoticeEventArgs2> original;
			do
			{
				original = current;
				var remaining = (EventHandler<NoticeEventArgs2>)RemoveDelegate2(original, value);
				current = Interlocked.CompareExchange(ref NoticeReceived, remaining, original);
			} while (current != original);
		}
	}

	/// <summary>
	/// BanStatusChanged keeps its subscribers in the UserStateChanged field and carries
	/// UserStateEventArgs.
	/// </summary>
	public event EventHandler<UserStateEventArgs> BanStatusChanged
	{
		add
		{
			EventHandler<UserStateEventArgs> current = UserStateChanged;
			EventHandler<UserStateEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<UserStateEventArgs>)CombineDelegates2(original, value);
				current = Interlocked.CompareExchange(ref UserStateChanged, combined, original);
			} while (current != original);
		}
		remove
		{
			EventHandler<UserStateEventArgs> current = UserStateChanged;
			EventHandler<UserStateEventArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<UserStateEventArgs>)RemoveDelegate2(original, value);
				current = Interlocked.CompareExchange(ref UserStateChanged, remaining, original);
			} while (current != original);
		}
	}

	/// <summary>
	/// ModeratorChanged keeps its subscribers in the SubscriptionReceived field and carries
	/// SubscriptionEventArgs.
	/// </summary>
	public event EventHandler<SubscriptionEventArgs> ModeratorChanged
	{
		add
		{
			EventHandler<SubscriptionEventArgs> current = SubscriptionReceived;
			EventHandler<SubscriptionEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<SubscriptionEventArgs>)CombineDelegates2(original, value);
				current = Interlocked.CompareExchange(ref SubscriptionReceived, combined, original);
			} while (current != original);
		}
		remove
		{
			EventHandler<SubscriptionEventArgs> current = SubscriptionReceived;
			EventHandler<SubscriptionEventArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<SubscriptionEventArgs>)RemoveDelegate2(original, value);
				current = Interlocked.CompareExchange(ref SubscriptionReceived, remaining, original);
			} while (current != original);
		}
	}

	/// <summary>
	/// FollowerCountChanged keeps its subscribers in the RoomStateChanged field and carries
	/// RoomStateEventArgs.
	/// </summary>
	public event EventHandler<RoomStateEventArgs> FollowerCountChanged
	{
		add
		{
			EventHandler<RoomStateEventArgs> current = RoomStateChanged;
			EventHandler<RoomStateEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<RoomStateEventArgs>)CombineDelegates2(original, value);
				current = Interlocked.CompareExchange(ref RoomStateChanged, combined, original);
			} while (current != original);
		}
		remove
		{
			EventHandler<RoomStateEventArgs> current = RoomStateChanged;
			EventHandler<RoomStateEventArgs> original;
			do
			{
				original = current;
				var remaining = (EventHandler<RoomStateEventArgs>)RemoveDelegate2(original, value);
				current = Interlocked.CompareExchange(ref RoomStateChanged, remaining, original);
			} while (current != original);
		}
	}

	/// <summary>
	/// ChatStateChanged keeps its subscribers in chatStateChangedHandler, and its handlers receive
	/// an EmoteRecord as the event argument.
	/// </summary>
	public event EventHandler<EmoteRecord> ChatStateChanged
	{
		add
		{
			EventHandler<EmoteRecord> current = chatStateChangedHandler;
			EventHandler<EmoteRecord> original;
			do
			{
				original = current;
				var combined = (EventHandler<EmoteRecord>)CombineDelegates2(original, value);
				current = Interlocked.CompareExchange(ref chatStateChangedHandler, combined, original);
			} while (current != original);
		}
		remove
		{
			EventHandler<EmoteRecord> current = chatStateChangedHandler;
			EventHandler<EmoteRecord> original;
			do
			{
				original = current;
				var remaining = (EventHandler<EmoteRecord>)RemoveDelegate2(original, value);
				// The loop stops only once the exchange returns the snapshot the new value was
				// built from, which means this removal was the one that landed.
				current = Interlocked.CompareExchange(ref chatStateChangedHandler, remaining, original);
			} while (current != original);
		}
	}
}
