/*
 * Implements a Twitch IRC chat client over a TLS TCP socket, leaving subclasses to handle parsed
 * messages through HandleMessage. ConnectAsync opens the socket and TLS stream, then starts three
 * background tasks. ReadLoopAsync pushes each received line into an unbounded channel,
 * ProcessQueueAsync drains it in order through ProcessLineAsync, and MonitorConnectionAsync
 * periodically runs a login handshake to keep the link alive. Writes from SendMessageAsync and
 * HandleServerLineAsync share one semaphore so lines never interleave. Disconnect and
 * RaiseDisconnected split teardown: the first closes the socket, the second updates state and
 * raises the event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common;
using Twitch.Common.Models.Api;

public abstract class IrcClientBase
{
	private const string ServerHost = "irc.chat.twitch.tv";
	private const int ServerPort = 6697;
	protected ClientOptions Credentials;
	protected readonly string Nickname;
	private bool _isReceiving;
	private Socket _socket;
	private StreamReader _reader;
	private StreamWriter _writer;
	private Stream _stream;
	private Channel<QueuedLine> _incoming;
	private CancellationTokenSource _readCancellation;
	private TaskCompletionSource<bool> _loginCompletion;
	private DateTime _lastLoginAt;
	private DateTime _lastReadAt;
	private CancellationTokenSource _connectCancellation;
	protected abstract void HandleMessage(ViewerProfile p0);

	/// <summary>
	/// A new contextual logger is built on every access rather than cached.
	/// </summary>
	protected static ILogger Logger
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return Log.ForContext(Module.ResolveKeyed<string>(-1238368928), Module.o<string>(-278389401), false);
		}
	}

	public event EventHandler<string> RawMessageReceived;

	public event EventHandler<string> MessageSent;

	public event EventHandler Connected;

	public event EventHandler Ready;

	public event EventHandler<WebSocketCloseStatus> Disconnected;

	public event EventHandler<Exception> ErrorOccurred;

	private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1);

	public ConnectionState State = ConnectionState.Disconnected;

	protected readonly List<IEmoteService> MessageHandlers = new List<IEmoteService>();

	private bool _isRoomStateEnabled = true;

	/// <summary>
	/// Lookups ignore case, so prefixes that differ only in letter case map to the same cheermote.
	/// </summary>
	protected Dictionary<string, Cheermote> CheermotesByPrefix = new Dictionary<string, Cheermote>((IEqualityComparer<string>)StringComparer.OrdinalIgnoreCase);

	protected readonly Dictionary<string, TwitchApiBadge> BadgesByName = new Dictionary<string, TwitchApiBadge>();

	private bool _isBadgeTrackingEnabled = true;

	/// <summary>
	/// Serializes ConnectAsync so two concurrent callers cannot each create a socket and start
	/// duplicate background tasks.
	/// </summary>
	private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1);

	/// <summary>
	/// Scans every assembly loaded at construction time and creates one instance of each class
	/// assignable to IEmoteService, using its parameterless constructor. Assemblies loaded later
	/// are not seen.
	/// </summary>
	protected IrcClientBase(string nickname)
	{
		Nickname = nickname;
		Type handlerType = typeof(IEmoteService);
		IEnumerable<Type> handlerTypes = AppDomain.CurrentDomain.GetAssemblies()
			.SelectMany(assembly => assembly.GetTypes())
			.Where(type => handlerType.IsAssignableFrom(type) && type.IsClass);
		foreach (Type type in handlerTypes)
		{
			MessageHandlers.Add((IEmoteService)Activator.CreateInstance(type));
		}
	}

	public bool IsRoomStateEnabled
	{
		get
		{
			return _isRoomStateEnabled;
		}
		set
		{
			_isRoomStateEnabled = value;
		}
	}

	/// <summary>
	/// Returns a new list copied from the dictionary values, so callers cannot change the
	/// dictionary through it; a null dictionary yields an empty list.
	/// </summary>
	public List<Cheermote> Cheermotes
	{
		get
		{
			Dictionary<string, Cheermote> dictionary = CheermotesByPrefix;
			List<Cheermote> result;
			if (dictionary == null)
			{
				result = null;
			}
			else
			{
				IEnumerable<Cheermote> source = dictionary.Values;
				result = Enumerable.ToList<Cheermote>(source);
			}
			return result ?? new List<Cheermote>();
		}
	}

	public bool IsBadgeTrackingEnabled
	{
		get
		{
			return _isBadgeTrackingEnabled;
		}
		set
		{
			_isBadgeTrackingEnabled = value;
		}
	}

	/// <summary>
	/// Sends a fixed command, then races _loginCompletion against a 5000 ms delay. ProcessLineAsync
	/// completes that source when the matching reply arrives. The result is false only on timeout,
	/// in which case _loginCompletion is left set.
	/// </summary>
	private async Task<bool> LoginAsync()
	{
		if (!IsConnected)
		{
			return true;
		}
		_loginCompletion = new TaskCompletionSource<bool>();
		await SendMessageAsync(Module.ResolveKeyed<string>(-1142898902));
		using (CancellationTokenSource loginCancellation = new CancellationTokenSource())
		{
			Task<bool> loginTask = _loginCompletion.Task;
			Task completed = await Task.WhenAny(loginTask, Task.Delay(5000, loginCancellation.Token));
			if (completed != loginTask)
			{
				Logger.Verbose(Module.o<string>(-1871880699) + Nickname + Module.s<string>(815449342));
				return false;
			}
			// Cancels the pending delay so its timer is released once the reply has won the race.
			loginCancellation.Cancel();
			Logger.Debug(Module.o<string>(-1871880699) + Nickname + Module.Resolve<string>(1271542741));
			_loginCompletion = null;
			return true;
		}
	}

	/// <summary>
	/// Checks the link every 5 s. After 5 minutes since the last login it logs in again and resets
	/// _lastLoginAt. Otherwise, if more than 30 s have passed since _lastReadAt, it probes with a
	/// login without resetting _lastLoginAt. For example, with a login 2 minutes ago and the last
	/// read 31 s ago, the second branch runs. Any failed login disconnects.
	/// </summary>
	private async Task MonitorConnectionAsync()
	{
		CancellationToken token = _readCancellation.Token;
		if (!await LoginAsync())
		{
			Disconnect();
			return;
		}
		_lastLoginAt = SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();
		while (true)
		{
			try
			{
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
			if (SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej() > _lastLoginAt.AddMinutes(5.0))
			{
				if (!await LoginAsync())
				{
					Disconnect();
					return;
				}
				_lastLoginAt = SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();
			}
			else if (SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej() > _lastReadAt.AddSeconds(30.0))
			{
				if (!await LoginAsync())
				{
					Disconnect();
					return;
				}
			}
		}
	}

	private async Task ConnectSocketAsync(CancellationToken ct)
	{
		await _socket.ConnectAsync(Module.s<string>(-1072799070), ServerPort);
		Logger.Verbose(Module.ResolveOffset<string>(-874757626) + Nickname + Module.ResolveOffset<string>(448430702));
	}

	/// <summary>
	/// Returns true immediately if already connected. Otherwise it builds fresh cancellation
	/// sources and a fresh channel, so state from a previous connection is not reused. State stays
	/// Connecting here; only RaiseConnected moves it to Connected. IO, socket and TLS
	/// authentication failures are reported through ErrorOccurred and Disconnected and return
	/// false; other exceptions propagate, and the lock is still released.
	/// </summary>
	public async Task<bool> ConnectAsync()
	{
		await _connectLock.WaitAsync();
		try
		{
			if (IsConnected)
			{
				Logger.Debug(Module.Resolve<string>(1993181605) + Nickname + Module.o<string>(-886519360));
				return true;
			}
			State = ConnectionState.Connecting;
			Logger.Debug(Module.ResolveKeyed<string>(253105777) + Nickname + Module.Resolve<string>(2075872263));
			_readCancellation = new CancellationTokenSource();
			_connectCancellation = new CancellationTokenSource();
			// SingleReader matches the design: ProcessQueueAsync is the only consumer of this
			// channel.
			_incoming = Channel.CreateUnbounded<QueuedLine>(new UnboundedChannelOptions
			{
				SingleReader = true
			});
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			Task connectTask = ConnectSocketAsync(_connectCancellation.Token);
			Task timeoutTask = Task.Delay(5000, _connectCancellation.Token);
			// Gives the TCP connect 5000 ms; if the delay finishes first the attempt is abandoned.
			Task completed = await Task.WhenAny(connectTask, timeoutTask).ConfigureAwait(false);
			if (completed == timeoutTask)
			{
				_connectCancellation.Cancel();
				_connectCancellation.Dispose();
				Disconnect();
				RaiseDisconnected();
				return false;
			}
			await connectTask.ConfigureAwait(false);
			_connectCancellation.Cancel();
			_connectCancellation.Dispose();
			// The NetworkStream owns the socket, so disposing the stream also closes the socket.
			_stream = new NetworkStream(_socket, true);
			SslStream sslStream = new SslStream(_stream, true, ValidateServerCertificate);
			// Returning false from ValidateServerCertificate makes this call throw
			// AuthenticationException, which is handled below.
			await sslStream.AuthenticateAsClientAsync(Module.o<string>(1999347022), null, SslProtocols.Tls11 | SslProtocols.Tls12, true).ConfigureAwait(false);
			_stream = sslStream;
			_reader = new StreamReader(_stream, Encoding.UTF8);
			// AutoFlush pushes each WriteLineAsync straight to the TLS stream instead of leaving
			// it buffered.
			_writer = new StreamWriter(_stream)
			{
				NewLine = Module.s<string>(-107983296),
				AutoFlush = true
			};
			// StartNew with an async delegate returns a Task<Task> whose outer task ends at the
			// first await, so LongRunning only covers the synchronous start. The returned tasks
			// are not awaited here.
			Task.Factory.StartNew<Task>(ReadLoopAsync, TaskCreationOptions.LongRunning);
			Task.Factory.StartNew<Task>(ProcessQueueAsync, TaskCreationOptions.LongRunning);
			// Both timestamps are set before the monitor starts, because it compares the current
			// time against them.
			_lastReadAt = SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();
			_lastLoginAt = SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();
			Task.Factory.StartNew<Task>(MonitorConnectionAsync, TaskCreationOptions.LongRunning);
			Ready?.Invoke(this, EventArgs.Empty);
			return true;
		}
		catch (IOException ex)
		{
			Logger.Error<string>(ex, Module.ResolveOffset<string>(-518044835), Nickname);
			ErrorOccurred?.Invoke(this, ex);
			Disconnect();
			RaiseDisconnected();
			return false;
		}
		catch (SocketException ex)
		{
			Logger.Error<string>(ex, Module.Resolve<string>(824425835), Nickname);
			ErrorOccurred?.Invoke(this, ex);
			Disconnect();
			RaiseDisconnected();
			return false;
		}
		catch (AuthenticationException ex)
		{
			Logger.Error<string>(ex, Module.o<string>(773785465), Nickname);
			ErrorOccurred?.Invoke(this, null);
			Disconnect();
			RaiseDisconnected();
			return false;
		}
		finally
		{
			_connectLock.Release();
		}
	}

	/// <summary>
	/// Does nothing when no socket exists. Cancelling the read token stops both the read loop and
	/// the monitor. Raising Disconnected is left to callers.
	/// </summary>
	public void Disconnect()
	{
		if (_socket != null)
		{
			if (IsConnected)
			{
				_readCancellation?.Cancel();
				_socket?.Close();
			}
			_socket = null;
			State = ConnectionState.Disconnected;
		}
	}

	public bool IsConnected
	{
		get
		{
			Socket socket = _socket;
			if (socket == null)
			{
				return false;
			}
			return socket.Connected;
		}
	}

	public bool IsReceiving
	{
		get
		{
			return _isReceiving;
		}
		protected set
		{
			_isReceiving = value;
		}
	}

	/// <summary>
	/// Writes one line under _writeLock. Write failures are logged and raised through ErrorOccurred
	/// rather than thrown. MessageSent fires from the finally block, so it also fires when the
	/// write failed.
	/// </summary>
	public async Task SendMessageAsync(string message)
	{
		if (!IsConnected)
		{
			Logger.Error<string>(Module.Resolve<string>(1993181605) + Nickname + Module.o<string>(-143060293) + message, message);
			return;
		}
		// Messages starting with a particular prefix are not logged at verbose level.
		if (!message.StartsWith(Module.o<string>(-123605988), StringComparison.OrdinalIgnoreCase))
		{
			Logger.Verbose(Module.s<string>(-922046907) + Nickname + Module.Resolve<string>(512766500) + message);
		}
		await _writeLock.WaitAsync();
		try
		{
			try
			{
				await _writer.WriteLineAsync(message);
			}
			catch (Exception ex)
			{
				Logger.Debug(Module.s<string>(-922046907) + Nickname + Module.Resolve<string>(1899670499) + ex.Message);
				ErrorOccurred?.Invoke(this, ex);
			}
		}
		finally
		{
			MessageSent?.Invoke(this, message);
			_writeLock.Release();
		}
	}

	/// <summary>
	/// Follows the same write path as SendMessageAsync; ProcessLineAsync uses it to send its reply
	/// to a server command.
	/// </summary>
	public async Task HandleServerLineAsync(string line)
	{
		if (!IsConnected)
		{
			Logger.Error<string>(Module.s<string>(-922046907) + Nickname + Module.o<string>(-143060293) + line, line);
			return;
		}
		if (!line.StartsWith(Module.ResolveKeyed<string>(-1449855158), StringComparison.OrdinalIgnoreCase))
		{
			Logger.Verbose(Module.ResolveOffset<string>(-874757626) + Nickname + Module.ResolveOffset<string>(-1574869171) + line);
		}
		await _writeLock.WaitAsync();
		try
		{
			try
			{
				await _writer.WriteLineAsync(line);
			}
			catch (Exception ex)
			{
				Logger.Debug(Module.s<string>(-922046907) + Nickname + Module.ResolveOffset<string>(982841684) + ex.Message);
				ErrorOccurred?.Invoke(this, ex);
			}
		}
		finally
		{
			MessageSent?.Invoke(this, line);
			_writeLock.Release();
		}
	}

	private async Task ReadLoopAsync()
	{
		CancellationToken token = _readCancellation.Token;
		try
		{
			try
			{
				while (!token.IsCancellationRequested && _socket != null && _socket.Connected)
				{
					// Stamped before each blocking read, so the monitor's 30 s check measures the
					// time since the loop last received a line and began waiting again.
					_lastReadAt = SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();
					string line = await _reader.ReadLineAsync();
					// A null line means the server closed the stream.
					if (line == null)
					{
						break;
					}
					_incoming.Writer.TryWrite(new QueuedLine(line));
				}
			}
			catch (IOException ex)
			{
				Logger.Verbose(Module.o<string>(-1871880699) + Nickname + Module.o<string>(-828156445) + ex.Message);
				ErrorOccurred?.Invoke(this, ex);
			}
			catch (Exception ex)
			{
				Logger.Debug<string>(ex, Module.ResolveKeyed<string>(1560489156), Nickname);
				_incoming.Writer.TryComplete();
				RaiseDisconnected();
				throw;
			}
		}
		finally
		{
			// The finally runs on the rethrow path too; that path completes the channel and raises
			// Disconnected in its catch, and the lines below run only when the loop ends without rethrowing.
			Disconnect();
		}
		// Completing the writer lets ProcessQueueAsync drain the remaining lines and then leave
		// its loop.
		_incoming.Writer.Complete();
		Logger.Debug(Module.ResolveKeyed<string>(253105777) + Nickname + Module.o<string>(860904324));
		RaiseDisconnected();
	}

	/// <summary>
	/// Feeds a line into the same pipeline as socket input, stamped with the current time.
	/// _incoming exists only after ConnectAsync, so an earlier call throws NullReferenceException.
	/// Once the channel is completed, TryWrite returns false and the line is dropped.
	/// </summary>
	public void QueueMessage(string line)
	{
		_incoming.Writer.TryWrite(new QueuedLine(line));
	}

	private async Task ProcessQueueAsync()
	{
		// Awaiting each line before reading the next keeps processing strictly in arrival order.
		while (await _incoming.Reader.WaitToReadAsync())
		{
			while (_incoming.Reader.TryRead(out QueuedLine line))
			{
				// RawMessageReceived fires once per line, from ProcessLineAsync.
				await ProcessLineAsync(line);
			}
		}
	}

	/// <summary>
	/// Parses the line's tags, optionally logs timing, raises RawMessageReceived, then routes on
	/// parser.Nickname. One command triggers a reply line, another completes a pending login, a
	/// third disconnects, and everything else goes to HandleMessage.
	/// </summary>
	private async Task ProcessLineAsync(QueuedLine message)
	{
		Stopwatch stopwatch = Stopwatch.StartNew();
		DateTime startedAt = SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();
		EmoteBadgeParser parser = new EmoteBadgeParser(IsRoomStateEnabled, MessageHandlers, CheermotesByPrefix, BadgesByName);
		parser.ParseMessageTags(message.Text);
		if (IsBadgeTrackingEnabled)
		{
			DateTime finishedAt = SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();
			// total is the time from queueing to the end of parsing. For example, a line queued at
			// t that finishes parsing at t+12 ms gives 12.
			TimeSpan total = finishedAt - message.ReceivedAt;
			string timing = string.Format(Module.ResolveKeyed<string>(-1252066380), total.TotalMilliseconds);
			if (parser.UpdatedAt != default(DateTime))
			{
				parser._OAInMOllmIZT32mB6HwDSK5rigH = message.ReceivedAt;
				// When the parser has an UpdatedAt, the three spans are measured from it. For
				// example, if UpdatedAt is 100 ms before receipt, parsing starts 3 ms after
				// receipt and ends 12 ms after, the values are 100, 103 and 112.
				TimeSpan queued = message.ReceivedAt - parser.UpdatedAt;
				TimeSpan started = startedAt - parser.UpdatedAt;
				TimeSpan finished = finishedAt - parser.UpdatedAt;
				timing = string.Format(Module.s<string>(-1575898525), timing, queued.TotalMilliseconds, started.TotalMilliseconds, finished.TotalMilliseconds);
			}
			Logger.Verbose(string.Format(Module.ResolveOffset<string>(305408986), Nickname, stopwatch.Elapsed.TotalMilliseconds, timing, message.Text));
		}
		RaiseRawMessageReceived(message.Text);
		string command = parser.Nickname;
		if (command == Module.o<string>(1497790227))
		{
			await HandleServerLineAsync(Module.Resolve<string>(-1859477873));
		}
		else if (command == Module.s<string>(-403576435))
		{
			// Without a pending login there is nothing to complete, and the reply is only logged.
			if (_loginCompletion != null)
			{
				_loginCompletion.SetResult(true);
			}
			else
			{
				Logger.Debug(Module.s<string>(-922046907) + Nickname + Module.Resolve<string>(-875339771));
			}
		}
		else if (command == Module.ResolveOffset<string>(331087240))
		{
			Disconnect();
		}
		else
		{
			// The parser itself is passed as the ViewerProfile.
			HandleMessage(parser);
		}
	}

	/// <summary>
	/// Public, because ConnectAsync never sets Connected itself; something else must call this once
	/// the session is established.
	/// </summary>
	public void RaiseConnected()
	{
		State = ConnectionState.Connected;
		Connected?.Invoke(this, EventArgs.Empty);
	}

	private void RaiseRawMessageReceived(string line)
	{
		if (RawMessageReceived != null)
		{
			RawMessageReceived(this, line);
		}
	}

	/// <summary>
	/// Always reports NormalClosure, whatever caused the disconnect.
	/// </summary>
	protected void RaiseDisconnected()
	{
		IsReceiving = false;
		State = ConnectionState.Disconnected;
		Disconnected?.Invoke(this, WebSocketCloseStatus.NormalClosure);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		if (sslPolicyErrors == SslPolicyErrors.None)
		{
			return true;
		}
		Logger.Warning<string>(Module.ResolveKeyed<string>(1078504519), Nickname);
		ErrorOccurred?.Invoke(this, null);
		return false;
	}

	/// <summary>
	/// ReceivedAt is set when the line is queued, which makes it the starting point for the timing
	/// spans in ProcessLineAsync.
	/// </summary>
	internal struct QueuedLine
	{
		public DateTime ReceivedAt;

		public string Text;

		public QueuedLine(string text)
		{
			ReceivedAt = SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();
			Text = text;
		}
	}
}
