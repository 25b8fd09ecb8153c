/*
 * Keeps a WebSocket connection to the EventSub endpoint and passes socket events on to subscribers
 * through custom event accessors backed by private delegate fields. The constructor scans every
 * loaded assembly to build a map from attribute names to types. Disconnect closes and disposes the
 * socket and ignores any exception. When the socket closes, OnSocketClosed completes the message
 * channel, detaches the socket handlers, clears the socket field and raises a close status that
 * depends only on whether the close was clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Common.Extensions;
using Newtonsoft.Json;
using Serilog;
using Twitch.Client;
using Twitch.Client.Requests;
using Twitch.Common;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.EventSub;
using Twitch.EventSub.Exceptions;
using Twitch.EventSub.Models;
using Twitch.EventSub.Models.Events;
using WebSocketSharp;

public partial class EventSubClient {
	/// <summary>
	/// Each read builds a new context logger with SourceContext set to the class name; the false
	/// argument tells Serilog not to destructure that value.
	/// </summary>
	protected static ILogger Logger {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get => Log.ForContext("SourceContext", nameof(EventSubClient), false);
	}

	private const string EventSubUrl = "wss://eventsub.wss.twitch.tv/ws";
	private bool isConnecting;
	private WebSocketSharp.WebSocket webSocket;

	protected ITwitchClient options;

	private CancellationTokenSource cancellationSource;
	private Task                    keepAliveTask;
	private SessionInfo             session;

	private Channel< JsonEnvelope > messageChannel;

	private EventHandler                                                    connectedHandler;
	private EventHandler                                                    disconnectedHandler;
	private EventHandler< System.Net.WebSockets.WebSocketCloseStatus >      closedHandler;
	private EventHandler< Exception >                                       errorHandler;

	private readonly Dictionary< string, Type > typeMap;

	private EventHandler< ResolverEventArgs >       openedHandler;
	private EventHandler< FilterEventArgs >         closedHandler2;
	private EventHandler< MailboxEventArgs >        reconnectHandler;
	private EventHandler< NotifierEventArgs >       revocationHandler;
	private EventHandler< RouterEventArgs >         chatMessageHandler;
	private EventHandler< ScheduleEventArgs >       followHandler;
	private EventHandler< LedgerEventArgs >         deletedHandler;
	private EventHandler< CheerEventArgs >          cheerHandler;
	private EventHandler< ReceiptEventArgs >        raidHandler;
	private EventHandler< TransferEventArgs >       banHandler;
	private EventHandler< BundleEventArgs >         channelUpdateHandler;
	private EventHandler< LeaseEventArgs >          pollHandler;
	private EventHandler< DataReceivedEventArgs >   dataReceived;
	private EventHandler< ErrorRaisedEventArgs >    errorRaised;
	private EventHandler< AccountUpdatedEventArgs > connected;
	private EventHandler< DisconnectedEventArgs >   disconnected;
	private EventHandler< StageEventArgs >          itemAdded;
	private EventHandler< TicketEventArgs >         goalHandler;
	private EventHandler< BannerEventArgs >         saved;
	private EventHandler< BookmarkEventArgs >       loaded;
	private EventHandler< DraftEventArgs >          shieldHandler;
	private EventHandler< TagEventArgs >            sharedChatHandler;
	private EventHandler< BadgeEventArgs >          adBreakHandler;
	private EventHandler< VaultEventArgs >          channelPointAddHandler;
	private EventHandler< WalletEventArgs >         channelPointRemoveHandler;
	private EventHandler< GrantEventArgs >          charityHandler;
	private EventHandler< ShipmentEventArgs >       disconnected2;
	private EventHandler< VoucherEventArgs >        conduitHandler;
	private EventHandler< TokenEventArgs >          started;
	private EventHandler< InvoiceEventArgs >        shoutoutHandler;
	private EventHandler< OfferEventArgs >          saving;
	private EventHandler< OrderEventArgs >          saved2;
	private EventHandler< QuoteEventArgs >          followV2Handler;
	private EventHandler< ReportEventArgs >         dataReceivedHandler;
	private EventHandler< StatusChangedEventArgs >  statusChangedHandler;

	private bool isDisposed;

	/// <summary>
	/// Reads the field into a local once, so the null check and IsAlive use the same instance even
	/// if OnSocketClosed sets the field to null in between.
	/// </summary>
	public bool IsConnected {
		get {
			var socket = webSocket;
			if( socket is null )
				return false;
			return socket.IsAlive;
		}
	}

	public event EventHandler Connected {
		add => connectedHandler += value;
		remove => connectedHandler -= value;
	}

	public event EventHandler SessionWelcome {
		add => disconnectedHandler += value;
		remove => disconnectedHandler -= value;
	}

	public event EventHandler< System.Net.WebSockets.WebSocketCloseStatus > Closed2 {
		add => closedHandler += value;
		remove => closedHandler -= value;
	}

	public event EventHandler< Exception > ErrorOccurred {
		add => errorHandler += value;
		remove => errorHandler -= value;
	}

	private TimeSpan heartbeatInterval = TimeSpan.FromSeconds( 12 );

	private CancellationTokenSource heartbeatCancellation = new CancellationTokenSource();

	private readonly List< SubscriptionRequest > subscriptions = new List< SubscriptionRequest >();

	public EventSubClient( ITwitchClient client ) {
		options = client;
		// Each loaded assembly's types are paired, wrapped with their attributes and filtered to
		// those that have any; ToDictionary keys each entry by its first attribute name and throws
		// if two entries give the same name, which makes the constructor fail.
		typeMap = AppDomain.CurrentDomain.GetAssemblies()
		                   .SelectMany( TypeScanner.Instance.GetTypesFrom, TypeScanner.Instance.CreatePair )
		                   .Select( TypeScanner.Instance.CreateAttributedEntry )
		                   .Where( TypeScanner.Instance.HasAttributes )
		                   .ToDictionary( TypeScanner.Instance.GetFirstAttributeName, TypeScanner.Instance.GetEntryType );
	}

	[MethodImpl( MethodImplOptions.NoInlining )]
	public void Disconnect() {
		// The empty catch swallows any failure from Close or Dispose, so neither call's exception
		// leaves Disconnect.
		if( webSocket is not null ) {
			try {
				webSocket.Close( CloseStatusCode.Normal, reason: null );
				// The null-conditional guards against the field having become null after Close,
				// since OnSocketClosed sets it to null.
				webSocket?.Dispose();
			}
			catch { }
		}
	}

	/// <summary>
	/// Has no body; it is the OnOpen subscription that OnSocketClosed removes.
	/// </summary>
	private void onOpenSocket( object sender, EventArgs e ) { }

	[MethodImpl( MethodImplOptions.NoInlining )]
	private void OnSocketClosed( object sender, CloseEventArgs e ) {
		// Completing the writer tells readers that no more envelopes will arrive; calling Complete
		// a second time on the same writer throws InvalidOperationException.
		messageChannel.Writer.Complete();
		// All four socket handlers are detached before the reference is dropped, so the old socket
		// no longer calls into this client.
		webSocket.OnOpen  -= onOpenSocket;
		webSocket.OnClose -= OnSocketClosed;
		webSocket.OnError -= OnSocketError;

		webSocket.OnMessage -= OnMessageReceived;
		webSocket           =  null;

		Logger.Debug( "Attempting reconnect." );
		// Only WasClean is checked: a clean close maps to NormalClosure, and any other close maps
		// to InternalServerError whatever code the server sent.
		RaiseClosed( e.WasClean
			             ? System.Net.WebSockets.WebSocketCloseStatus.NormalClosure
			             : System.Net.WebSockets.WebSocketCloseStatus.InternalServerError );
	}

	[MethodImpl( MethodImplOptions.NoInlining )]
	private void OnSocketError( object sender, ErrorEventArgs e ) {
		// Uses the exception's message when there is one and otherwise falls back to the event's
		// own message text; RaiseFailed still receives e.Exception, which may be null.
		var message = e.Exception?.Message ?? e.Message;
		Logger.Error( e.Exception, string.Concat( "Websocket error: ", message, "." ) );
		RaiseFailed( e.Exception );
	}
}
