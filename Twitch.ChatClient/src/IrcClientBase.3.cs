using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

/// <summary>
/// Base chat client. Handles the connection to the Twitch chat server and the receiving and sending of messages.
/// </summary>
public abstract class IrcClientBase
{
	private const string HostName = "irc.chat.twitch.tv";
	private const int Port = 6697;

	/// <summary>
	/// User authorisation info.
	/// </summary>
	protected ClientOptions Options;

	/// <summary>
	/// Client login name.
	/// </summary>
	protected readonly string Username;

	private bool isStopping;

	private Socket socket;
	private StreamReader reader;
	private StreamWriter writer;
	private Stream stream;

	/// <summary>
	/// Queue of received lines waiting to be handled.
	/// </summary>
	private Channel<TimestampedLine> lineChannel;

	private CancellationTokenSource cancellationSource;

	private TaskCompletionSource<bool> responseSource;

	private DateTime lastPingTime;
	private DateTime lastReceivedTime;

	private CancellationTokenSource connectSource;

	/// <summary>
	/// Handles a parsed message from the chat server.
	/// </summary>
	protected abstract void HandleMessage(CacheOptions message);

	protected static Serilog.ILogger Log =>
		global::Serilog.Log.ForContext(Module.r<string>(1522532348), Module.q<string>(974770826), false);

	/// <summary>
	/// Indicates whether the client is connected.
	/// </summary>
	public bool IsConnected2 => socket != null && socket.Connected;

	public bool IsStopping
	{
		get => isStopping;
		protected set => isStopping = value;
	}

	/// <summary>
	/// Invoked on every line received from the chat server.
	/// </summary>
	public event EventHandler<string> MessageReceived;

	/// <summary>
	/// Invoked after every attempt to send a line to the chat server.
	/// </summary>
	public event EventHandler<string> MessageSent;

	/// <summary>
	/// Invoked when the client is marked as connected.
	/// </summary>
	public event EventHandler Connected;

	/// <summary>
	/// Invoked when the connection has been set up and the worker tasks are running.
	/// </summary>
	public event EventHandler Started;

	/// <summary>
	/// Invoked when the client disconnects.
	/// </summary>
	public event EventHandler<WebSocketCloseStatus> Closed2;

	/// <summary>
	/// Invoked when a connection, certificate, read or write error occurs.
	/// </summary>
	public event EventHandler<Exception> ConnectionError;

	public bool AutoReconnect
	{
		get => autoReconnect;
		set => autoReconnect = value;
	}

	/// <summary>
	/// Gets a list of all tracked channels.
	/// </summary>
	public List<ChannelInfo> Channels =>
		ChannelMap?.Values.ToList() ?? new List<ChannelInfo>();

	public bool IsSendingAllowed
	{
		get => sendingAllowed;
		set => sendingAllowed = value;
	}

