/*
 * Keeps one user's TLS connection to the Twitch IRC server and turns each incoming line into a
 * parsed document for a subclass to act on. ConnectAsync opens the socket with a five-second
 * limit, wraps it in SSL, then starts three long-running loops that share one cancellation source
 * and one queue: the receive loop reads lines and queues them with a timestamp, the dispatch loop
 * drains the queue one item at a time into HandleMessageAsync, and the ping loop probes whether
 * the link is alive. HandleMessageAsync answers PING, completes a pending ping on PONG, drops the
 * link on RECONNECT and hands every other line to WriteResponse. Disconnect cancels the shared
 * source and closes the socket; all writes pass through one semaphore so lines never interleave.
 */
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
using Serilog;
using Twitch.Client.Api.Messages;

public abstract class CacheBase
{
    /// <summary>
    /// Fixed host for every connection; SslStream also authenticates against this name, so the
    /// server certificate must match it.
    /// </summary>
    private const string _server = "irc.chat.twitch.tv";

    // ReSharper disable once InconsistentNaming
    private const int _secureIRCPort = 6697;

    protected IrcClient IrcClient;
    protected readonly string Username;
    private bool _isRunning;
    private Socket _ircSocket;
    private StreamReader _outputStreamReader;
    private StreamWriter _inputStreamWriter;
    private Stream _tcpStream;
    /// <summary>
    /// Written by the receive loop and EnqueueMessage, read only by DispatchAsync; a new channel is
    /// created on each ConnectAsync, so a completed one is never reused.
    /// </summary>
    private Channel<TimestampedMessage> _messageQueue;
    /// <summary>
    /// Created per connection and cancelled by Disconnect; the receive and ping loops check its
    /// token on each pass.
    /// </summary>
    private CancellationTokenSource _cancelTokenSource;
    /// <summary>
    /// Set by SendPingAsync and completed by HandleMessageAsync when a PONG arrives; null when no
    /// successful ping is outstanding.
    /// </summary>
    private TaskCompletionSource<bool> _pingResponseSource;
    /// <summary>
    /// Updated only after a successful ping in the five-minute branch of PingLoopAsync.
    /// </summary>
    private DateTime _lastPingSent;
    /// <summary>
    /// Refreshed on every received line, not only on PONG, so any traffic counts as proof the link
    /// is alive.
    /// </summary>
    private DateTime _lastPingReceived;
    private CancellationTokenSource _connectTimeoutSource;

