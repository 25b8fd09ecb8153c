/*
 * Holds the connection side of an EventSub listener over a WebSocketSharp socket. The constructor
 * builds a lookup from attribute values to types across every loaded assembly. ConnectAsync opens
 * the socket. HandleClosed and HandleError react to socket callbacks and pass the outcome on
 * through the public events. The public events keep their delegates in private fields, and updates
 * to those fields go through a lock-free compare-and-swap loop so that concurrent subscribers do
 * not overwrite each other. The socket field is shared by all of these members and holds null
 * whenever no connection is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common;
using Twitch.EventSub;
using WebSocketSharp;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public partial class EventSubListener
{
	private const string EventSubUrl = "wss://eventsub-beta.wss.twitch.tv/ws";

	/// <summary>
	/// Holds null until a connection exists, and HandleClosed sets it back to null. IsConnected and
	/// Disconnect both check for that null.
	/// </summary>
	private WebSocket webSocket;

	protected EventSubApi context;

	private CancellationTokenSource cancellationSource;

	private Task pingTask;

	private SessionInfo eventRouter;

	/// <summary>
	/// HandleClosed completes this channel's writer, so readers see the end of the message stream
	/// when the socket closes.
	/// </summary>
	private Channel<ChannelMessage> messageChannel;

	private EventHandler connectedHandler;

	private EventHandler closeHandler;

	private EventHandler<WebSocketCloseStatus> closeWithStatusHandler;

	private EventHandler<Exception> exceptionHandler;

	/// <summary>
	/// Filled once in the constructor and read-only afterwards; maps an attribute value to the type
	/// that carries it.
	/// </summary>
	private readonly Dictionary<string, Type> typesByName;

	private EventHandler<OptionArgs> openedHandler;

	private EventHandler<OrderArgs> closedHandler;

	private EventHandler<LimitArgs> loadingHandler;

	private EventHandler<SampleArgs> loadedHandler;

	private EventHandler<PageArgs> savingHandler;

	private EventHandler<TickArgs> savedHandler;

	private EventHandler<RowArgs> updatedHandler;

	private EventHandler<FilterArgs> removedHandler;

	private EventHandler<StreamArgs> connectedHandler2;

	private EventHandler<SpanArgs> disconnectedHandler;

	private EventHandler<StreamArgsAlt> refreshedHandler;

	private EventHandler<RouteArgs> valueChangedHandler;

	private EventHandler<HostArgs> loadedHandler2;

	private EventHandler<ViewportArgs> savedHandler2;

	private EventHandler<ScopeArgs> closedHandler2;

	private EventHandler<StepArgs> startedHandler;

	private EventHandler<NoticeArgs> stoppedHandler;

	private EventHandler<SignalArgs> connectedHandler3;

	private EventHandler<CookieArgs> disconnectedHandler2;

	private EventHandler<ChangeArgs> refreshedHandler2;

	private EventHandler<FooterArgs> resizedHandler;

	private EventHandler<TagArgs> connectedHandler4;

	private EventHandler<UserArgs> disconnectedHandler3;

	private EventHandler<ChannelArgs> startedHandler2;

	private EventHandler<ViewArgs> stoppedHandler2;

	private EventHandler<LayoutArgs> loadedHandler3;

	private EventHandler<RegionArgs> unloadedHandler;

	private EventHandler<ModuleArgs> openedHandler2;

	private EventHandler<EntryArgs> closedHandler3;

	private EventHandler<BatchArgs> savedHandler3;

	private EventHandler<BucketArgs> failedHandler;

	private EventHandler<ListArgs> messageHandler;

	private EventHandler<ProfileArgs> errorHandler;

	private EventHandler<EventArgsBlock> closeEventHandler;

	private EventHandler<ErrorArgs> openEventHandler;

	/// <summary>
	/// Defaults to 12 seconds.
	/// </summary>
	private TimeSpan pingInterval = TimeSpan.FromSeconds(12.0);

	private CancellationTokenSource pingCancellation = CreateCancellationSource();

	/// <summary>
	/// Created empty with the instance and never replaced, so code can add to it without a null
	/// check.
	/// </summary>
	private readonly List<SubscriptionDefinition> subscriptions = new List<SubscriptionDefinition>();

	/// <summary>
	/// Calls CreateLogger again on every read, so each access gets a freshly built logger instead
	/// of a cached one.
	/// </summary>
	protected static ILogger Logger
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return CreateLogger(_iS6aaeggFKd3bT5UPWimEVb9MXD.b(-767655696), _iS6aaeggFKd3bT5UPWimEVb9MXD.c(2034879362), false);
		}
	}

	/// <summary>
	/// Copies the field to a local first, so a concurrent HandleClosed that nulls the field cannot
	/// cause a null dereference between the check and the liveness test.
	/// </summary>
	public bool IsConnected
	{
		get
		{
			WebSocket socket = webSocket;
			if (socket == null)
			{
				return false;
			}
			return IsSocketAlive(socket);
		}
	}

	/// <summary>
	/// Reads the current delegate, builds the combined one, and swaps it in only if the field still
	/// holds what was read. If another thread added a handler in between, CompareExchange returns
	/// that newer delegate and the loop rebuilds from it, so neither handler is lost.
	/// </summary>
	public event EventHandler Connected4
	{
		add
		{
			EventHandler eventHandler = null;
			EventHandler eventHandler2 = connectedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				eventHandler2 = Interlocked.CompareExchange(ref connectedHandler, (EventHandler)CombineHandlers(eventHandler, value), eventHandler);
				if ((object)eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler eventHandler = null;
			EventHandler eventHandler2 = connectedHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				eventHandler2 = Interlocked.CompareExchange(ref connectedHandler, (EventHandler)RemoveHandler(eventHandler, value), eventHandler);
				if ((object)eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Uses the same swap loop as Connected4, but its backing field is closeHandler.
	/// </summary>
	public event EventHandler Ready
	{
		add
		{
			EventHandler eventHandler = null;
			EventHandler eventHandler2 = closeHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				eventHandler2 = Interlocked.CompareExchange(ref closeHandler, (EventHandler)CombineHandlers(eventHandler, value), eventHandler);
				if ((object)eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler eventHandler = null;
			EventHandler eventHandler2 = closeHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				eventHandler2 = Interlocked.CompareExchange(ref closeHandler, (EventHandler)RemoveHandler(eventHandler, value), eventHandler);
				if ((object)eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
	}

	public event EventHandler<WebSocketCloseStatus> Closed5
	{
		add
		{
			EventHandler<WebSocketCloseStatus> eventHandler = null;
			EventHandler<WebSocketCloseStatus> eventHandler2 = closeWithStatusHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				eventHandler2 = Interlocked.CompareExchange(ref closeWithStatusHandler, (EventHandler<WebSocketCloseStatus>)CombineHandlers(eventHandler, value), eventHandler);
				if ((object)eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<WebSocketCloseStatus> eventHandler = null;
			EventHandler<WebSocketCloseStatus> eventHandler2 = closeWithStatusHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				eventHandler2 = Interlocked.CompareExchange(ref closeWithStatusHandler, (EventHandler<WebSocketCloseStatus>)RemoveHandler(eventHandler, value), eventHandler);
				if ((object)eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// HandleError raises the exception through the delegate stored here.
	/// </summary>
	public event EventHandler<Exception> ErrorOccurred
	{
		add
		{
			EventHandler<Exception> eventHandler = null;
			EventHandler<Exception> eventHandler2 = exceptionHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				eventHandler2 = Interlocked.CompareExchange(ref exceptionHandler, (EventHandler<Exception>)CombineHandlers(eventHandler, value), eventHandler);
				if ((object)eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<Exception> eventHandler = null;
			EventHandler<Exception> eventHandler2 = exceptionHandler;
			while (true)
			{
				eventHandler = eventHandler2;
				eventHandler2 = Interlocked.CompareExchange(ref exceptionHandler, (EventHandler<Exception>)RemoveHandler(eventHandler, value), eventHandler);
				if ((object)eventHandler2 == eventHandler)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Projects each type in each loaded assembly into a pair, keeps only the pairs with
	/// attributes, and keys them by the attribute value. As with any ToDictionary call, two types
	/// with the same value throw an ArgumentException here.
	/// </summary>
	public EventSubListener(EventSubApi api)
	{
		context = api;
		typesByName = GetAssemblies(GetCurrentDomain())
			.SelectMany(TypeScanCache.Instance.GetAssemblyTypes, TypeScanCache.Instance.CreatePair)
			.Select(TypeScanCache.Instance.CreateAttributedPair)
			.Where(TypeScanCache.Instance.HasAttributes)
			.ToDictionary(TypeScanCache.Instance.GetAttributeValue, TypeScanCache.Instance.GetPairType);
	}

	/// <summary>
	/// Sets up the state machine with State -1 and starts it. The returned task completes with its
	/// bool result once ConnectStateMachine finishes.
	/// </summary>
	[AsyncStateMachine(typeof(ConnectStateMachine))]
	public Task<bool> ConnectAsync()
	{
		ConnectStateMachine stateMachine = default(ConnectStateMachine);
		stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
		stateMachine.Owner = this;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// Returns at once when there is no socket. Any exception from closing or disposing is
	/// swallowed, so callers get no signal that the close failed.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Disconnect()
	{
		if (webSocket == null)
		{
			return;
		}
		try
		{
			CloseSocket(webSocket, CloseStatusCode.Normal, _iS6aaeggFKd3bT5UPWimEVb9MXD.c(-1744140043));
			// The field is read again after CloseSocket, so disposal is skipped if the field was
			// cleared in the meantime, for example by HandleClosed.
			WebSocket socket = webSocket;
			if (socket != null)
			{
				DisposeResource(socket);
			}
		}
		catch
		{
		}
	}

	private void HandleOpened(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Runs when the socket reports closure. It ends the message stream, detaches all four socket
	/// callbacks, clears the socket field, and then raises the status event.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void HandleClosed(object sender, CloseEventArgs e)
	{
		// Completing the writer first lets pending readers finish before the socket reference goes
		// away. Detaching the callbacks afterwards means a later socket cannot invoke them on this
		// instance.
		messageChannel.Writer.Complete();
		RemoveOpenHandler(webSocket, HandleOpened);
		RemoveCloseHandler(webSocket, HandleClosed);
		RemoveErrorHandler(webSocket, HandleError);
		RemoveMessageHandler(webSocket, OnMessage);
		webSocket = null;
		LogDebug(Logger, _iS6aaeggFKd3bT5UPWimEVb9MXD.c(-1833208354));
		// A clean close maps to NormalClosure. Any other close, such as a dropped connection, is
		// reported as InternalServerError.
		RaiseCloseWithStatus(WasCleanClose(e) ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
	}

	/// <summary>
	/// Logs the socket error with its exception and passes that same exception on to ErrorOccurred
	/// subscribers.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void HandleError(object sender, ErrorEventArgs e)
	{
		Exception exception = GetException(e);
		// When the event carries no exception, the message stays null and the log text falls back
		// to GetErrorMessage(e), placed between two fixed fragments.
		string message = exception != null ? GetExceptionMessage(exception) : null;
		LogError(Logger, GetException(e), ConcatThree(_iS6aaeggFKd3bT5UPWimEVb9MXD.b(760525048), message ?? GetErrorMessage(e), _iS6aaeggFKd3bT5UPWimEVb9MXD.b(-1466044506)));
		RaiseError(GetException(e));
	}
}
