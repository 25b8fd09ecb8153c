/*
 * Keeps a TLS connection to the Twitch chat server and moves IRC lines both ways. ConnectAsync
 * opens the socket with a 5 second timeout, wraps it in TLS 1.2 and starts three long-running
 * loops. ReadLoopAsync pushes each received line into an unbounded channel, and
 * ProcessMessagesAsync drains that channel one line at a time. HandleMessageAsync answers PING,
 * completes a pending keep-alive PONG, closes on RECONNECT and passes every other line to the
 * subclass's HandleParsedMessage. KeepAliveAsync pings when the link is idle and closes the socket
 * if no PONG arrives. The loops share _loopCancellation, _writes and the timestamps, and the read
 * loop's exit completes the channel and raises Closed2.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models.Api;

public abstract class IrcClientBase
{
    /// <summary>
    /// Used both for the TCP connect and as the target host name checked during the TLS handshake
    /// in ConnectAsync.
    /// </summary>
    private const string ChatHostname = "irc.chat.twitch.tv";
    /// <summary>
    /// ConnectAsync wraps the stream in an SslStream before any line is written, so this port only
    /// ever carries TLS traffic.
    /// </summary>
    private const int ChatDefaultPort = 6697;

    protected ClientOptions ConnectionOptions;
    protected readonly string UserName;

    /// <summary>
    /// Reset to false by HandleDisconnect and set by subclasses through the protected setter.
    /// </summary>
    private bool _isAuthenticated;

    public event EventHandler<string> MessageReceived;
    public event EventHandler<string> MessageSent;

    private Socket _socket;
    private StreamReader _reader;
    private StreamWriter _writer;
    private Stream _stream;

    /// <summary>
    /// Created anew on each ConnectAsync. ReadLoopAsync and EnqueueMessage write to it, and
    /// ProcessMessagesAsync is its only reader, which matches SingleReader = true.
    /// </summary>
    private Channel<QueuedMessage> _writes;
    /// <summary>
    /// Shared token for the read and keep-alive loops, created per connection.
    /// </summary>
    private CancellationTokenSource _loopCancellation;

    public event EventHandler Connected;
    public event EventHandler LoggedIn;
    public event EventHandler<WebSocketCloseStatus> Closed2;
    public event EventHandler<Exception> ErrorOccurred;

    /// <summary>
    /// Non-null while a PING waits for its PONG, and completed by HandleMessageAsync when a PONG
    /// arrives.
    /// </summary>
    private TaskCompletionSource<bool> _taskCompletionSource;
    /// <summary>
    /// Together with _lastMessage, this decides when KeepAliveAsync sends a PING.
    /// </summary>
    private DateTime _lastPong;
    private DateTime _lastMessage;
    private CancellationTokenSource _connectCancellation;

    protected abstract void HandleParsedMessage(IrcMessage message);

    protected static ILogger Logger => Log.ForContext("SourceContext", nameof(IrcClientBase), false);

    public bool IsSocketConnected => _socket?.Connected ?? false;

    public bool IsAuthenticated
    {
        get => _isAuthenticated;
        protected set => _isAuthenticated = value;
    }

    /// <summary>
    /// Pairs a line with the time it was queued, so HandleMessageAsync can log how long the line
    /// waited before parsing.
    /// </summary>
    internal struct QueuedMessage
    {
        public DateTime QueuedAt;
        public string Text;

        public QueuedMessage(string text)
        {
            QueuedAt = SystemClock.UtcNow();
            Text = text;
        }
    }

    public bool ParseMessages
    {
        get => _parseMessages;
        set => _parseMessages = value;
    }

    /// <summary>
    /// Builds a new list copy on every call, and falls back to an empty list if the dictionary is
    /// null.
    /// </summary>
    public List<Cheermote> Cheermotes =>
        CheermotesByPrefix?.Values.ToList()
        ?? new List<Cheermote>();

    public bool UseBadges
    {
        get => _useBadges;
        set => _useBadges = value;
    }

    /// <summary>
    /// Serializes writes so that lines from SendLineAsync and SendCommandAsync, such as a
    /// keep-alive PING and a PONG reply, don't interleave on the StreamWriter.
    /// </summary>
    private readonly SemaphoreSlim _commandSemaphore = new SemaphoreSlim(1);

    public ConnectionState CurrentState = ConnectionState.Disconnected;
    protected readonly List<IEmoteService> Extensions = new List<IEmoteService>();
    private bool _parseMessages = true;
    /// <summary>
    /// Lookup ignores case, so "Cheer" and "cheer" find the same entry.
    /// </summary>
    protected Dictionary<String, Cheermote> CheermotesByPrefix = new Dictionary<String, Cheermote>(StringComparer.OrdinalIgnoreCase);
    protected readonly Dictionary<String, TwitchApiBadge> Badges = new Dictionary<String, TwitchApiBadge>();
    private bool _useBadges = true;
    /// <summary>
    /// Makes concurrent ConnectAsync calls run one at a time. A caller that enters after a
    /// successful connect returns true at once.
    /// </summary>
    private readonly SemaphoreSlim _connectSemaphore = new SemaphoreSlim(1);

    protected IrcClientBase(string userName)
    {
        UserName = userName;

        // Each match must be a concrete class with a public parameterless constructor, or
        // Activator.CreateInstance throws and this constructor fails.
        foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes()).Where(type => typeof(IEmoteService).IsAssignableFrom(type) && type.IsClass))
        {
            Extensions.Add((IEmoteService) Activator.CreateInstance(type));
        }
    }

    /// <summary>
    /// Returns true when the socket is already down, so KeepAliveAsync doesn't close it again.
    /// Otherwise it sends PING and waits up to 5000 ms for HandleMessageAsync to complete
    /// _taskCompletionSource.
    /// </summary>
    private async Task<bool> SendPingAsync()
    {
        if (!IsSocketConnected)
            return true;

        // Set before the PING is written, so a fast PONG finds a pending source.
        _taskCompletionSource = new TaskCompletionSource<bool>();
        await SendLineAsync("PING");

        CancellationTokenSource timeout = new CancellationTokenSource();
        try
        {
            Task<bool> pongTask = _taskCompletionSource.Task;
            // Whichever task finishes first decides the result. On timeout the method returns
            // false, and the finally block still disposes the timer source.
            Task finished = await Task.WhenAny(pongTask, Task.Delay(5000, timeout.Token));
            if (finished != pongTask)
            {
                Logger.Debug(UserName + ": No PONG received in time");
                return false;
            }

            Logger.Verbose(UserName + ": PONG received");
            // Stops the pending delay timer.
            timeout.Cancel();
            _taskCompletionSource = null;
        }
        finally
        {
            timeout.Dispose();
        }

        return true;
    }

    private async Task KeepAliveAsync()
    {
        CancellationToken token = _loopCancellation.Token;

        do
        {
            // Pings when 5 minutes have passed since the last successful pong, or 30 seconds since
            // the last received line. For example, with a line read 31 s ago and a pong 2 minutes
            // ago, the second test fires.
            if (SystemClock.UtcNow() > _lastPong.AddMinutes(5) || SystemClock.UtcNow() > _lastMessage.AddSeconds(30))
            {
                if (await SendPingAsync())
                {
                    _lastPong = SystemClock.UtcNow();
                }
                else
                {
                    // A missed PONG ends the connection, and this loop returns.
                    CloseSocket();
                    return;
                }
            }

            try
            {
                // Checks every 5 seconds, and a cancelled loop token ends the loop through the
                // caught exception.
                await Task.Delay(5000, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                return;
            }
        }
        while (_socket != null && _socket.Connected && !token.IsCancellationRequested);
    }

    /// <summary>
    /// Connects _socket to the chat host and port. ConnectAsync races this task against a 5 second
    /// delay.
    /// </summary>
    private async Task ConnectSocketAsync(CancellationToken cancellationToken)
    {
        await _socket.ConnectAsync(ChatHostname, ChatDefaultPort);
        Logger.Verbose(UserName + ": Socket connected");
    }

    public async Task<bool> ConnectAsync()
    {
        await _connectSemaphore.WaitAsync();
        try
        {
            // Repeated calls while connected do nothing and report success.
            if (IsSocketConnected)
                return true;

            Logger.Debug(UserName + ": Connecting");
            // Token sources and the channel are fresh on each connect, because the previous ones
            // were cancelled or completed.
            _loopCancellation = new CancellationTokenSource();

            _connectCancellation = new CancellationTokenSource();
            _writes = Channel.CreateUnbounded<QueuedMessage>(
                new UnboundedChannelOptions() { SingleReader = true });

            CurrentState = ConnectionState.Connecting;
            this._socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            Task connectTask = ConnectSocketAsync(_connectCancellation.Token);
            Task timeoutTask = Task.Delay(5000, _connectCancellation.Token);

            // If the delay wins, the attempt is abandoned, the socket is closed and Closed2 is
            // raised through HandleDisconnect.
            if (await Task.WhenAny(connectTask, timeoutTask).ConfigureAwait(false) == timeoutTask)
            {
                Logger.Debug(UserName + ": Connection timed out");
                _connectCancellation.Cancel();
                _connectCancellation.Dispose();
                CloseSocket();
                HandleDisconnect();
                return false;
            }

            // Awaiting the finished task rethrows any connect failure into the SocketException
            // handler below.
            await connectTask.ConfigureAwait(false);
            // Stops the still-pending 5000 ms delay.
            _connectCancellation.Cancel();
            _connectCancellation.Dispose();

            // The second argument gives the stream ownership of the socket, so disposing the
            // stream closes it.
            _stream = new NetworkStream(_socket, true);

            // leaveInnerStreamOpen is true, and certificate checks go through
            // OnCertValidationErrorAsync.
            SslStream sslStream = new SslStream(_stream, true, OnCertValidationErrorAsync);
            // Offers only TLS 1.2, and the final argument turns on certificate revocation
            // checking.
            await sslStream.AuthenticateAsClientAsync(ChatHostname, null, System.Security.Authentication.SslProtocols.Tls12, true)
                .ConfigureAwait(false);
            _stream = sslStream;

            _reader = new StreamReader(_stream, Encoding.UTF8);
            // IRC lines end in CRLF, and AutoFlush sends each WriteLineAsync immediately.
            _writer = new StreamWriter(_stream)
            {
                NewLine = "\r\n",
                AutoFlush = true
            };

            // StartNew with an async delegate returns a Task<Task> whose result is discarded here,
            // so errors must be handled inside each loop.
            _ = Task.Factory.StartNew<Task>(ReadLoopAsync, TaskCreationOptions.LongRunning);
            _ = Task.Factory.StartNew<Task>(ProcessMessagesAsync, TaskCreationOptions.LongRunning);

            // Both timestamps start at now, so the first PING comes only after 30 seconds of
            // silence.
            _lastMessage = SystemClock.UtcNow();
            _lastPong = SystemClock.UtcNow();
            _ = Task.Factory.StartNew<Task>(KeepAliveAsync, TaskCreationOptions.LongRunning);

            // Raised once the TLS stream is ready, and no login lines are sent here.
            LoggedIn?.Invoke(this, EventArgs.Empty);
            return true;
        }
        catch (System.IO.IOException e)
        {
            // Each failure path reports the error, closes the socket and raises Closed2 via
            // HandleDisconnect before returning false.
            Logger.Error(e, "{Context}: Tls", UserName);
            ErrorOccurred?.Invoke(this, e);
            CloseSocket();
            HandleDisconnect();
            return false;
        }
        catch (System.Net.Sockets.SocketException e)
        {
            Logger.Error(e, "{Context}: Could not connect to server", UserName);
            ErrorOccurred?.Invoke(this, e);
            CloseSocket();
            HandleDisconnect();
            return false;
        }
        catch (System.Security.Authentication.AuthenticationException ex)
        {
            Logger.Error(ex, "{Context}: Authentication failed", UserName);
            ErrorOccurred?.Invoke(this, null);
            CloseSocket();
            HandleDisconnect();
            return false;
        }
        finally
        {
            // Released on every path, including the early return when already connected.
            _connectSemaphore.Release();
        }
    }

    /// <summary>
    /// Does nothing once _socket is null and doesn't raise Closed2 itself, so callers that need
    /// that event call HandleDisconnect.
    /// </summary>
    public void CloseSocket()
    {
        if (_socket != null)
        {
            if (IsSocketConnected)
            {
                // The loop token is cancelled only while the socket is still connected.
                _loopCancellation?.Cancel();
            }

            _socket.Close();
            _socket = null;
            CurrentState = ConnectionState.Disconnected;
        }
    }

    /// <summary>
    /// When disconnected, this logs the line with any PASS secret masked and returns without
    /// sending. Write errors go to ErrorOccurred instead of being thrown, and MessageSent fires in
    /// the finally block even when the write failed.
    /// </summary>
    public async Task SendLineAsync(string line)
    {
        if (!IsSocketConnected)
        {
            string loggedLine = MaskSecret(line);
            Logger.Error(UserName + ": Not connected, cannot send " + loggedLine, loggedLine);
            return;
        }

        // Lines starting with PASS never reach the verbose log.
        if (!line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
            Logger.Verbose(UserName + ": > " + line);

        await _commandSemaphore.WaitAsync();
        try
        {
            try
            {
                await _writer.WriteLineAsync(line);
            }
            catch (Exception e)
            {
                Logger.Debug(UserName + ": Error while sending line: " + e.Message);
                ErrorOccurred?.Invoke(this, e);
            }
        }
        finally
        {
            MessageSent?.Invoke(this, line);
            _commandSemaphore.Release();
        }
    }

    /// <summary>
    /// Behaves like SendLineAsync apart from log wording, and HandleMessageAsync uses it for PONG
    /// replies.
    /// </summary>
    public async Task SendCommandAsync(string command)
    {
        if (!IsSocketConnected)
        {
            string loggedCommand = MaskSecret(command);
            Logger.Error(UserName + ": Not connected, cannot send command " + loggedCommand, loggedCommand);
            return;
        }

        if (!command.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
            Logger.Verbose(UserName + ": > " + command);

        await _commandSemaphore.WaitAsync();
        try
        {
            try
            {
                await _writer.WriteLineAsync(command);
            }
            catch (Exception e)
            {
                Logger.Debug(UserName + ": Error while sending command: " + e.Message);
                ErrorOccurred?.Invoke(this, e);
            }
        }
        finally
        {
            MessageSent?.Invoke(this, command);
            _commandSemaphore.Release();
        }
    }

    /// <summary>
    /// For example, "PASS abc" becomes "PASS ***", while null and any other line pass through
    /// unchanged.
    /// </summary>
    private static string MaskSecret(string line)
    {
        return line != null && line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) ? "PASS ***" : line;
    }

    /// <summary>
    /// Reads until end of stream, an error, a closed socket or cancellation. It stamps _lastMessage
    /// for the keep-alive check and queues each line for ProcessMessagesAsync.
    /// </summary>
    private async Task ReadLoopAsync()
    {
        CancellationToken token = _loopCancellation.Token;

        try
        {
            while (_socket != null && _socket.Connected && !token.IsCancellationRequested)
            {
                string line = await _reader.ReadLineAsync();
                // A null line means the server closed the stream.
                if (line == null)
                    break;

                _lastMessage = SystemClock.UtcNow();

                // On an unbounded channel, TryWrite fails only after the channel is completed.
                if (!token.IsCancellationRequested)
                    _writes.Writer.TryWrite(new QueuedMessage(line));
            }
        }
        catch (System.IO.IOException ex)
        {
            Logger.Verbose(UserName + ": Connection lost: " + ex.Message);
            ErrorOccurred?.Invoke(this, ex);
        }
        catch (Exception e)
        {
            Logger.Debug(e, "{Context}: Network Failure", UserName);
            ErrorOccurred?.Invoke(this, e);
        }
        finally
        {
            // The socket is closed on every exit path, including unexpected exceptions, which are
            // reported.
            CloseSocket();
        }

        // Completing the channel lets ProcessMessagesAsync finish draining the queued lines before
        // it exits.
        _writes.Writer.Complete();
        Logger.Debug(UserName + ": Stopped reading");
        HandleDisconnect();
    }

    /// <summary>
    /// Feeds a line through the same parsing path as received text. It requires a prior
    /// ConnectAsync, which creates _writes.
    /// </summary>
    public void EnqueueMessage(string message)
    {
        _writes.Writer.TryWrite(new QueuedMessage(message));
    }

    /// <summary>
    /// Handles lines one at a time in arrival order, and exits once the channel is completed and
    /// empty.
    /// </summary>
    private async Task ProcessMessagesAsync()
    {
        while (await _writes.Reader.WaitToReadAsync())
        {
            if (_writes.Reader.TryRead(out QueuedMessage message))
            {
                await HandleMessageAsync(message);
            }
        }
    }

    /// <summary>
    /// Parses the raw line, optionally logs timing, raises MessageReceived with the raw text and
    /// then dispatches on the command.
    /// </summary>
    private async Task HandleMessageAsync(QueuedMessage queued)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        DateTime parseStarted = SystemClock.UtcNow();

        BadgeEmoteParser message = new BadgeEmoteParser(ParseMessages, Extensions, CheermotesByPrefix, Badges);
        message.ParseTags(queued.Text);

        // Timing logs depend on UseBadges. For example, a line queued at .000 and parsed at .012
        // logs "queued 12 ms".
        if (UseBadges)
        {
            DateTime parsed = SystemClock.UtcNow();
            TimeSpan sinceQueued = parsed - queued.QueuedAt;
            string timing = string.Format("queued {0} ms", sinceQueued.TotalMilliseconds);

            // When the tags give a send time, this adds the delays from server send to receipt,
            // parse start and parse end, and records ReceivedAt.
            if (message.SentAt != default(DateTime))
            {
                message.ReceivedAt = queued.QueuedAt;
                TimeSpan untilReceived = queued.QueuedAt - message.SentAt;
                TimeSpan untilParsing = parseStarted - message.SentAt;
                TimeSpan untilParsed = parsed - message.SentAt;
                timing = string.Format("{0}, received after {1} ms, parsing after {2} ms, parsed after {3} ms",
                    timing, untilReceived.TotalMilliseconds, untilParsing.TotalMilliseconds, untilParsed.TotalMilliseconds);
            }

            Logger.Verbose(string.Format("{0}: Parsed in {1} ms ({2}): {3}",
                UserName, stopwatch.Elapsed.TotalMilliseconds, timing, queued.Text));
        }

        NotifyRawMessage(queued.Text);

        string command = message.Command;
        // Server PINGs are answered here and never reach HandleParsedMessage.
        if (command == "PING")
        {
            await SendCommandAsync("PONG :tmi.twitch.tv");
        }
        else if (command == "PONG")
        {
            // Completes the wait in SendPingAsync, and a PONG with no pending ping is only logged.
            if (_taskCompletionSource != null)
                _taskCompletionSource.SetResult(true);
            else
                Logger.Debug(UserName + ": PONG without pending PING");
        }
        else if (command == "RECONNECT")
        {
            // Closes the socket, and no new connection is opened here.
            CloseSocket();
        }
        else
        {
            HandleParsedMessage(message);
        }
    }

    /// <summary>
    /// Sets the state to Connected and raises Connected. ConnectAsync itself leaves the state at
    /// Connecting.
    /// </summary>
    public void OnConnected()
    {
        CurrentState = ConnectionState.Connected;
        EventHandler handler = Connected;
        handler?.Invoke(this, EventArgs.Empty);
    }

    private void NotifyRawMessage(string rawCommand)
    {
        EventHandler<string> handler = MessageReceived;
        handler?.Invoke(this, rawCommand);
    }

    /// <summary>
    /// Clears authentication, marks the state Disconnected and raises Closed2 with NormalClosure
    /// whatever the cause.
    /// </summary>
    protected void HandleDisconnect()
    {
        IsAuthenticated = false;
        CurrentState = ConnectionState.Disconnected;
        Closed2?.Invoke(this, WebSocketCloseStatus.NormalClosure);
    }

    /// <summary>
    /// Accepts the certificate only when there are no policy errors. Any error rejects it, so
    /// AuthenticateAsClientAsync throws an AuthenticationException, which ConnectAsync handles.
    /// </summary>
    private bool OnCertValidationErrorAsync(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;

        Logger.Warning("{ctx}: Certificate {Result}", UserName);
        ErrorOccurred?.Invoke(this, null);
        return false;
    }
}