    /// <summary>
    /// Shared by SendRawLineAsync and SendCommandAsync so concurrent callers write whole lines one
    /// after another.
    /// </summary>
    private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1);
    public ConnectionState State = ConnectionState.Disconnected;
    protected readonly List<ChatModule> Modules = new List<ChatModule>();
    private bool _receiveOwnMessages = true;

    /// <summary>
    /// Keys compare case-insensitively, so channel names differing only in case map to the same
    /// entry.
    /// </summary>
    protected Dictionary<string, ChatCommand> _channelList =
        new Dictionary<string, ChatCommand>(StringComparer.OrdinalIgnoreCase);

    protected readonly Dictionary<string, CommandInfo> CommandsByName = new Dictionary<string, CommandInfo>();
    private bool _isProcessing = true;
    /// <summary>
    /// Serializes ConnectAsync so two callers cannot build sockets and loops at once.
    /// </summary>
    private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1);

    public event EventHandler<string> MessageReceived;
    public event EventHandler<string> MessageSent;
    public event EventHandler Connected;
    public event EventHandler Ready;
    public event EventHandler<WebSocketCloseStatus> Closed4;
    public event EventHandler<Exception> Error;

    protected abstract void WriteResponse(ViewerProfile profile);

    protected static ILogger Logger =>
        Log.ForContext(Constants.LogNames.HANDLE, Constants.LogValues.TWITCH_CLIENT, false);

    /// <summary>
    /// Reflects the socket's Connected flag, which reports the state as of its last operation
    /// rather than a live probe.
    /// </summary>
    public bool IsConnected => _ircSocket is { Connected: true };

    public bool IsRunning
    {
        get => _isRunning;
        protected set => _isRunning = value;
    }

    public bool ReceiveOwnMessages
    {
        get => _receiveOwnMessages;
        set => _receiveOwnMessages = value;
    }

    /// <summary>
    /// Returns a fresh list each call, so callers may change it without touching _channelList.
    /// </summary>
    public List<ChatCommand> Channels =>
        _channelList?.Values.ToList() ?? new List<ChatCommand>();

    public bool IsProcessing
    {
        get => _isProcessing;
        set => _isProcessing = value;
    }

    /// <summary>
    /// Scans every loaded assembly for class types assignable to ChatModule and creates one
    /// instance of each; each matching type needs a public parameterless constructor or
    /// Activator.CreateInstance throws and construction fails.
    /// </summary>
    protected CacheBase(string username)
    {
        Username = username;
        var handlerType = typeof(ChatModule);
        var modules = AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes())
            .Where((type) => handlerType.IsAssignableFrom(type) && type.IsClass);
        foreach (var module in modules)
            Modules.Add((ChatModule)Activator.CreateInstance(module));
    }

    /// <summary>
    /// Returns true without pinging when not connected, so the ping loop does not call Disconnect
    /// on an already dropped socket; otherwise waits up to 5000 ms for HandleMessageAsync to
    /// complete _pingResponseSource.
    /// </summary>
    private async Task<bool> SendPingAsync()
    {
        if (!IsConnected)
            return true;

        _pingResponseSource = new TaskCompletionSource<bool>();
        await SendRawLineAsync(TcpMessages.PING);

        using (var timeoutSource = new CancellationTokenSource())
        {
            var responseTask = _pingResponseSource.Task;
            // Races the PONG against a five-second delay; whichever finishes first decides the
            // result.
            var first = await Task.WhenAny(responseTask, Task.Delay(5000, timeoutSource.Token));
            if (first != responseTask)
            {
                Logger.Debug(Constants.LogMessages.SOCKET_PREFIX + Username + Constants.LogMessages.PING_TIMEOUT);
                return false;
            }

            Logger.Verbose(Constants.LogMessages.SOCKET_PREFIX + Username + Constants.LogMessages.PONG_RECEIVED);
            // Cancels the pending delay so its timer does not keep running after the PONG has won.
            timeoutSource.Cancel();
            _pingResponseSource = null;
        }

        return true;
    }

    /// <summary>
    /// Wakes every five seconds: if five minutes have passed since the last ping it pings, else if
    /// 30 seconds have passed with no received line it pings. Example: in a silent channel joined
    /// at 12:00:00, the first check past 12:00:30 pings; the PONG line refreshes _lastPingReceived,
    /// so the next probe comes about 30 seconds later. Any failed ping disconnects and ends the
    /// loop.
    /// </summary>
    private async Task PingLoopAsync()
    {
        var token = _cancelTokenSource.Token;
        while (_ircSocket != null && _ircSocket.Connected && !token.IsCancellationRequested)
        {
            if (SystemClock.UtcNow() > _lastPingSent.AddMinutes(5))
            {
                if (!await SendPingAsync())
                {
                    Disconnect();
                    return;
                }

                _lastPingSent = SystemClock.UtcNow();
            }
            else if (SystemClock.UtcNow() > _lastPingReceived.AddSeconds(30))
            {
                if (!await SendPingAsync())
                {
                    Disconnect();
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

    /// <summary>
    /// Connects to the fixed host and TLS port; the five-second limit is applied by ConnectAsync
    /// racing this task against a delay.
    /// </summary>
    private async Task ConnectSocketAsync(CancellationToken cancellationToken)
    {
        await _ircSocket.ConnectAsync(_server, _secureIRCPort);
        Logger.Verbose(Constants.LogMessages.SOCKET_PREFIX + Username + Constants.LogMessages.TCP_CONNECTED);
    }

    /// <summary>
    /// Returns true at once when already connected; otherwise builds a fresh socket, queue and
    /// token sources, and returns false after tearing down on timeout, IO, socket or TLS failure.
    /// On success it raises Ready but leaves State at Connecting until OnConnected is called.
    /// </summary>
    public async Task<bool> ConnectAsync()
    {
        await _connectLock.WaitAsync();
        try
        {
            if (IsConnected)
                return true;

            Logger.Debug(Constants.LogMessages.CLIENT_PREFIX + Username + Constants.LogMessages.CONNECTING);
            _cancelTokenSource = new CancellationTokenSource();
            _connectTimeoutSource = new CancellationTokenSource();
            // SingleReader matches the single DispatchAsync consumer started below.
            _messageQueue = Channel.CreateUnbounded<TimestampedMessage>(new UnboundedChannelOptions { SingleReader = true });

            _ircSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            State = ConnectionState.Connecting;

            var connectTask = ConnectSocketAsync(_connectTimeoutSource.Token);
            var timeoutTask = Task.Delay(5000, _connectTimeoutSource.Token);
            var first = await Task.WhenAny(connectTask, timeoutTask).ConfigureAwait(false);
            // On timeout the delay source is cancelled and disposed, the connection is torn down
            // and Closed4 is raised before returning false.
            if (first == timeoutTask)
            {
                Logger.Debug(Constants.LogMessages.USER_PREFIX + Username + Constants.LogMessages.CONNECTION_TIMEOUT);
                _connectTimeoutSource.Cancel();
                _connectTimeoutSource.Dispose();
                Disconnect();
                OnDisconnected();
                return false;
            }

            // Awaiting the finished task rethrows any connect failure into the catch blocks below.
            await connectTask.ConfigureAwait(false);
            _connectTimeoutSource.Cancel();
            _connectTimeoutSource.Dispose();

            // The NetworkStream owns the socket, and the SslStream is told to leave that inner
            // stream open when it is disposed.
            _tcpStream = new NetworkStream(_ircSocket, true);
            var sslStream = new SslStream(_tcpStream, true, ValidateServerCertificate);
            // Fails with AuthenticationException when ValidateServerCertificate rejects the
            // certificate, which lands in the matching catch block.
            await sslStream.AuthenticateAsClientAsync(_server).ConfigureAwait(false);
            _tcpStream = sslStream;

            _outputStreamReader = new StreamReader(_tcpStream, Encoding.UTF8);
            // IRC lines end in CRLF, and AutoFlush pushes each line onto the wire as soon as it is
            // written.
            _inputStreamWriter = new StreamWriter(_tcpStream)
            {
                NewLine = "\r\n",
                AutoFlush = true
            };

            // The loops are started without being awaited; both ping timestamps are set before the
            // ping loop starts, because default values would make its first check ping at once.
            Task.Factory.StartNew(ReceiveLoopAsync, TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(DispatchAsync, TaskCreationOptions.LongRunning);
            _lastPingReceived = SystemClock.UtcNow();
            _lastPingSent = SystemClock.UtcNow();
            Task.Factory.StartNew(PingLoopAsync, TaskCreationOptions.LongRunning);

            Ready?.Invoke(this, EventArgs.Empty);
            return true;
        }
        catch (IOException exception)
        {
            Logger.Error(exception, Constants.LogMessages.CONNECTION_FAILED, Username);
            Error?.Invoke(this, exception);
            Disconnect();
            OnDisconnected();
            return false;
        }
        catch (SocketException exception)
        {
            Logger.Error(exception, Constants.LogMessages.CONNECTION_FAILED, Username);
            Error?.Invoke(this, exception);
            Disconnect();
            OnDisconnected();
            return false;
        }
        catch (AuthenticationException exception)
        {
            Logger.Error(exception, Constants.LogMessages.TLS_AUTHENTICATION_FAILED, Username);
            // Error is raised with a null exception here, so handlers must accept null.
            Error?.Invoke(this, null);
            Disconnect();
            OnDisconnected();
            return false;
        }
        finally
        {
            _connectLock.Release();
        }
    }

    /// <summary>
    /// Acts only while a connected socket exists, so a second call does nothing; it does not raise
    /// Closed4, which callers do through OnDisconnected.
    /// </summary>
    public void Disconnect()
    {
        if (_ircSocket != null && IsConnected)
        {
            _cancelTokenSource?.Cancel();
            _ircSocket?.Close();

            _ircSocket = null;
            State = ConnectionState.Disconnected;
        }
    }

    /// <summary>
    /// When not connected the line is logged and dropped; lines starting with PASS are logged as
    /// just PASS so the credential does not reach the log. Write failures are logged and reported
    /// through Error rather than thrown, and MessageSent fires even when the write failed.
    /// </summary>
    public async Task SendRawLineAsync(string line)
    {
        if (!IsConnected)
        {
            var loggedLine = line != null && line.StartsWith(Constants.LoginStrings.PASS, StringComparison.OrdinalIgnoreCase)
                ? Constants.LoginStrings.PASS
                : line;
            Logger.Error(Constants.LogMessages.CLIENT_PREFIX + Username + Constants.LogMessages.RAW_NOT_CONNECTED + loggedLine,
                loggedLine);
            return;
        }

        if (!line.StartsWith(Constants.LoginStrings.PASS, StringComparison.OrdinalIgnoreCase))
        {
            Logger.Verbose(Constants.LogMessages.CLIENT_PREFIX + Username + Constants.LogMessages.OUTGOING_RAW + line);
        }

        await _writeLock.WaitAsync();
        try
        {
            try
            {
                await _inputStreamWriter.WriteLineAsync(line);
            }
            catch (Exception exception)
            {
                Logger.Debug(Constants.LogMessages.SOCKET_PREFIX + Username + Constants.LogMessages.CANNOT_SEND_RAW +
                             exception.Message);
                Error?.Invoke(this, exception);
            }
        }
        finally
        {
            MessageSent?.Invoke(this, line);
            _writeLock.Release();
        }
    }

    /// <summary>
    /// Same flow as SendRawLineAsync with different log prefixes; both share _writeLock, so their
    /// lines never interleave.
    /// </summary>
    public async Task SendCommandAsync(string command)
    {
        if (!IsConnected)
        {
            var loggedCommand = command != null && command.StartsWith(Constants.LoginStrings.PASS, StringComparison.OrdinalIgnoreCase)
                ? Constants.LoginStrings.PASS
                : command;
            Logger.Error(Constants.LogMessages.CLIENT_PREFIX + Username + Constants.LogMessages.NOT_CONNECTED + loggedCommand,
                loggedCommand);
            return;
        }

        if (!command.StartsWith(Constants.LoginStrings.PASS, StringComparison.OrdinalIgnoreCase))
        {
            Logger.Verbose(Constants.LogMessages.USER_PREFIX + Username + Constants.LogMessages.OUTGOING + command);
        }

        await _writeLock.WaitAsync();
        try
        {
            try
            {
                await _inputStreamWriter.WriteLineAsync(command);
            }
            catch (Exception exception)
            {
                Logger.Debug(Constants.LogMessages.USER_PREFIX + Username + Constants.LogMessages.CANNOT_SEND +
                             exception.Message);
                Error?.Invoke(this, exception);
            }
        }
        finally
        {
            MessageSent?.Invoke(this, command);
            _writeLock.Release();
        }
    }

    /// <summary>
    /// Reads lines until the socket is gone, the token is cancelled or the stream ends, queueing
    /// each with its arrival time. An IOException ends the loop normally; any other exception
    /// completes the queue, raises Closed4 and is rethrown into the unawaited task.
    /// </summary>
    private async Task ReceiveLoopAsync()
    {
        var token = _cancelTokenSource.Token;
        try
        {
            string line;
            while (_ircSocket != null && _ircSocket.Connected && !token.IsCancellationRequested
                   && (line = await _outputStreamReader.ReadLineAsync()) != null)
            {
                _lastPingReceived = SystemClock.UtcNow();
                // Checked again because the read may have waited a long time; a line read after
                // cancellation is discarded.
                if (token.IsCancellationRequested)
                    break;

                _messageQueue.Writer.TryWrite(new TimestampedMessage(line));
            }
        }
        catch (IOException exception)
        {
            Logger.Verbose(Constants.LogMessages.RECEIVE_PREFIX + Username + Constants.LogMessages.READ_FAILED +
                           exception.Message);
            Error?.Invoke(this, exception);
        }
        catch (Exception exception)
        {
            Logger.Debug(exception, Constants.LogMessages.FATAL_EXCEPTION, Username);
            _messageQueue.Writer.TryComplete();
            OnDisconnected();
            throw;
        }
        finally
        {
            Disconnect();
        }

        // Completing the writer lets DispatchAsync exit once the remaining items are drained.
        _messageQueue.Writer.Complete();
        Logger.Debug(Constants.LogMessages.USER_PREFIX + Username + Constants.LogMessages.SHUTTING_DOWN);
        OnDisconnected();
    }

    /// <summary>
    /// Injects a line as if it had been received, so it goes through the same ordered dispatch;
    /// once the queue is completed TryWrite returns false and the line is dropped.
    /// </summary>
    public void EnqueueMessage(string message)
    {
        _messageQueue.Writer.TryWrite(new TimestampedMessage(message));
    }

    /// <summary>
    /// The only consumer: each item is awaited before the next, so lines are handled in arrival
    /// order and one slow handler delays all later lines.
    /// </summary>
    private async Task DispatchAsync()
    {
        while (await _messageQueue.Reader.WaitToReadAsync())
            while (_messageQueue.Reader.TryRead(out var item))
            {
                await HandleMessageAsync(item);
            }
    }

    /// <summary>
    /// Builds a ConfigDocument per line from the current ReceiveOwnMessages value, modules, channel
    /// list and command table, then parses the line into it.
    /// </summary>
    private async Task HandleMessageAsync(TimestampedMessage item)
    {
        var stopwatch = Stopwatch.StartNew();
        var receivedAt = SystemClock.UtcNow();
        var document = new ConfigDocument(ReceiveOwnMessages, Modules, _channelList, CommandsByName);
        document.ApplyLine(item.Message);

        // IsProcessing only controls this timing log; raising MessageReceived and the command
        // handling below always run.
        if (IsProcessing)
        {
            var handledAt = SystemClock.UtcNow();
            var queueTime = handledAt - item.Timestamp;
            var timing = string.Format(Constants.LogMessages.QUEUE_TIME_FORMAT, queueTime.TotalMilliseconds);
            // When the document carries ExpiresAt, delays are measured from it. Example: ExpiresAt
            // 10:00:00.000, queued at .120, handling started at .150 and timing taken at .180 give
            // 120, 150 and 180 ms.
            if (document.ExpiresAt != default(DateTime))
            {
                document.CreatedAt = item.Timestamp;
                var sentDelay = item.Timestamp - document.ExpiresAt;
                var receiveDelay = receivedAt - document.ExpiresAt;
                var handleDelay = handledAt - document.ExpiresAt;
                timing = string.Format(Constants.LogMessages.LATENCY_FORMAT, timing, sentDelay.TotalMilliseconds,
                    receiveDelay.TotalMilliseconds, handleDelay.TotalMilliseconds);
            }

            Logger.Verbose(string.Format(Constants.LogMessages.MESSAGE_HANDLED_FORMAT, Username,
                stopwatch.Elapsed.TotalMilliseconds, timing, item.Message));
        }

        // MessageReceived is raised for every line, PING and PONG included, before the
        // command-specific handling.
        InvokeOnRawMessageReceived(item.Message);

        var command = document.Channel;
        if (command == TcpMessages.PING_COMMAND)
        {
            await SendCommandAsync(TcpMessages.PONG);
        }
        else if (command == TcpMessages.PONG_COMMAND)
        {
            // Completes the ping awaited in SendPingAsync; a PONG with no ping pending is only
            // logged.
            if (_pingResponseSource != null)
                _pingResponseSource.SetResult(true);
            else
                Logger.Debug(Constants.LogMessages.USER_PREFIX + Username + Constants.LogMessages.UNEXPECTED_PONG);
        }
        else if (command == TcpMessages.RECONNECT)
        {
            // Only disconnects here; the receive loop then sees the closed socket and shuts down
            // the queue.
            Disconnect();
        }
        else
        {
            WriteResponse(document);
        }
    }

    /// <summary>
    /// ConnectAsync never calls this, so State becomes Connected and Connected is raised only when
    /// this is invoked.
    /// </summary>
    public void OnConnected()
    {
        State = ConnectionState.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    private void InvokeOnRawMessageReceived(string rawMessage)
    {
        MessageReceived?.Invoke(this, rawMessage);
    }

    /// <summary>
    /// Always reports NormalClosure, whatever the cause, including a connect timeout or a failed
    /// read.
    /// </summary>
    protected void OnDisconnected()
    {
        IsRunning = false;
        State = ConnectionState.Disconnected;
        Closed4?.Invoke(this, WebSocketCloseStatus.NormalClosure);
    }

    /// <summary>
    /// Accepts only certificates with no policy errors; otherwise it logs, raises Error with null
    /// and rejects, so AuthenticateAsClientAsync throws and ConnectAsync raises Error with null
    /// again.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool ValidateServerCertificate(
        object sender,
        X509Certificate certificate,
        X509Chain chain,
        SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;

        Logger.Warning(Constants.LogMessages.TLS_NOT_VERIFIED, Username);
        Error?.Invoke(this, null);
        return false;
    }

    /// <summary>
    /// Stamps the UTC time when the line is queued, which HandleMessageAsync uses to measure how
    /// long it waited.
    /// </summary>
    internal struct TimestampedMessage
    {
        public DateTime Timestamp;
        public string Message;

        public TimestampedMessage(string message)
        {
            Timestamp = SystemClock.UtcNow();
            Message = message;
        }
    }
}
