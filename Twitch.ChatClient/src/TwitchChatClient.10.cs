/*
 * Holds the client's current user and exposes nine public events whose subscriptions change
 * without locks. Each add and remove accessor reads the backing delegate field and builds a new
 * value from that snapshot with CombineDelegates2 or RemoveDelegate2. It then publishes the value
 * with Interlocked.CompareExchange, retrying until no other thread has changed the field in
 * between. The backing fields are declared at the end, along with boolean flags, counters and two
 * constants. CurrentUserName is derived from CurrentUser on every read, so it follows whatever the
 * private setter last stored.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Twitch.Common.Models;

public partial class TwitchChatClient : IrcClientBase
{
	/// <summary>
	/// Only code inside TwitchChatClient can replace the user, because the setter is private.
	/// Outside callers can only read it, and the getter returns the currentUser field directly.
	/// </summary>
	public TwitchUser CurrentUser
	{
		get
		{
			return this.currentUser;
		}
		private set
		{
			this.currentUser = value;
		}
	}

	public event EventHandler<UserChangedEventArgs> UserChanged
	{
		add
		{
			// Snapshot the current delegate. It becomes the expected value for the
			// compare-and-swap below.
			EventHandler<UserChangedEventArgs> eventHandler = this.userChanged;
			EventHandler<UserChangedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<UserChangedEventArgs> value2 = (EventHandler<UserChangedEventArgs>)CombineDelegates2(eventHandler2, value);
				// CompareExchange stores value2 only if the field still holds eventHandler2, and
				// it returns whatever the field held. If another thread subscribed in the
				// meantime, the return value differs and the loop rebuilds from that newer value,
				// so no subscription is lost. Example: the field holds A, and thread 1 adding B
				// and thread 2 adding C both snapshot A. Thread 2 swaps first. Thread 1's exchange
				// then returns the value built from A and C rather than A, so thread 1 retries and
				// builds on it.
				eventHandler = Interlocked.CompareExchange<EventHandler<UserChangedEventArgs>>(ref this.userChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			// Removal mirrors add: the snapshot is rebuilt through RemoveDelegate2 and the swap is
			// retried until it lands. A removal built on a stale value therefore never overwrites
			// a concurrent add.
			EventHandler<UserChangedEventArgs> eventHandler = this.userChanged;
			EventHandler<UserChangedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<UserChangedEventArgs> value2 = (EventHandler<UserChangedEventArgs>)RemoveDelegate2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<UserChangedEventArgs>>(ref this.userChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Uses the same lock-free pattern as UserChanged, backed by viewerJoined.
	/// </summary>
	public event EventHandler<ViewerJoinedEventArgs> ViewerJoined
	{
		add
		{
			EventHandler<ViewerJoinedEventArgs> eventHandler = this.viewerJoined;
			EventHandler<ViewerJoinedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ViewerJoinedEventArgs> value2 = (EventHandler<ViewerJoinedEventArgs>)CombineDelegates2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<ViewerJoinedEventArgs>>(ref this.viewerJoined, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<ViewerJoinedEventArgs> eventHandler = this.viewerJoined;
			EventHandler<ViewerJoinedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ViewerJoinedEventArgs> value2 = (EventHandler<ViewerJoinedEventArgs>)RemoveDelegate2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<ViewerJoinedEventArgs>>(ref this.viewerJoined, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Uses the same pattern, backed by viewerLeft.
	/// </summary>
	public event EventHandler<ViewerLeftEventArgs> ViewerLeft
	{
		add
		{
			EventHandler<ViewerLeftEventArgs> eventHandler = this.viewerLeft;
			EventHandler<ViewerLeftEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ViewerLeftEventArgs> value2 = (EventHandler<ViewerLeftEventArgs>)CombineDelegates2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<ViewerLeftEventArgs>>(ref this.viewerLeft, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<ViewerLeftEventArgs> eventHandler = this.viewerLeft;
			EventHandler<ViewerLeftEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ViewerLeftEventArgs> value2 = (EventHandler<ViewerLeftEventArgs>)RemoveDelegate2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<ViewerLeftEventArgs>>(ref this.viewerLeft, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Backed by messageReceived2, not by the messageReceived field, which holds an
	/// EventHandler&lt;DurationInfo&gt; instead.
	/// </summary>
	public event EventHandler<MessageArgs> MessageReceived
	{
		add
		{
			EventHandler<MessageArgs> eventHandler = this.messageReceived2;
			EventHandler<MessageArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<MessageArgs> value2 = (EventHandler<MessageArgs>)CombineDelegates2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<MessageArgs>>(ref this.messageReceived2, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<MessageArgs> eventHandler = this.messageReceived2;
			EventHandler<MessageArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<MessageArgs> value2 = (EventHandler<MessageArgs>)RemoveDelegate2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<MessageArgs>>(ref this.messageReceived2, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Subscribers receive CommunityGiftMessage payloads, and the combined handlers are stored in
	/// RemovedHandler.
	/// </summary>
	public event EventHandler<CommunityGiftMessage> ModeratorChanged
	{
		add
		{
			EventHandler<CommunityGiftMessage> eventHandler = this.RemovedHandler;
			EventHandler<CommunityGiftMessage> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<CommunityGiftMessage> value2 = (EventHandler<CommunityGiftMessage>)CombineDelegates2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<CommunityGiftMessage>>(ref this.RemovedHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<CommunityGiftMessage> eventHandler = this.RemovedHandler;
			EventHandler<CommunityGiftMessage> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<CommunityGiftMessage> value2 = (EventHandler<CommunityGiftMessage>)RemoveDelegate2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<CommunityGiftMessage>>(ref this.RemovedHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Carries SubGiftMessage payloads, with handlers stored in UpdatedHandler.
	/// </summary>
	public event EventHandler<SubGiftMessage> SubscriberChanged
	{
		add
		{
			EventHandler<SubGiftMessage> eventHandler = this.UpdatedHandler;
			EventHandler<SubGiftMessage> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<SubGiftMessage> value2 = (EventHandler<SubGiftMessage>)CombineDelegates2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<SubGiftMessage>>(ref this.UpdatedHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<SubGiftMessage> eventHandler = this.UpdatedHandler;
			EventHandler<SubGiftMessage> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<SubGiftMessage> value2 = (EventHandler<SubGiftMessage>)RemoveDelegate2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<SubGiftMessage>>(ref this.UpdatedHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Carries ResubMessage payloads, with handlers stored in StatusHandler.
	/// </summary>
	public event EventHandler<ResubMessage> FollowerChanged
	{
		add
		{
			EventHandler<ResubMessage> eventHandler = this.StatusHandler;
			EventHandler<ResubMessage> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ResubMessage> value2 = (EventHandler<ResubMessage>)CombineDelegates2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<ResubMessage>>(ref this.StatusHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<ResubMessage> eventHandler = this.StatusHandler;
			EventHandler<ResubMessage> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ResubMessage> value2 = (EventHandler<ResubMessage>)RemoveDelegate2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<ResubMessage>>(ref this.StatusHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Carries SubscriptionMessage payloads, with handlers stored in DetailsHandler.
	/// </summary>
	public event EventHandler<SubscriptionMessage> SubscriptionReceived
	{
		add
		{
			EventHandler<SubscriptionMessage> eventHandler = this.DetailsHandler;
			EventHandler<SubscriptionMessage> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<SubscriptionMessage> value2 = (EventHandler<SubscriptionMessage>)CombineDelegates2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<SubscriptionMessage>>(ref this.DetailsHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<SubscriptionMessage> eventHandler = this.DetailsHandler;
			EventHandler<SubscriptionMessage> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<SubscriptionMessage> value2 = (EventHandler<SubscriptionMessage>)RemoveDelegate2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<SubscriptionMessage>>(ref this.DetailsHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Carries EmptyPayload and is backed by errorRaised. Here the field is referenced without
	/// "this.", but the retry behavior is identical to the other events.
	/// </summary>
	public event EventHandler<EmptyPayload> ErrorRaised
	{
		add
		{
			EventHandler<EmptyPayload> eventHandler = errorRaised;
			EventHandler<EmptyPayload> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<EmptyPayload> value2 = (EventHandler<EmptyPayload>)CombineDelegates2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<EmptyPayload>>(ref errorRaised, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<EmptyPayload> eventHandler = errorRaised;
			EventHandler<EmptyPayload> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<EmptyPayload> value2 = (EventHandler<EmptyPayload>)RemoveDelegate2(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler<EmptyPayload>>(ref errorRaised, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	private bool isConnected;

	private bool isBusy;

	private bool isBusy2;

	private int currentIndex;

	private int itemCount;

	/// <summary>
	/// PageSizeLimit and BatchSizeLimit are both 50. They are separate constants, so changing one
	/// leaves the other untouched.
	/// </summary>
	private const int PageSizeLimit = 50;

	private const int BatchSizeLimit = 50;

	/// <summary>
	/// Recomputed through GetUserName on every read instead of being cached, so it always reflects
	/// the current CurrentUser value at the cost of repeating the call.
	/// </summary>
	private string CurrentUserName
	{
		get
		{
			return GetUserName(this.CurrentUser);
		}
	}

	private TwitchUser currentUser;

	/// <summary>
	/// These nine fields back the public events above. The add and remove accessors replace them
	/// only through Interlocked.CompareExchange, so any new write to them should follow the same
	/// retry pattern to avoid losing concurrent subscriptions.
	/// </summary>
	private EventHandler<UserChangedEventArgs> userChanged;

	private EventHandler<ViewerJoinedEventArgs> viewerJoined;

	private EventHandler<ViewerLeftEventArgs> viewerLeft;

	private EventHandler<MessageArgs> messageReceived2;

	private EventHandler<CommunityGiftMessage> RemovedHandler;

	private EventHandler<SubGiftMessage> UpdatedHandler;

	private EventHandler<ResubMessage> StatusHandler;

	private EventHandler<SubscriptionMessage> DetailsHandler;

	private EventHandler<EmptyPayload> errorRaised;

	/// <summary>
	/// Both itemsAddedHandler and itemsRemovedHandler carry a List&lt;UserChannelEventArgs&gt;, so
	/// a single raise can deliver several entries at once.
	/// </summary>
	private EventHandler<List<UserChannelEventArgs>> itemsAddedHandler;

	private EventHandler<List<UserChannelEventArgs>> itemsRemovedHandler;

	private EventHandler<DurationInfo> messageReceived;

	private EventHandler<EmptyNotice> channelUpdated;

	private EventHandler<ReplyMessageRequest> charityProgressed;

	/// <summary>
	/// Declared with the non-generic EventHandler, so its handlers receive only a plain EventArgs.
	/// </summary>
	private EventHandler opened;

	private EventHandler<RecordArgs> RecordHandler;

	private EventHandler<ResultEventArgs> ResultHandler;

	private EventHandler<ChatMessage2> FailureHandler;
}