	private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1);

	/// <summary>
	/// Current connection state.
	/// </summary>
	public ConnectionState State = ConnectionState.Disconnected;

	/// <summary>
	/// List of chat events to try and parse whenever a message is received.
	/// </summary>
	protected readonly List<ChatEventHandler> Handlers2 = new List<ChatEventHandler>();

	private bool autoReconnect = true;

	/// <summary>
	/// Current dictionary of channels being tracked.
	/// </summary>
	protected Dictionary<string, ChannelInfo> ChannelMap =
		new Dictionary<string, ChannelInfo>(StringComparer.OrdinalIgnoreCase);

	protected readonly Dictionary<string, ChannelInfo2> ChannelStates =
		new Dictionary<string, ChannelInfo2>();

	private bool sendingAllowed = true;

	private readonly SemaphoreSlim startLock = new SemaphoreSlim(1);

	/// <summary>
	/// Initialises a new Twitch chat client.
	/// </summary>
	/// <param name="username">Client login name.</param>
	protected IrcClientBase(string username)
	{
		Username = username;

		// Every concrete ChatEventHandler in every loaded assembly is created once per client;
		// each needs a public parameterless constructor.
		var handlerTypes = AppDomain.CurrentDomain.GetAssemblies()
			.SelectMany(assembly => assembly.GetTypes())
			.Where(type => typeof(ChatEventHandler).IsAssignableFrom(type) && type.IsClass);

		foreach (var handlerType in handlerTypes)
		{
			Handlers2.Add((ChatEventHandler)Activator.CreateInstance(handlerType));
		}
	}

	/// <summary>
	/// Sends a ping and waits up to five seconds for the answer.
	/// </summary>
	private async Task<bool> PingAsync()
	{
		if (!IsConnected2)
		{
			return true;
		}

		// A new completion source per ping; the dispatch task completes it when the matching
		// answer is parsed.
		responseSource = new TaskCompletionSource<bool>();

		await SendAsync(Module.o<string>(2144012285));

		using (var delaySource = new CancellationTokenSource())
		{
			var responseTask = responseSource.Task;

			// The losing delay is cancelled below on success; on timeout the delay has already
			// finished.
			if (await Task.WhenAny(responseTask, Task.Delay(5000, delaySource.Token)) != responseTask)
			{
				// Clearing the source makes a late answer be logged instead of completing an
				// abandoned ping.
				responseSource = null;
				Log.Debug(Module.o<string>(-550615163) + Username + Module.q<string>(382786040));
				return false;
			}

			Log.Verbose(Module.p<string>(570597578) + Username + Module.q<string>(-1660026545));
			delaySource.Cancel();
		}

		return true;
	}

	/// <summary>
	/// Pings the server every five minutes, or after thirty seconds without any received line,
	/// and closes the connection when no answer arrives.
	/// </summary>
	private async Task KeepAliveAsync()
	{
		var token = cancellationSource.Token;

		// Runs until the socket is dropped or the connection is cancelled, checking every five
		// seconds.
		while (socket != null && socket.Connected && !token.IsCancellationRequested)
		{
			// Time since the last ping wins over silence; only this branch resets lastPingTime.
			if (Clock.GetUtcNow() > lastPingTime.AddMinutes(5d))
			{
				if (!await PingAsync())
				{
					CloseConnection();
					return;
				}

				lastPingTime = Clock.GetUtcNow();
			}
			else if (Clock.GetUtcNow() > lastReceivedTime.AddSeconds(30d))
			{
				if (!await PingAsync())
				{
					CloseConnection();
					return;
				}
			}

			try
			{
				await Task.Delay(5000, token).ConfigureAwait(false);
			}
			catch (TaskCanceledException)
			{
				return;
			}
		}
	}

	private async Task ConnectSocketAsync(CancellationToken cancellationToken)
	{
		// The token passed in is not used here, so cancelling connectSource stops only the timeout
		// delay, not the connect itself.
		await socket.ConnectAsync(Module.r<string>(976653360), Port);
		Log.Verbose(Module.p<string>(570597578) + Username + Module.s<string>(-682195718));
	}

	/// <summary>
	/// Connects to the chat server and starts reading, dispatching and keep-alive tasks.
	/// </summary>
	/// <returns>True when connected, false when the connection failed.</returns>
	public async Task<bool> StartAsync()
	{
		await startLock.WaitAsync();

		try
		{
			if (IsConnected2)
			{
				return true;
			}

			Log.Debug(Module.o<string>(-550615163) + Username + Module.o<string>(45741617));

			cancellationSource = new CancellationTokenSource();
			connectSource = new CancellationTokenSource();

			// A fresh channel on every start, because the read loop completes the previous
			// channel's writer when it ends.
			lineChannel = Channel.CreateUnbounded<TimestampedLine>(new UnboundedChannelOptions { SingleReader = true });

			socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			State = ConnectionState.Connecting;

			var connectTask = ConnectSocketAsync(connectSource.Token);
			var timeoutTask = Task.Delay(5000, connectSource.Token);

			// If the delay wins, the pending connect is abandoned; closing the socket afterwards
			// is what ends it.
			if (await Task.WhenAny(connectTask, timeoutTask).ConfigureAwait(false) == timeoutTask)
			{
				connectSource.Cancel();
				Log.Debug(Module.p<string>(570597578) + Username + Module.q<string>(1824153194));
				connectSource.Dispose();
				CloseConnection();
				OnDisconnected();
				return false;
			}

			// Cancels the unfinished five-second delay so its timer does not outlive a successful
			// connect.
			connectSource.Cancel();
			// Awaiting the finished connect surfaces any SocketException to the catch blocks
			// below.
			await connectTask.ConfigureAwait(false);

			connectSource.Dispose();
			// The NetworkStream owns the socket, so disposing the stream also closes the socket.
			stream = new NetworkStream(socket, true);
			// The second argument leaves the inner NetworkStream open when the SslStream is
			// disposed.
			var sslStream = new SslStream(stream, true, ValidateServerCertificate);

			await sslStream.AuthenticateAsClientAsync(Module.r<string>(976653360), null,
				SslProtocols.Default | SslProtocols.Tls11 | SslProtocols.Tls12, true).ConfigureAwait(false);

			stream = sslStream;

			reader = new StreamReader(stream, Encoding.UTF8);
			writer = new StreamWriter(stream) { NewLine = Module.p<string>(5698162), AutoFlush = true };

			// These tasks are not awaited; StartAsync returns as soon as they are scheduled,
			// before any line is read.
			Task.Factory.StartNew<Task>(ReadLoopAsync, TaskCreationOptions.LongRunning);
			Task.Factory.StartNew<Task>(DispatchQueueAsync, TaskCreationOptions.LongRunning);

			// Both times are reset just before the keep-alive task starts, so its first check does
			// not see stale values from an earlier connection and ping at once.
			lastReceivedTime = Clock.GetUtcNow();
			lastPingTime = Clock.GetUtcNow();

			Task.Factory.StartNew<Task>(KeepAliveAsync, TaskCreationOptions.LongRunning);

			Started?.Invoke(this, EventArgs.Empty);

			return true;
		}
		catch (IOException ioException)
		{
			Log.Error(ioException, Module.r<string>(-1904547528), Username);
			ConnectionError?.Invoke(this, ioException);
			CloseConnection();
			OnDisconnected();
			return false;
		}
		catch (SocketException socketException)
		{
			Log.Error(socketException, Module.s<string>(1136119108), Username);
			ConnectionError?.Invoke(this, socketException);
			CloseConnection();
			OnDisconnected();
			return false;
		}
		catch (AuthenticationException authenticationException)
		{
			Log.Error(authenticationException, Module.s<string>(-1829244162), Username);
			ConnectionError?.Invoke(this, null);
			CloseConnection();
			OnDisconnected();
			return false;
		}
		finally
		{
			startLock.Release();
		}
	}

	/// <summary>
	/// Shuts down the current client connection.
	/// </summary>
	public void CloseConnection()
	{
		if (socket != null)
		{
			// Cleanup runs only while the socket still reports connected; an unconnected socket is
			// left in place.
			if (IsConnected2)
			{
				// Cancelling stops the read, dispatch-independent keep-alive and read loops at
				// their next check.
				cancellationSource?.Cancel();
				socket?.Close();
				socket = null;
				State = ConnectionState.Disconnected;
			}
		}
	}

	/// <summary>
	/// Sends a raw line to the chat server.
	/// </summary>
	/// <param name="message">Raw line to send.</param>
	public async Task SendAsync(string message)
	{
		if (!IsConnected2)
		{
			// Lines starting with this prefix are logged as empty so their content does not reach
			// the log.
			var loggedMessage = message != null && message.StartsWith(Module.r<string>(1142256710), StringComparison.OrdinalIgnoreCase)
				? string.Empty
				: message;
			Log.Error(Module.s<string>(1394179871) + Username + Module.q<string>(-2004074394) + loggedMessage, loggedMessage);
			return;
		}

		// Throws NullReferenceException on a null message once connected, unlike the disconnected
		// branch above.
		if (!message.StartsWith(Module.r<string>(1142256710), StringComparison.OrdinalIgnoreCase))
		{
			Log.Verbose(Module.o<string>(-550615163) + Username + Module.r<string>(-651785336) + message);
		}

		// Serialises writes so two lines are never interleaved on the shared writer.
		await sendLock.WaitAsync();

		try
		{
			await writer.WriteLineAsync(message);
		}
		catch (Exception exception)
		{
			Log.Debug(Module.r<string>(-1811008786) + Username + Module.q<string>(-293295794) + exception.Message);
			ConnectionError?.Invoke(this, exception);
		}
		finally
		{
			// Raised in finally, so it fires even when the write failed.
			MessageSent?.Invoke(this, message);
			sendLock.Release();
		}
	}

	/// <summary>
	/// Sends a raw line to the chat server.
	/// </summary>
	/// <param name="message">Raw line to send.</param>
	public async Task SendLineAsync(string message)
	{
		if (!IsConnected2)
		{
			var loggedMessage = message != null && message.StartsWith(Module.s<string>(-1285197913), StringComparison.OrdinalIgnoreCase)
				? string.Empty
				: message;
			Log.Error(Module.p<string>(570597578) + Username + Module.r<string>(164733579) + loggedMessage, loggedMessage);
			return;
		}

		if (!message.StartsWith(Module.s<string>(-1285197913), StringComparison.OrdinalIgnoreCase))
		{
			Log.Verbose(Module.p<string>(570597578) + Username + Module.o<string>(-1302152209) + message);
		}

		await sendLock.WaitAsync();

		try
		{
			await writer.WriteLineAsync(message);
		}
		catch (Exception exception)
		{
			Log.Debug(Module.o<string>(-550615163) + Username + Module.q<string>(-293295794) + exception.Message);
			ConnectionError?.Invoke(this, exception);
		}
		finally
		{
			MessageSent?.Invoke(this, message);
			sendLock.Release();
		}
	}

	private async Task ReadLoopAsync()
	{
		var token = cancellationSource.Token;

		try
		{
			while (socket != null && socket.Connected && !token.IsCancellationRequested)
			{
				var line = await reader.ReadLineAsync();

				// Null means the server closed the stream.
				if (line == null)
				{
					break;
				}

				lastReceivedTime = Clock.GetUtcNow();

				// Re-checked after the read, which can complete after a close, so no line is
				// queued once cancelled.
				if (token.IsCancellationRequested)
				{
					break;
				}

				lineChannel.Writer.TryWrite(new TimestampedLine(line));
			}
		}
		catch (IOException ioException)
		{
			Log.Verbose(Module.q<string>(486556609) + Username + Module.q<string>(-293295794) + ioException.Message);
			ConnectionError?.Invoke(this, ioException);
		}
		catch (Exception exception)
		{
			Log.Debug(exception, Module.o<string>(-2101161929), Username);
		}
		finally
		{
			// Runs on every exit; every error is caught above, so the completion and disconnect
			// below always run.
			CloseConnection();
		}

		// Completing the writer ends the dispatch loop once the queued lines are drained.
		lineChannel.Writer.Complete();

		Log.Debug(Module.r<string>(-1811008786) + Username + Module.p<string>(-2138374182));
		OnDisconnected();
	}

	/// <summary>
	/// Puts a raw line into the receive queue as if it came from the server.
	/// </summary>
	/// <param name="text">Raw line to queue.</param>
	public void EnqueueLine(string text)
	{
		// Throws if called before the first StartAsync, since the channel does not exist yet.
		lineChannel.Writer.TryWrite(new TimestampedLine(text));
	}

	private async Task DispatchQueueAsync()
	{
		// Single consumer, matching SingleReader on the channel; lines are handled strictly in
		// arrival order.
		while (await lineChannel.Reader.WaitToReadAsync())
		{
			while (lineChannel.Reader.TryRead(out var line))
			{
				await HandleLineAsync(line);
			}
		}
	}

	private async Task HandleLineAsync(TimestampedLine line)
	{
		var stopwatch = Stopwatch.StartNew();
		var receiveStart = Clock.GetUtcNow();

		// A new parser per line receives the live channel maps, so parsing may update shared
		// channel state.
		var parser = new ConfigParser(AutoReconnect, Handlers2, ChannelMap, ChannelStates);

		parser.ParseLine(line.Text);

		if (IsSendingAllowed)
		{
			var parseEnd = Clock.GetUtcNow();

			// Total time from the line being read to the end of parsing, including time spent
			// waiting in the queue.
			var totalTime = parseEnd - line.Timestamp;
			var timing = string.Format(Module.s<string>(-1515847950), totalTime.TotalMilliseconds);

			// A default SentTime means the line carried no send time, so only the total is logged.
			if (parser.SentTime != default(DateTime))
			{
				parser.ReceivedTime = line.Timestamp;

				// Each span is measured from the parsed send time; for example sent at 0 ms, read
				// at 40 ms and parsed at 45 ms gives 40 and 45.
				var queueTime = line.Timestamp - parser.SentTime;
				var receiveTime = receiveStart - parser.SentTime;
				var parseTime = parseEnd - parser.SentTime;

				timing = string.Format(Module.s<string>(-82814020), timing, queueTime.TotalMilliseconds,
					receiveTime.TotalMilliseconds, parseTime.TotalMilliseconds);
			}

			Log.Verbose(string.Format(Module.q<string>(-921322172), Username, stopwatch.Elapsed.TotalMilliseconds,
				timing, line.Text));
		}

		RaiseMessageReceived(line.Text);

		var command = parser.Command;

		if (command == Module.s<string>(14928140))
		{
			await SendLineAsync(Module.r<string>(764280639));
		}
		else if (command == Module.o<string>(920601164))
		{
			if (responseSource != null)
			{
				// SetResult throws if the same source is completed twice, for example by a second
				// answer to one ping.
				responseSource.SetResult(true);
			}
			else
			{
				Log.Debug(Module.q<string>(486556609) + Username + Module.p<string>(-600079525));
			}
		}
		else if (command == Module.r<string>(419276537))
		{
			// Only closes the socket; whether a reconnect follows depends on the Closed2
			// subscribers.
			CloseConnection();
		}
		else
		{
			HandleMessage(parser);
		}
	}

	/// <summary>
	/// Marks the client as connected.
	/// </summary>
	public void OnConnected()
	{
		State = ConnectionState.Connected;
		Connected?.Invoke(this, EventArgs.Empty);
	}

	private void RaiseMessageReceived(string text)
	{
		if (MessageReceived != null)
		{
			MessageReceived(this, text);
		}
	}

	/// <summary>
	/// Marks the client as disconnected.
	/// </summary>
	protected void OnDisconnected()
	{
		IsStopping = false;
		State = ConnectionState.Disconnected;
		Closed2?.Invoke(this, WebSocketCloseStatus.NormalClosure);
	}

	private bool ValidateServerCertificate(object sender,
		X509Certificate certificate,
		X509Chain chain,
		SslPolicyErrors sslPolicyErrors)
	{
		// Any policy error rejects the certificate, which fails AuthenticateAsClientAsync with an
		// AuthenticationException.
		if (sslPolicyErrors == SslPolicyErrors.None)
		{
			return true;
		}

		Log.Warning(Module.p<string>(128218221), Username);
		ConnectionError?.Invoke(this, null);

		return false;
	}

	/// <summary>
	/// A received line with the time it was read.
	/// </summary>
	internal struct TimestampedLine
	{
		public DateTime Timestamp;
		public string Text;

		public TimestampedLine(string text)
		{
			// Stamped when the line is created, which is right after it is read, before it waits
			// in the queue.
			Timestamp = Clock.GetUtcNow();
			Text = text;
		}
	}
}
