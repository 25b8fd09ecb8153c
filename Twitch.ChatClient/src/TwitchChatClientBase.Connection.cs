/*
 * Manages one WebSocket connection to the Twitch IRC endpoint. ConnectAsync builds the socket and
 * an unbounded single-reader channel. Socket events push each received CRLF-separated line into
 * that channel. One reader task parses the lines in order and then answers PING, completes a
 * pending PONG wait, disconnects on RECONNECT, or hands the parsed result to the subclass's
 * HandleMessage. Once the socket opens, a keep-alive loop pings when needed and disconnects if no
 * PONG arrives within five seconds, while sends are serialized through a semaphore.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models.Api;
using WebSocketSharp;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public abstract partial class TwitchChatClientBase {
	/// <summary>
	/// TWITCH_IRC_URL is read each time this property is used, so a changed value takes effect on
	/// the next ConnectAsync.
	/// </summary>
	private static string TwitchIrcUrl => Environment.GetEnvironmentVariable("TWITCH_IRC_URL") ?? "wss://irc-ws.chat.twitch.tv:443";

	protected          TwitchApiClient           SessionState;
	protected static   ILogger                   Logger => Log.ForContext(string.Empty, string.Empty, false);
	/// <summary>
	/// False before the first connect and after OnSocketClose clears the socket.
	/// </summary>
	public bool                              IsSocketAlive    => _socket?.IsAlive ?? false;
	public   bool                              ShouldReconnect { get; protected set; } = false;
	public event EventHandler<string>          MessageReceived;
	public event EventHandler<string>          MessageSent;
	public event EventHandler                  Connected;
	public event EventHandler                  Ready;
	public event EventHandler<WebSocketCloseStatus> Closed;
	public event EventHandler<Exception>       ErrorOccurred;

	public bool                                  EmotesEnabled { get; set; } = true;
	/// <summary>
	/// Builds a new list from the map on every read; returns an empty list when the map is null.
	/// </summary>
	public List<Cheermote>                       Cheermotes  => CheermoteMap?.Values.ToList() ?? new List<Cheermote>();
	public bool                                  IsVerbose { get; set; } = true;
	protected abstract void                      HandleMessage(      ChatViewer b);                  //Handle your logic for incoming messages here. DO NOT call aync on these.

	private            WebSocket                 _socket;
	/// <summary>
	/// Recreated on each connect. OnSocketMessage and QueueMessage write to it, ReadIncomingAsync
	/// is its only reader, and completing the writer on close ends that reader.
	/// </summary>
	private            Channel<ChannelMessage>   _incoming;
	private            CancellationTokenSource   _connectionCancellation;
	/// <summary>
	/// Set only while WaitForPongAsync waits; HandleIncomingAsync completes it when a PONG line is
	/// dispatched.
	/// </summary>
	private            TaskCompletionSource<bool> _pongSource;
	/// <summary>
	/// Starts at the default DateTime, so the first KeepAliveAsync pass is already more than five
	/// minutes past it and pings at once.
	/// </summary>
	private            DateTime                  _lastPing;
	private            DateTime                  _lastActivity;

	private readonly SemaphoreSlim               _sendLock         = new SemaphoreSlim(1);
	public ConnectionState                       Status            = ConnectionState.Disconnected;
	protected readonly string                    Username;
	protected readonly List<IMessageParser>      Plugins           = new List<IMessageParser>();
	protected          Dictionary<string, Cheermote> CheermoteMap = new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase);
	protected readonly Dictionary<string, TwitchApiBadge> BadgeMap = new Dictionary<string, TwitchApiBadge>();
	/// <summary>
	/// Kept separate from _sendLock; it stops concurrent ConnectAsync calls from each creating a
	/// socket.
	/// </summary>
	private readonly SemaphoreSlim               _connectLock      = new SemaphoreSlim(1);

	/// <summary>
	/// Creates one instance of every class in every loaded assembly that implements IMessageParser,
	/// using its parameterless constructor; if a matching class lacks one, Activator throws and
	/// construction fails.
	/// </summary>
	protected TwitchChatClientBase(string username) {
		Username = username;              //Username of the bot.

		//Load message parsers.
		foreach (var parserType in AppDomain.CurrentDomain.GetAssemblies().SelectMany(mc => mc.GetTypes()).Where(mc => typeof(IMessageParser).IsAssignableFrom(mc) && mc.IsClass))
			Plugins.Add((IMessageParser)Activator.CreateInstance(parserType));
	}
	/// <summary>
	/// Returns true without pinging when the socket is already dead, so the keep-alive loop doesn't
	/// call Disconnect on a socket that is gone. Otherwise returns false only when no PONG arrives
	/// within five seconds.
	/// </summary>
	private async Task<bool> WaitForPongAsync() {
		if (!IsSocketAlive)
			return true;

		// Set before the PING is sent so that a quick PONG still finds a pending source.
		_pongSource = new TaskCompletionSource<bool>();
		await SendMessageAsync("PING :tmi.twitch.tv");
		using (var cancel = new CancellationTokenSource()) {
			var pongTask = _pongSource.Task;
			var finished = await Task.WhenAny(pongTask, Task.Delay(5000, cancel.Token));
			if (finished != pongTask) {
				Logger.Debug($"{Username}.{nameof(WaitForPongAsync)} | No PONG received within 5 seconds.");
				return false;
			}

			if (IsVerbose)
				Logger.Verbose($"{Username}.{nameof(WaitForPongAsync)} | Received PONG.");
			// Stops the losing delay once the PONG has won the race.
			cancel.Cancel();
			_pongSource = null;
		}

		return true;
	}
	/// <summary>
	/// Wakes every five seconds while the socket is alive and the token is not cancelled. It pings
	/// every five minutes regardless of traffic, and otherwise only after 30 seconds with no
	/// received line. A missed PONG ends the loop through Disconnect.
	/// </summary>
	private async Task KeepAliveAsync() {
		var token = _connectionCancellation.Token;
		while (
			_socket != null
			&& _socket.IsAlive
			&& !token.IsCancellationRequested
		) {
			// Example: with _lastPing at 12:00:00, a pass at 12:05:01 takes this branch and skips
			// the idle check on that pass.
			if (Clock.GetUtcNow() > _lastPing.AddMinutes(5)) {
				if (!await WaitForPongAsync()) {
					Disconnect();
					return;
				}
				// Only this branch restarts the five-minute timer; the idle branch relies on the
				// PONG line itself refreshing _lastActivity.
				_lastPing = Clock.GetUtcNow();
			}
			else if (Clock.GetUtcNow() > _lastActivity.AddSeconds(30)) {
				if (!await WaitForPongAsync()) {
					Disconnect();
					return;
				}
			}

			try {
				// A later ConnectAsync cancels this token, which ends an old loop here.
				await Task.Delay(5000, token).ConfigureAwait(false);
			} catch (TaskCanceledException) { return; }
		}
	}
	/// <summary>
	/// Returns true without doing anything when a socket is already open or connecting. Neither the
	/// connect nor the reader task is awaited, so true means an attempt was started, not that the
	/// socket is open.
	/// </summary>
	public async Task<bool> ConnectAsync() {
		await _connectLock.WaitAsync();
		try {
			if (IsSocketAlive || _socket?.ReadyState == WebSocketState.Connecting)
				return true;

			Logger.Debug($"{Username}.{nameof(ConnectAsync)} | Opening websocket connection.");
			// Stops the previous connection's keep-alive loop before the fields are replaced.
			_connectionCancellation?.Cancel();
			_connectionCancellation = new CancellationTokenSource();
			_incoming = Channel.CreateUnbounded<ChannelMessage>(new UnboundedChannelOptions{SingleReader = true});
			_socket = new WebSocket(TwitchIrcUrl);
			_socket.OnOpen += OnSocketOpen;
			_socket.OnClose += OnSocketClose;
			_socket.OnError += OnSocketError;
			_socket.OnMessage += OnSocketMessage;
			Task.Run(_socket.Connect); // WebSocket.ConnectAsync uses delegate BeginInvoke, which .NET does not support
			Task.Factory.StartNew(ReadIncomingAsync, TaskCreationOptions.LongRunning);
			Status = ConnectionState.Connecting;
		}
		catch (WebSocketException ex) {
			// Only a WebSocketException wrapping a WebException is reported through ErrorOccurred
			// with a false result; any other WebSocketException propagates to the caller.
			if (!(ex.InnerException is WebException))
				throw;

			ErrorOccurred?.Invoke(this, ex.InnerException);
			return false;
		}
		finally {
			_connectLock.Release();
		}

		return true;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Disconnect() {
		// Exceptions from Close or Dispose are swallowed. _socket and Status are reset in
		// OnSocketClose, not here.
		if (_socket != null) {
			try {
				_socket.Close(CloseStatusCode.Normal, "Disconnecting websocket.");
				((IDisposable)_socket)?.Dispose();
			} catch {
				// ignored
			}
		}
	}
	private void OnSocketOpen(object sender, EventArgs e) {
		// Seeds the idle timer so the 30-second check counts from the open rather than from the
		// default DateTime.
		_lastActivity = Clock.GetUtcNow();
		Task.Run(KeepAliveAsync);
		Task.Run(RaiseReady); // WebSocketSharp raises OnOpen before it receives; IsAlive (a ping) in a Ready handler would time out here
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnSocketClose(object sender, CloseEventArgs e) {
		// Completing the writer lets ReadIncomingAsync drain what is queued and exit. Detaching
		// the handlers stops this socket's later events from reaching the client.
		_incoming.Writer.Complete();
		_socket.OnOpen -= OnSocketOpen;
		_socket.OnClose -= OnSocketClose;
		_socket.OnError -= OnSocketError;
		_socket.OnMessage -= OnSocketMessage;
		Logger.Debug($"{Username}.{nameof(OnSocketClose)} | WebSocket closed.");
		// Any close that is not clean is reported as InternalServerError. RaiseClosed also sets
		// Status to Disconnected and clears ShouldReconnect.
		RaiseClosed(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
		_socket = null;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnSocketError(object sender, ErrorEventArgs e) {
		Logger.Error(e.Exception, $"{Username}.{nameof(OnSocketError)} | WebSocket error: {e.Exception?.Message ?? e.Message}" );
		RaiseError(e.Exception);
	}
	/// <summary>
	/// One frame can carry several IRC lines, and empty pieces are dropped. For example, "PING
	/// :x\r\nPRIVMSG y\r\n" queues two entries, each stamped when it is created. A frame that is
	/// neither text nor binary queues nothing.
	/// </summary>
	private void OnSocketMessage(object sender, MessageEventArgs e) {
		string         text       = string.Empty;
		if (e.IsText)
			text = e.Data;
		else if (e.IsBinary)
			text = Encoding.UTF8.GetString(e.RawData);

		foreach (var s in text.Split(new [] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries)) {
			// TryWrite on an unbounded channel fails only after the writer is completed, so lines
			// that arrive after a close are dropped.
			_incoming.Writer.TryWrite(new ChannelMessage(s));
			_lastActivity = Clock.GetUtcNow();
		}
	}
	/// <summary>
	/// When the socket is not alive, the message is logged as an error and MessageSent is not
	/// raised. When it is alive, MessageSent is raised in the finally block even if Send threw.
	/// </summary>
	public async Task SendMessageAsync(string message) {
		if (!IsSocketAlive) {
			Logger.Error($"{Username}.{nameof(SendMessageAsync)} | (Error)(Websocket is not alive): {message}", message);
			return;
		}

		// USER and PASS lines can carry credentials, so they are never written to the log.
		if (!message.StartsWith("USER", StringComparison.OrdinalIgnoreCase) && !message.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) && IsVerbose) //Don't show password.
			Logger.Verbose($"{Username}.{nameof(SendMessageAsync)} | Sending TWITCH IRC socket message: {message}");

		// Shared with SendLoggedAsync, so Send calls on the socket never overlap.
		await _sendLock.WaitAsync(); //Synchronous sending.
		try {
			try {
				_socket.Send(message);
			}
			catch (Exception ex) {
				Logger.Debug($"{Username}.{nameof(SendMessageAsync)} | (Failed to send): {ex.Message}");
				RaiseError(ex);
			}
		}
		finally {
			RaiseMessageSent(message);
			_sendLock.Release();
		}
	}
	/// <summary>
	/// Behaves like SendMessageAsync, except that the dead-socket log replaces a PASS line with the
	/// word PASS.
	/// </summary>
	public async Task SendLoggedAsync(string message) {
		if (!IsSocketAlive) {
			var logged = message.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) ? "PASS" : message;
			Logger.Error($"{Username}.{nameof(SendLoggedAsync)} | (Error)(Websocket is not alive): {logged}", logged);
			return;
		}

		if (!message.StartsWith("USER", StringComparison.OrdinalIgnoreCase) && !message.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) && IsVerbose) //Don't show password.
			Logger.Verbose($"{Username}.{nameof(SendLoggedAsync)} | Sending TWITCH IRC socket message: {message}");

		await _sendLock.WaitAsync(); //Synchronous sending.
		try {
			try {
				_socket.Send(message);
			}
			catch (Exception ex) {
				Logger.Debug($"{Username}.{nameof(SendLoggedAsync)} | (Failed to send): {ex.Message}");
				RaiseError(ex);
			}
		}
		finally {
			RaiseMessageSent(message);
			_sendLock.Release();
		}
	}
	/// <summary>
	/// Feeds a line through the same parse and dispatch path as received lines. It needs a prior
	/// ConnectAsync, which creates _incoming, and the line is dropped after a close.
	/// </summary>
	public void QueueMessage(string message) {
		_incoming.Writer.TryWrite(new ChannelMessage(message));
	}
	/// <summary>
	/// Handles one line at a time in arrival order. A handler exception is logged and the loop
	/// moves on, and the loop ends once the writer is completed and the channel is empty.
	/// </summary>
	private async Task ReadIncomingAsync() {
		var reader = _incoming.Reader;
		while (await reader.WaitToReadAsync()) {
			while (reader.TryRead(out var line)) {
				try {
					await HandleIncomingAsync(line);
				}
				catch (Exception ex) {
					Logger.Error(ex, $"{Username}.{nameof(ReadIncomingAsync)} | Failed to handle message.");
				}
			}
		}
	}
	private async Task HandleIncomingAsync(ChannelMessage line) {
		var stopwatch = Stopwatch.StartNew();
		var startTime = Clock.GetUtcNow();
		// A new parser is built for each line from the current settings, plugins and maps; its
		// ChannelName value then selects the dispatch branch.
		var message   = new BadgeEmoteParser(EmotesEnabled, Plugins, CheermoteMap, BadgeMap);
		message.NotSupported(line.Text);
		stopwatch.Stop();

		if (IsVerbose) {
			var parsedTime = Clock.GetUtcNow();
			// Time spent in the channel, up to the end of parsing; for example, a line stamped at
			// 10.000s and parsed at 10.012s logs "(Queue) 12.00ms".
			var queueTime  = parsedTime - line.Timestamp;
			var timings    = string.Format("(Queue) {0:N}ms", queueTime.TotalMilliseconds);
			// Server timings, and the CreatedAt assignment, happen only in verbose mode and only
			// when the parser set LastSeen.
			if (message.LastSeen != default(DateTime)) {
				message.CreatedAt = line.Timestamp;
				var serverToReceived = line.Timestamp - message.LastSeen;
				var serverToStart    = startTime - message.LastSeen;
				var serverToParsed   = parsedTime - message.LastSeen;
				timings = string.Format("{0} (Server->Received) {1:N}ms (Server->Start) {2:N}ms (Server->Parsed) {3:N}ms", timings, serverToReceived.TotalMilliseconds, serverToStart.TotalMilliseconds, serverToParsed.TotalMilliseconds);
			}
			Logger.Verbose(string.Format("{0}." + nameof(HandleIncomingAsync) + " | (Parsed in {1:N}ms) {2} | {3}", Username, stopwatch.Elapsed.TotalMilliseconds, timings, line.Text));
		}

		// Raised for every line, PING and PONG included, before dispatch.
		RaiseMessageReceived(line.Text);
		var command = message.ChannelName;
		if (command == "PING") {
			// The reader waits on the send lock here, so the next line is not handled until the
			// reply has been sent.
			await SendLoggedAsync("PONG :tmi.twitch.tv");
		}
		else if (command == "PONG") {
			if (_pongSource != null)
				_pongSource.TrySetResult(true);
			else
				Logger.Debug($"{Username}.{nameof(HandleIncomingAsync)} | Received PONG without a pending ping.");
		}
		else if (command == "RECONNECT")
			Disconnect();
		else
			HandleMessage(message);
	}
	private void RaiseMessageReceived(string message) {
		MessageReceived?.Invoke(this, message);
	}
	public void RaiseReady() {
		Ready?.Invoke(this, EventArgs.Empty);
	}
	public void RaiseConnected() {
		Status = ConnectionState.Connected;
		Connected?.Invoke(this, EventArgs.Empty);
	}
	protected void RaiseClosed(WebSocketCloseStatus status) {
		// Every close clears this flag, so it has to be set again after Closed.
		ShouldReconnect = false;
		Status = ConnectionState.Disconnected;
		Closed?.Invoke(this, status);
	}
	private void RaiseError(Exception exception) {
		ErrorOccurred?.Invoke(this, exception);
	}
	private void RaiseMessageSent(string message) {
		MessageSent?.Invoke(this, message);
	}
	/// <summary>
	/// Timestamp is taken when the struct is constructed, which HandleIncomingAsync uses as the
	/// arrival time for its queue timing.
	/// </summary>
	internal struct ChannelMessage {
		public DateTime Timestamp;
		public string   Text;

		public ChannelMessage(string text) {
			Timestamp = Clock.GetUtcNow();
			Text      = text;
		}
	}
}
