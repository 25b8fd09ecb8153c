/*
 * Keeps a TLS line connection to a chat server and turns incoming lines into parsed messages for a
 * derived class. ConnectAsync opens the socket and TLS stream and then starts three background
 * loops that share one session cancellation token. ReadLinesAsync stamps each line and writes it
 * into a channel. DispatchLinesAsync drains that channel in order into ProcessLineAsync, which
 * answers protocol lines itself and hands the rest to HandleMessage. KeepAliveAsync pings the
 * server when it has been silent, and Shutdown ends the session when a ping gets no answer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models.Api;

public abstract class TwitchChatClientBase
{
	/// <summary>
	/// Builds a new context-scoped logger on every access rather than caching one.
	/// </summary>
	protected static ILogger Log
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return Serilog.Log.ForContext(Module.o<string>(1480616771), Module.s<string>(-703915023), false);
		}
	}

	private const string HostName = "irc.chat.twitch.tv";

	private const int Port = 6697;

	protected ChatOptions Options;

	protected readonly string UserName;

	private bool _isListening;

	private Socket _socket;

	private StreamReader _reader;

	private StreamWriter _writer;

	private Stream _stream;

	private Channel<TimestampedLine> _lineChannel;

	private CancellationTokenSource _sessionCancellation;

	public bool IsConnected
	{
		get
		{
			// The field is read once into a local so that a concurrent Shutdown setting it to null
			// cannot cause a null dereference between the check and the Connected read.
			Socket socket = _socket;
			if (socket != null)
			{
				return socket.Connected;
			}
			return false;
		}
	}

	public bool IsListening
	{
		get
		{
			return _isListening;
		}
		protected set
		{
			_isListening = value;
		}
	}

	public event EventHandler<string> LineReceived;

	public event EventHandler<string> LineSent;

	public event EventHandler Connected;

	public event EventHandler Ready;

	public event EventHandler<WebSocketCloseStatus> Closed;

	public event EventHandler<Exception> Faulted;

	private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1);

	/// <summary>
	/// Moves from Disconnected to Connecting in ConnectAsync, and only reaches Connected when
	/// SetConnected is called. Shutdown and HandleClosed set it back to Disconnected.
	/// </summary>
	public ConnectionState State = ConnectionState.Disconnected;

	protected readonly List<IEmoteResolver> Handlers = new List<IEmoteResolver>();

	private bool _emotesEnabled = true;

	/// <summary>
	/// Non-null only while PingAsync is waiting for a reply; ProcessLineAsync completes it.
	/// </summary>
	private TaskCompletionSource<bool> _pongReceived;

	private DateTime _lastPingSent = DateTime.MinValue;

	/// <summary>
	/// Updated by the read loop on every line; KeepAliveAsync uses it to detect 30 seconds of
	/// silence.
	/// </summary>
	private DateTime _lastLineReceived = DateTime.MinValue;

	private CancellationTokenSource _connectTimeout;

	public bool EmotesEnabled
	{
		get
		{
			return _emotesEnabled;
		}
		set
		{
			_emotesEnabled = value;
		}
	}

	public List<Cheermote> Cheermotes
	{
		get
		{
			// Returns a fresh copy of the cache values, so callers cannot change the cache through
			// it, and an empty list instead of null.
			List<Cheermote> result = CheermoteCache?.Values.ToList();
			if (result == null)
			{
				result = new List<Cheermote>();
			}
			return result;
		}
	}

	protected Dictionary<string, Cheermote> CheermoteCache = new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase);

	protected readonly Dictionary<string, TwitchApiBadge> Badges = new Dictionary<string, TwitchApiBadge>();

	private bool _autoReconnect = true;

	private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1);

	public bool AutoReconnect
	{
		get
		{
			return _autoReconnect;
		}
		set
		{
			_autoReconnect = value;
		}
	}

	protected TwitchChatClientBase(string userName)
	{
		Type handlerType = typeof(IEmoteResolver);
		UserName = userName;
		// Scans every type in every loaded assembly for classes implementing IEmoteResolver. Each
		// one is created through its parameterless constructor and passed to every
		// ChatMessageParser.
		foreach (Type item in from x in AppDomain.CurrentDomain.GetAssemblies().SelectMany((Assembly x) => x.GetTypes())
			where handlerType.IsAssignableFrom(x) && x.IsClass
			select x)
		{
			Handlers.Add((IEmoteResolver)Activator.CreateInstance(item));
		}
	}

	protected abstract void HandleMessage(ViewerProfile message);

	private async Task<bool> PingAsync()
	{
		if (!IsConnected)
		{
			return true;
		}
		// The completion source is created before the ping is sent, so a reply that is dispatched
		// right away still finds something to complete.
		_pongReceived = new TaskCompletionSource<bool>();
		await SendMessageAsync(Module.r<string>(1652703795));
		CancellationTokenSource timeout = new CancellationTokenSource();
		try
		{
			Task<bool> pongTask = _pongReceived.Task;
			Task completed = await Task.WhenAny(pongTask, Task.Delay(5000, timeout.Token));
			// Cancelling the delay releases its timer when the reply wins the race. Clearing the
			// field afterwards means a late reply only gets logged.
			timeout.Cancel();
			_pongReceived = null;
			if (completed != pongTask)
			{
				Log.Debug(Module.q<string>(717814857) + UserName + Module.s<string>(-1285604837));
				return false;
			}
			Log.Verbose(Module.q<string>(717814857) + UserName + Module.o<string>(1782716539));
		}
		finally
		{
			if (timeout != null)
			{
				timeout.Dispose();
			}
		}
		return true;
	}

	private async Task KeepAliveAsync()
	{
		CancellationToken token = _sessionCancellation.Token;
		while (true)
		{
			try
			{
				// The loop checks every 5 seconds. Cancelling the session token ends the delay
				// early and exits the loop.
				await Task.Delay(5000, token).ConfigureAwait(false);
			}
			catch (TaskCanceledException)
			{
				return;
			}
			if (_socket == null || !_socket.Connected || token.IsCancellationRequested)
			{
				return;
			}
			// A ping is sent at least every 5 minutes. Between those, one is sent whenever no line
			// has arrived for 30 seconds, for example at a tick 35 seconds after the last line.
			// That branch leaves _lastPingSent unchanged, so it repeats on each tick until a line
			// arrives.
			if (Clock.GetUtcNow() > _lastPingSent.AddMinutes(5.0))
			{
				_lastPingSent = Clock.GetUtcNow();
				if (!await PingAsync())
				{
					// Shutdown cancels the session, so the read loop also ends and raises Closed.
					Shutdown();
					return;
				}
			}
			else if (Clock.GetUtcNow() > _lastLineReceived.AddSeconds(30.0))
			{
				if (!await PingAsync())
				{
					Shutdown();
					return;
				}
			}
		}
	}

	private async Task ConnectSocketAsync(CancellationToken token)
	{
		await _socket.ConnectAsync(Module.s<string>(-1871493504), Port);
		Log.Verbose(Module.q<string>(717814857) + UserName + Module.p<string>(-1691189598));
	}

	public async Task<bool> ConnectAsync()
	{
		// Serializes connection attempts; a call that arrives while already connected returns true
		// without reconnecting.
		await _connectLock.WaitAsync();
		try
		{
			if (IsConnected)
			{
				return true;
			}
			Log.Debug(Module.p<string>(983493642) + UserName + Module.s<string>(-423342282));
			_sessionCancellation = new CancellationTokenSource();
			_connectTimeout = new CancellationTokenSource();
			State = ConnectionState.Connecting;
			// Only DispatchLinesAsync reads this channel, which allows the single-reader option;
			// the read loop and QueueLine write to it.
			_lineChannel = Channel.CreateUnbounded<TimestampedLine>(new UnboundedChannelOptions
			{
				SingleReader = true
			});
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			Task connectTask = ConnectSocketAsync(_connectTimeout.Token);
			Task timeoutTask = Task.Delay(5000, _connectTimeout.Token);
			Task completed = await Task.WhenAny(connectTask, timeoutTask).ConfigureAwait(false);
			// Connecting is raced against a 5 second delay. On timeout the session is torn down,
			// Closed is raised and false is returned.
			if (completed == timeoutTask)
			{
				Log.Debug(Module.r<string>(-1052052454) + UserName + Module.r<string>(1572058292));
				_connectTimeout.Cancel();
				_connectTimeout.Dispose();
				Shutdown();
				HandleClosed();
				return false;
			}
			_connectTimeout.Cancel();
			_connectTimeout.Dispose();
			// Awaiting the finished task again rethrows any connect failure into the catch blocks
			// below.
			await connectTask.ConfigureAwait(false);
			// The NetworkStream owns the socket, while the SslStream leaves that inner stream
			// open. Shutdown disposes the outer stream and closes the socket separately.
			_stream = new NetworkStream(_socket, true);
			SslStream sslStream = new SslStream(_stream, true, ValidateServerCertificate);
			await sslStream.AuthenticateAsClientAsync(Module.o<string>(-515816993), null, SslProtocols.Default | SslProtocols.Tls11 | SslProtocols.Tls12, true).ConfigureAwait(false);
			_stream = sslStream;
			_reader = new StreamReader(_stream, Encoding.UTF8);
			// AutoFlush makes each WriteLineAsync reach the network immediately.
			_writer = new StreamWriter(_stream)
			{
				NewLine = Module.s<string>(-1388776430),
				AutoFlush = true
			};
			// Both timestamps are reset before their loops start, so the keep-alive loop does not
			// ping at once because of stale values.
			_lastPingSent = Clock.GetUtcNow();
			Task.Factory.StartNew<Task>(KeepAliveAsync, TaskCreationOptions.LongRunning);
			_lastLineReceived = Clock.GetUtcNow();
			Task.Factory.StartNew<Task>(ReadLinesAsync, TaskCreationOptions.LongRunning);
			Task.Factory.StartNew<Task>(DispatchLinesAsync, TaskCreationOptions.LongRunning);
			// Ready signals only that the transport is up; State stays Connecting until
			// SetConnected is called.
			Ready?.Invoke(this, EventArgs.Empty);
			return true;
		}
		catch (IOException ex)
		{
			Log.Error(ex, Module.p<string>(-1342486125), UserName);
			Faulted?.Invoke(this, ex);
			Shutdown();
			HandleClosed();
			return false;
		}
		catch (SocketException ex)
		{
			Log.Error(ex, Module.p<string>(-1051254924), UserName);
			Faulted?.Invoke(this, ex);
			Shutdown();
			HandleClosed();
			return false;
		}
		catch (AuthenticationException ex)
		{
			Log.Error(ex, Module.q<string>(-802808611), UserName);
			Faulted?.Invoke(this, null);
			Shutdown();
			HandleClosed();
			return false;
		}
		finally
		{
			_connectLock.Release();
		}
	}

	public void Shutdown()
	{
		// The null check makes repeated calls harmless. This method does not raise Closed; the
		// read loop or the caller does that.
		if (_socket != null)
		{
			// Runs whether or not the socket is still connected, so a dropped or failed socket is
			// closed as well and the field is cleared.
			{
				// Cancelling the session token stops the keep-alive loop and the read loop's
				// condition.
				_sessionCancellation?.Cancel();
				_stream?.Dispose();
				_socket?.Close();
				_socket = null;
				State = ConnectionState.Disconnected;
			}
		}
	}

	/// <summary>
	/// When not connected, the message is logged and dropped without raising LineSent. Lines
	/// starting with a particular prefix are kept out of the verbose log.
	/// </summary>
	public async Task SendMessageAsync(string message)
	{
		if (!IsConnected)
		{
			Log.Error(Module.s<string>(-538660501) + UserName + Module.r<string>(-149984672) + message, message);
			return;
		}
		if (!message.StartsWith(Module.p<string>(-673815315), StringComparison.OrdinalIgnoreCase))
		{
			Log.Verbose(Module.q<string>(717814857) + UserName + Module.q<string>(-215274900) + message);
		}
		// The lock keeps concurrent senders from interleaving partial lines on the writer.
		await _sendLock.WaitAsync();
		try
		{
			try
			{
				await _writer.WriteLineAsync(message);
			}
			catch (Exception ex)
			{
				Log.Debug(Module.q<string>(717814857) + UserName + Module.s<string>(-1512492355) + ex.Message);
				Faulted?.Invoke(this, ex);
			}
		}
		finally
		{
			// LineSent is raised even when the write failed, so it reports attempted sends.
			LineSent?.Invoke(this, message);
			_sendLock.Release();
		}
	}

	/// <summary>
	/// Behaves like SendMessageAsync apart from its log text.
	/// </summary>
	public async Task SendLineAsync(string line)
	{
		if (!IsConnected)
		{
			Log.Error(Module.r<string>(-1052052454) + UserName + Module.s<string>(1994441941) + line, line);
			return;
		}
		if (!line.StartsWith(Module.p<string>(-673815315), StringComparison.OrdinalIgnoreCase))
		{
			Log.Verbose(Module.q<string>(717814857) + UserName + Module.r<string>(571958973) + line);
		}
		await _sendLock.WaitAsync();
		try
		{
			try
			{
				await _writer.WriteLineAsync(line);
			}
			catch (Exception ex)
			{
				Log.Debug(Module.r<string>(-1052052454) + UserName + Module.q<string>(496183375) + ex.Message);
				Faulted?.Invoke(this, ex);
			}
		}
		finally
		{
			LineSent?.Invoke(this, line);
			_sendLock.Release();
		}
	}

	private async Task ReadLinesAsync()
	{
		CancellationToken token = _sessionCancellation.Token;
		try
		{
			while (_socket != null && _socket.Connected && !token.IsCancellationRequested)
			{
				// A null line means the server closed the stream and ends the loop normally.
				string line = await _reader.ReadLineAsync();
				if (line == null)
				{
					break;
				}
				_lastLineReceived = Clock.GetUtcNow();
				// Each line is stamped at enqueue time; ProcessLineAsync measures how long it
				// waited in the queue.
				_lineChannel.Writer.TryWrite(new TimestampedLine(line));
			}
		}
		catch (IOException ex)
		{
			Log.Verbose(Module.s<string>(-538660501) + UserName + Module.q<string>(496183375) + ex.Message);
			Faulted?.Invoke(this, ex);
		}
		catch (Exception ex)
		{
			Log.Debug(ex, Module.o<string>(113601983), UserName);
			// Unexpected exceptions are rethrown after Shutdown runs. Completion of the channel
			// and HandleClosed below are then skipped.
			throw;
		}
		finally
		{
			Shutdown();
		}
		// Completing the writer lets DispatchLinesAsync finish after draining the remaining lines.
		_lineChannel.Writer.Complete();
		Log.Debug(Module.s<string>(-538660501) + UserName + Module.p<string>(2073814309));
		HandleClosed();
	}

	/// <summary>
	/// Injects a line into the same pipeline as received lines. It requires ConnectAsync to have
	/// created the channel, and the line is dropped once the channel is completed.
	/// </summary>
	public void QueueLine(string line)
	{
		_lineChannel.Writer.TryWrite(new TimestampedLine(line));
	}

	private async Task DispatchLinesAsync()
	{
		// Lines are processed one at a time in arrival order, because each is awaited before the
		// next is read.
		while (await _lineChannel.Reader.WaitToReadAsync(default(CancellationToken)))
		{
			while (_lineChannel.Reader.TryRead(out TimestampedLine line))
			{
				// ProcessLineAsync raises LineReceived once per line.
				await ProcessLineAsync(line);
			}
		}
	}

	private async Task ProcessLineAsync(TimestampedLine line)
	{
		Stopwatch stopwatch = Stopwatch.StartNew();
		DateTime parseStarted = Clock.GetUtcNow();
		ChatMessageParser message = new ChatMessageParser(EmotesEnabled, Handlers, CheermoteCache, Badges);
		message.ApplyChange(line.Line);
		DateTime parsed = Clock.GetUtcNow();
		// Covers the time from enqueue to end of parsing.
		TimeSpan queued = parsed - line.Timestamp;
		string timing = string.Format(Module.r<string>(-1101791771), queued.TotalMilliseconds);
		// When the parsed message has an UpdatedAt, the three spans are measured from it. For
		// example, a line received 40 ms after UpdatedAt, parsed from 55 ms and done at 57 ms
		// gives 40, 55 and 57, with a queue time of 17 ms.
		if (message.UpdatedAt != default(DateTime))
		{
			message.CreatedAt = line.Timestamp;
			TimeSpan untilReceived = line.Timestamp - message.UpdatedAt;
			TimeSpan untilParseStarted = parseStarted - message.UpdatedAt;
			TimeSpan untilParsed = parsed - message.UpdatedAt;
			timing = string.Format(Module.s<string>(773178237), timing, untilReceived.TotalMilliseconds, untilParseStarted.TotalMilliseconds, untilParsed.TotalMilliseconds);
		}
		Log.Verbose(string.Format(Module.r<string>(-976719930), UserName, stopwatch.Elapsed.TotalMilliseconds, timing, line.Line));
		// LineReceived fires for every line, including the protocol lines handled below.
		RaiseLineReceived(line.Line);
		string command = message.ChannelName;
		// ChannelName of the parsed message picks the branch. One value gets a fixed reply line,
		// one completes a pending ping, one closes the connection, and everything else goes to
		// HandleMessage.
		if (command == Module.p<string>(1190174188))
		{
			await SendLineAsync(Module.o<string>(-636039752));
		}
		else if (command == Module.q<string>(-855243903))
		{
			if (_pongReceived != null)
			{
				_pongReceived.SetResult(true);
			}
			else
			{
				Log.Debug(Module.s<string>(-538660501) + UserName + Module.r<string>(676750586));
			}
		}
		else if (command == Module.p<string>(2050051432))
		{
			Shutdown();
		}
		else
		{
			HandleMessage(message);
		}
	}

	public void SetConnected()
	{
		State = ConnectionState.Connected;
		Connected?.Invoke(this, EventArgs.Empty);
	}

	private void RaiseLineReceived(string line)
	{
		LineReceived?.Invoke(this, line);
	}

	/// <summary>
	/// Reports NormalClosure whatever caused the close.
	/// </summary>
	protected void HandleClosed()
	{
		IsListening = false;
		State = ConnectionState.Disconnected;
		Closed?.Invoke(this, WebSocketCloseStatus.NormalClosure);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
	{
		// The certificate is accepted only when there are no policy errors at all.
		if (errors == SslPolicyErrors.None)
		{
			return true;
		}
		Log.Warning(Module.o<string>(1058294244), UserName);
		return false;
	}

	internal struct TimestampedLine
	{
		public DateTime Timestamp;

		public string Line;

		/// <summary>
		/// The timestamp is taken when the line is created, which is when it enters the queue.
		/// </summary>
		public TimestampedLine(string line)
		{
			Timestamp = Clock.GetUtcNow();
			Line = line;
		}
	}
}
