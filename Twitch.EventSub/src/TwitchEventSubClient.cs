/*
 * Holds the connection state and event plumbing for a WebSocketSharp client of Twitch EventSub.
 * The constructor scans the loaded types once and maps each TagAttribute label to its type in
 * typeCache. Callers subscribe through Opened, Closed, ClosedWithStatus and Errored, whose
 * accessors swap delegates without locks. ConnectAsync hands off to Connect, and Disconnect closes
 * and disposes the socket. When the socket closes, OnSocketClosed completes the message channel,
 * detaches the socket callbacks, clears the socket and passes a close status to RaiseClosed;
 * OnSocketError logs the failure and passes it to RaiseError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using WebSocketSharp;
using Serilog;
using WebSocket = WebSocketSharp.WebSocket;

public partial class TwitchEventSubClient
{
	/// <summary>
	/// The TWITCH_EVENTSUB_URL environment variable overrides the default endpoint, and it is read
	/// again on every access, so a changed variable takes effect on the next read.
	/// </summary>
	private static string EventSubUrl => Environment.GetEnvironmentVariable("TWITCH_EVENTSUB_URL") ?? "wss://eventsub.wss.twitch.tv/ws";

	private bool isStopping = false;

	/// <summary>
	/// OnSocketClosed sets this to null, so readers copy it into a local before using it.
	/// </summary>
	private WebSocketSharp.WebSocket socket;

	protected TwitchApiClient context;

	private CancellationTokenSource cancellation;

	private Task keepAliveTask;

	private SessionInfo session;

	/// <summary>
	/// OnSocketClosed completes this channel's writer, which tells readers no further messages will
	/// come once the buffered ones are read.
	/// </summary>
	private Channel<ChannelMessage> messageChannel;

	private EventHandler connectedHandler;

	private EventHandler closed;

	private EventHandler<WebSocketCloseStatus> closedHandler;

	private EventHandler<Exception> errorHandler;

	/// <summary>
	/// The constructor fills this once, keyed by TagAttribute label; the field is readonly, so the
	/// dictionary reference never changes after construction.
	/// </summary>
	private readonly Dictionary<string, Type> typeCache;

	private EventHandler<ItemSelectedArgs> itemSelectedHandler;

	private EventHandler<OrderCancelledArgs> orderCancelledHandler;

	private EventHandler<ListRefreshedArgs> listRefreshedHandler;

	private EventHandler<PlaylistUpdatedArgs> playlistUpdatedHandler;

	private EventHandler<ModeratorActionArgs> otherHandler1;

	private EventHandler<ChatSentArgs> chatSentHandler;

	private EventHandler<TaskStartedArgs> taskStartedHandler;

	private EventHandler<FileReceivedArgs> otherHandler2;

	private EventHandler<ErrorOccurredArgs> errorOccurredHandler;

	private EventHandler<VendorUpdatedArgs> vendorUpdatedHandler;

	private EventHandler<NotebookSavedArgs> notebookSavedHandler;

	private EventHandler<ReportGeneratedArgs> reportGeneratedHandler;

	private EventHandler<ProfileUpdatedArgs> profileUpdatedHandler;

	private EventHandler<UserLoggedInArgs> userLoggedInHandler;

	private EventHandler<TicketClosedArgs> ticketClosedHandler;

	private EventHandler<LoginAttemptArgs> otherHandler3;

	private EventHandler<DataSyncedArgs> dataSyncedHandler;

	private EventHandler<CartUpdatedArgs> cartUpdatedHandler;

	private EventHandler<CommentAddedArgs> commentAddedHandler;

	private EventHandler<StockChangedArgs> stockChangedHandler;

	private EventHandler<ProductAddedArgs> productAddedHandler;

	private EventHandler<ShipmentDispatchedArgs> shipmentDispatchedHandler;

	private EventHandler<ScheduleChangedArgs> otherHandler4;

	private EventHandler<ImageUploadedArgs> imageUploadedHandler;

	private EventHandler<InviteSentArgs> inviteSentHandler;

	private EventHandler<OrderPlacedArgs> orderPlacedHandler;

	private EventHandler<BookingConfirmedArgs> bookingConfirmedHandler;

	private EventHandler<TargetReachedArgs> otherHandler5;

	private EventHandler<SubscriptionRenewedArgs> subscriptionRenewedHandler;

	private EventHandler<RefundIssuedArgs> refundIssuedHandler;

	private EventHandler<PaymentFailedArgs> paymentFailedHandler;

	private EventHandler<ProgressChangedArgs> progressChangedHandler;

	private EventHandler<SessionExpiredArgs> sessionExpiredHandler;

	private EventHandler<ShoutoutEventArgs> shoutoutHandler;

	private EventHandler<ProfileViewedArgs> profileViewedHandler;

	private EventHandler<DownloadFinishedArgs> downloadFinishedHandler;

	private EventHandler<CategoryChangedArgs> categoryChangedHandler;

	private EventHandler<PhotoTaggedArgs> photoTaggedHandler;

	private EventHandler<BasketChangedArgs> otherHandler6;

	private EventHandler<ReviewPostedArgs> reviewPostedHandler;

	private EventHandler<NoteSavedArgs> noteSavedHandler;

	private EventHandler<GalleryOpenedArgs> messageReceivedHandler;

	private bool isConnecting = false;

	/// <summary>
	/// CreateLogContext is called on every get, so each access builds a new logger context.
	/// </summary>
	protected static ILogger Logger
	{
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    get => CreateLogContext(Module.u<string>(125569320), Module.u<string>(-1727398755), false);
	}

	public bool IsSocketOpen
	{
		get
		{
			// The local copy means a concurrent OnSocketClosed that nulls the field between the
			// check and IsSocketAlive cannot cause a null dereference.
			WebSocket current = socket;
			return current != null && IsSocketAlive(current);
		}
	}

	/// <summary>
	/// Defaults to 12 seconds.
	/// </summary>
	private TimeSpan keepAliveTimeout = TimeSpan.FromSeconds(12.0);

	private CancellationTokenSource cancellationSource = CreateCancellationSource();

	private readonly List<NodeBase> subscriptions = new List<NodeBase>();

	public event EventHandler Opened
	{
		// Compare-and-swap loop: read the current delegate, build the combined one, and store it
		// only if the field still holds what was read. If another thread changed it first, the
		// returned value becomes the new comparand and the loop retries. For example, if two
		// threads add at once, one exchange fails and retries on the updated list, so neither
		// handler is lost.
		add
		{
			EventHandler comparand = connectedHandler;
			while (true)
			{
				EventHandler eventHandler = comparand;
				EventHandler eventHandler2 = (EventHandler)CombineDelegates(eventHandler, value);
				comparand = Interlocked.CompareExchange(ref connectedHandler, eventHandler2, eventHandler);
				// Reference identity is the test because delegates with equal invocation lists
				// compare equal by value, and only an unchanged instance proves no other thread
				// changed the field.
				if (ReferenceEquals(comparand, eventHandler))
				{
					break;
				}
			}
		}
		// Same retry loop as add, removing value instead of combining it.
		remove
		{
			EventHandler comparand = connectedHandler;
			while (true)
			{
				EventHandler eventHandler = comparand;
				EventHandler eventHandler2 = (EventHandler)RemoveDelegate(eventHandler, value);
				comparand = Interlocked.CompareExchange(ref connectedHandler, eventHandler2, eventHandler);
				if (ReferenceEquals(comparand, eventHandler))
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same lock-free add/remove pattern as Opened, backed by the closed field.
	/// </summary>
	public event EventHandler Closed
	{
		add
		{
			EventHandler comparand = closed;
			while (true)
			{
				EventHandler eventHandler = comparand;
				EventHandler eventHandler2 = (EventHandler)CombineDelegates(eventHandler, value);
				comparand = Interlocked.CompareExchange(ref closed, eventHandler2, eventHandler);
				if (ReferenceEquals(comparand, eventHandler))
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler comparand = closed;
			while (true)
			{
				EventHandler eventHandler = comparand;
				EventHandler eventHandler2 = (EventHandler)RemoveDelegate(eventHandler, value);
				comparand = Interlocked.CompareExchange(ref closed, eventHandler2, eventHandler);
				if (ReferenceEquals(comparand, eventHandler))
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same lock-free pattern, backed by closedHandler.
	/// </summary>
	public event EventHandler<WebSocketCloseStatus> ClosedWithStatus
	{
		add
		{
			EventHandler<WebSocketCloseStatus> comparand = closedHandler;
			while (true)
			{
				EventHandler<WebSocketCloseStatus> eventHandler = comparand;
				EventHandler<WebSocketCloseStatus> eventHandler2 = (EventHandler<WebSocketCloseStatus>)CombineDelegates(eventHandler, value);
				comparand = Interlocked.CompareExchange(ref closedHandler, eventHandler2, eventHandler);
				if (ReferenceEquals(comparand, eventHandler))
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<WebSocketCloseStatus> comparand = closedHandler;
			while (true)
			{
				EventHandler<WebSocketCloseStatus> eventHandler = comparand;
				EventHandler<WebSocketCloseStatus> eventHandler2 = (EventHandler<WebSocketCloseStatus>)RemoveDelegate(eventHandler, value);
				comparand = Interlocked.CompareExchange(ref closedHandler, eventHandler2, eventHandler);
				if (ReferenceEquals(comparand, eventHandler))
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same lock-free pattern, backed by errorHandler.
	/// </summary>
	public event EventHandler<Exception> Errored
	{
		add
		{
			EventHandler<Exception> comparand = errorHandler;
			while (true)
			{
				EventHandler<Exception> eventHandler = comparand;
				EventHandler<Exception> eventHandler2 = (EventHandler<Exception>)CombineDelegates(eventHandler, value);
				comparand = Interlocked.CompareExchange(ref errorHandler, eventHandler2, eventHandler);
				if (ReferenceEquals(comparand, eventHandler))
				{
					break;
				}
			}
		}
		remove
		{
			EventHandler<Exception> comparand = errorHandler;
			while (true)
			{
				EventHandler<Exception> eventHandler = comparand;
				EventHandler<Exception> eventHandler2 = (EventHandler<Exception>)RemoveDelegate(eventHandler, value);
				comparand = Interlocked.CompareExchange(ref errorHandler, eventHandler2, eventHandler);
				if (ReferenceEquals(comparand, eventHandler))
				{
					break;
				}
			}
		}
	}

	public TwitchEventSubClient(TwitchApiClient api)
	{
	    context = api;
	    // Only the first TagAttribute on each type supplies the key, and because inherit is false
	    // only attributes declared directly on a type count. If two types share a label,
	    // ToDictionary throws and construction fails.
	    typeCache = GetLoadedAssemblies(GetCurrentDomain())
	        .SelectMany(x => x.GetTypes(), (x, y) => new { Assembly = x, Type = y })
	        .Select(x => new { x.Type, Attributes = x.Type.GetCustomAttributes(typeof(TagAttribute), false) })
	        .Where(x => x.Attributes.Length > 0)
	        .ToDictionary(x => ((TagAttribute)x.Attributes[0]).Label, x => x.Type);
	}

    public Task<bool> ConnectAsync()
    {
        // The state machine behind this entry point is the plain async Connect (TwitchEventSubClient.Connect.cs).
        return Connect();
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Disconnect()
	{
		// With no socket this returns at once, doing nothing.
		if (socket != null)
		{
			try
			{
				// Any exception from closing or disposing is caught and dropped, so the caller
				// gets no signal that the disconnect failed.
				CloseSocket(socket, CloseStatusCode.Normal, Module.p<string>(-1477931699));
				// The field is read again and null-checked rather than reused, because
				// OnSocketClosed sets it to null.
				WebSocket @internal = socket;
				if (@internal != null)
				{
					DisposeResource(@internal);
				}
				return;
			}
			catch
			{
				return;
			}
		}
	}

	/// <summary>
	/// Takes no action; OnSocketClosed detaches it along with the other socket callbacks.
	/// </summary>
	private void OnSocketOpened(object sender, EventArgs e)
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnSocketClosed(object sender, CloseEventArgs e)
	{
		// ChannelWriter.Complete throws if the channel was already completed, so this must run at
		// most once per channel.
		messageChannel.Writer.Complete();
		// Delegate removal matches by target and method, so these new delegate instances detach
		// the handlers that were attached, and the closed socket no longer calls back into this
		// client.
		socket.OnOpen -= new EventHandler(OnSocketOpened);
		socket.OnClose -= new EventHandler<CloseEventArgs>(OnSocketClosed);
		socket.OnError -= new EventHandler<ErrorEventArgs>(OnSocketError);
		socket.OnMessage -= new EventHandler<MessageEventArgs>(OnMessageReceived);
		// Once cleared, IsSocketOpen reports false and Disconnect does nothing until a new socket
		// is set.
		socket = null;
		LogDebug(Logger, Module.u<string>(496162935));
		// A clean close is reported as NormalClosure; every other close becomes
		// InternalServerError, whatever code the peer sent.
		RaiseClosed(WasCleanClose(e) ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnSocketError(object sender, ErrorEventArgs e)
	{
	    Exception exception = GetErrorException(e);
	    // The logged message uses the exception's message, falling back to GetErrorMessage(e) when
	    // there is no exception or its message is null.
	    LogError(Logger, exception, ConcatThree(Module.p<string>(764986127), (exception == null ? null : GetExceptionMessage(exception)) ?? GetErrorMessage(e), Module.r<string>(-54444242)));
	    // Subscribers are notified only after the error has been logged.
	    RaiseError(GetErrorException(e));
	}
}
