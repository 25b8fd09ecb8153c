using Serilog;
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
using Twitch.Common.Models.Api;

/// <summary>
/// Base chat client speaking IRC over an encrypted socket.
/// </summary>
public abstract class TwitchChatClientBase
{
    private const string ServerName = "irc.chat.twitch.tv";
    private const int Port = 6697; // Encrypted target port.

    /// <summary>
    /// Chat settings used by derived clients.
    /// </summary>
    protected ChatSettings Transport;

    /// <summary>
    /// The logged in username.
    /// </summary>
    protected readonly string Username;

    /// <summary>
    /// Backing field for IsOpen.
    /// </summary>
    private bool _isClientConnected;

    /// <summary>
    /// The underlying connection socket.
    /// </summary>
    private Socket _connection;

    /// <summary>
    /// The input stream reader.
    /// </summary>
    private StreamReader _inputReader;

    /// <summary>
    /// The io stream writer.
    /// </summary>
    private StreamWriter _writer;

    /// <summary>
    /// Used to encrypt the incoming/outgoing data.
    /// </summary>
    private Stream _sslStream;

    /// <summary>
    /// Incoming message buffer.
    /// </summary>
    private Channel<QueuedMessage> _incomingMessage;

    /// <summary>
    /// Cancellation token source to trigger abort.
    /// </summary>
    private CancellationTokenSource _taskAbort;

    /// <summary>
    /// Completed whenever a PONG answers a pending PING.
    /// </summary>
    private TaskCompletionSource<bool> _pongSignal;

    /// <summary>
    /// Time of the connection or of the last answered periodic ping.
    /// </summary>
    private DateTime _lastPingTime;

    /// <summary>
    /// Time of the last received line.
    /// </summary>
    private DateTime _lastReceivedTime;

    /// <summary>
    /// Cancellation token source for the connect timeout.
    /// </summary>
    private CancellationTokenSource _connectTimeout;

    /// <summary>
    /// Handles a parsed message that is not a PING, PONG or RECONNECT.
    /// </summary>
    protected abstract void HandleMessage(ChatViewer message);

    /// <summary>
    /// The logger is built on each access, tagged with this class name as SourceContext.
    /// </summary>
    protected static ILogger Log => Serilog.Log.ForContext("SourceContext", nameof(TwitchChatClientBase), false);

    /// <summary>
    /// Gets whether the socket is connected.
    /// </summary>
    public bool IsConnected => this._connection?.Connected == true;

    /// <summary>
    /// Gets or sets whether the client is connected.
    /// </summary>
    public bool IsOpen
    {
        get => this._isClientConnected;
        protected set => this._isClientConnected = value;
    }

    /// <summary>
    /// Raised for each raw line received.
    /// </summary>
    public event EventHandler<string> MessageReceived;

    /// <summary>
    /// Raised for each line handed to the socket.
    /// </summary>
    public event EventHandler<string> LineSent;

    /// <summary>
    /// Raised whenever the client is marked as connected.
    /// </summary>
    public event EventHandler ConnectionEstablished;

    /// <summary>
    /// Raised whenever the IRC is now ready to handle login.
    /// </summary>
    public event EventHandler Ready;

    /// <summary>
    /// Raised whenever the IRC connection closes.
    /// </summary>
    public event EventHandler<WebSocketCloseStatus> Closed;

    /// <summary>
    /// Raised whenever the IRC socket fails in an unexpected way.
    /// </summary>
    public event EventHandler<Exception> ErrorOccurred;

    /// <summary>
    /// Determines whether emotes are parsed from messages. Defaults to true.
    /// </summary>
    public bool ParseEmotes { get; set; } = true;

    /// <summary>
    /// The cheermote data for all channels.
    /// </summary>
    public List<Cheermote> CheermoteList => this._cheermotes?.Values.ToList() ?? new List<Cheermote>();

    /// <summary>
    /// Gets or sets whether each received line is logged with its timings. Defaults to true.
    /// </summary>
    public bool LogRawMessages { get; set; } = true;

    /// <summary>
    /// Lock used for sends.
    /// </summary>
    private readonly SemaphoreSlim _sendingLockRef = new SemaphoreSlim(1);

    public IrcConnectionStatus State = IrcConnectionStatus.Disconnected;

    /// <summary>
    /// Plugin instances for handling messages.
    /// </summary>
    protected readonly List<IChatClient> Plugins = new List<IChatClient>();

    /// <summary>
    /// The cheermote mapping from name to url.
    /// </summary>
    protected Dictionary<string, Cheermote> _cheermotes = new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Dictionary containing all badge metadata for attaching to messages. The IDs are in the format "name_version",
    /// eg. "moderator_1" or "subscriber_0".
    /// </summary>
    protected readonly Dictionary<string, TwitchApiBadge> Badges = new Dictionary<string, TwitchApiBadge>();

    /// <summary>
    /// One connection attempt at a time.
    /// </summary>
    private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1);

    protected TwitchChatClientBase(string username)
    {
        this.Username = username;

        // Instantiate a plugin of each class in the loaded assemblies that implements IChatClient.
        var handlers = AppDomain.CurrentDomain
            .GetAssemblies()
            .SelectMany(x => x.GetTypes())
            .Where(x => typeof(IChatClient).IsAssignableFrom(x) &&
                        x.IsClass);

        // Every class in the loaded assemblies that implements IChatClient needs a public
        // parameterless constructor, or this constructor throws.
        foreach (var messageHandler in handlers)
        {
            this.Plugins.Add((IChatClient)Activator.CreateInstance(messageHandler));
        }
    }

    /// <summary>
    /// Sends a PING and waits up to 5 seconds for the PONG.
    /// Returns true when the PONG arrived or the socket is not connected.
    /// </summary>
    private async Task<bool> PingAsync()
    {
        if (!this.IsConnected)
        {
            return true;
        }

        // A fresh completion source for each ping. A PONG that arrives while this field is null is
        // only logged, so it must be set before the PING goes out.
        this._pongSignal = new TaskCompletionSource<bool>();
        await this.SendRawLineAsync("PING :tmi.twitch.tv");

        var readTimeoutToken = new CancellationTokenSource();
        try
        {
            var pongTask = this._pongSignal.Task;
            // The PONG races a 5 second delay. The delay's token is cancelled once the PONG wins,
            // which stops its timer early instead of leaving it to run out.
            var completed = await Task.WhenAny(pongTask, Task.Delay(5000, readTimeoutToken.Token));

            if (completed != pongTask)
            {
                Log.Debug("[" + this.Username + "] PING timed out");
                // On timeout the field keeps the unanswered source. A late PONG completes that
                // one, and the next ping replaces it.
                return false;
            }

            Log.Verbose("[" + this.Username + "] PONG received");
            readTimeoutToken.Cancel();
            this._pongSignal = null;
        }
        finally
        {
            readTimeoutToken.Dispose();
        }

        return true;
    }

    /// <summary>
    /// Checks the connection every 5 seconds and disconnects when a ping goes unanswered.
    /// </summary>
    private async Task MonitorConnectionAsync()
    {
        var token = this._taskAbort.Token;

        while (this._connection != null && this._connection.Connected && !token.IsCancellationRequested)
        {
            // There are two checks. A full ping runs when 5 minutes have passed since connecting
            // or since the last answered periodic ping, and only this one moves _lastPingTime
            // forward. Otherwise, when no line has arrived for 30 seconds, a ping is sent to see
            // whether the link is still alive. For example, silence 31 seconds after connecting
            // triggers the second check.
            if (Clock.Now() > this._lastPingTime.AddMinutes(5))
            {
                // A ping returns true when the socket is already disconnected, so the loop then
                // ends on its own condition rather than through Disconnect.
                if (await this.PingAsync())
                {
                    this._lastPingTime = Clock.Now();
                }
                else
                {
                    this.Disconnect();
                    break;
                }
            }
            else if (Clock.Now() > this._lastReceivedTime.AddSeconds(30))
            {
                if (!await this.PingAsync())
                {
                    this.Disconnect();
                    break;
                }
            }

            // The token is cancelled by Disconnect. The cancelled delay throws, and that is how
            // the monitor stops between checks.
            try
            {
                // Back off
                await Task.Delay(5000, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                break;
            }
        }
    }

    private async Task ConnectSocketAsync(CancellationToken cancellationToken)
    {
        await this._connection.ConnectAsync(ServerName, Port);
        Log.Verbose("[" + this.Username + "] Connected to IRC host");
    }

    /// <summary>
    /// Opens the encrypted IRC connection and starts the read, queue and monitor loops.
    /// </summary>
    public async Task<bool> ConnectAsync()
    {
        // Only one connection attempt runs at a time. The finally block releases the lock on every
        // path, early returns included.
        await this._connectLock.WaitAsync();

        try
        {
            // An already connected client returns straight away, without replacing the loops, the
            // channel or the token sources.
            if (this.IsConnected)
            {
                return true;
            }

            Log.Debug("[" + this.Username + "] Connecting to IRC host");

            this._taskAbort = new CancellationTokenSource();
            this._connectTimeout = new CancellationTokenSource();

            // Only ProcessQueueAsync reads this channel, which lets it be created with
            // SingleReader. Being unbounded, TryWrite only fails once the writer has been
            // completed.
            this._incomingMessage = Channel.CreateUnbounded<QueuedMessage>(
                new UnboundedChannelOptions { SingleReader = true });

            this._connection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            this.State = IrcConnectionStatus.Connecting;

            var connectTask = this.ConnectSocketAsync(this._connectTimeout.Token);
            // The connect races a 5 second delay. Both are tied to the same token source, which is
            // cancelled whichever finishes first.
            var timeoutTask = Task.Delay(5000, this._connectTimeout.Token);

            var completed = await Task.WhenAny(connectTask, timeoutTask).ConfigureAwait(false);

            if (completed == timeoutTask)
            {
                Log.Debug("[" + this.Username + "] Timed out connecting to IRC host");
                this._connectTimeout.Cancel();
                this._connectTimeout.Dispose();
                this.Disconnect();
                this.OnDisconnected();
                return false;
            }

            this._connectTimeout.Cancel();
            this._connectTimeout.Dispose();

            // The connect has already finished at this point. Awaiting it rethrows any connect
            // failure into the catch blocks below.
            await connectTask.ConfigureAwait(false);

            // Both times are reset so the monitor does not ping as soon as it starts.
            this._lastReceivedTime = Clock.Now();
            this._lastPingTime = Clock.Now();

            // The monitor starts before the TLS handshake, so its loop already runs while
            // authentication is in progress.
            _ = Task.Factory.StartNew(this.MonitorConnectionAsync, TaskCreationOptions.LongRunning);

            // Passing true makes the NetworkStream own the socket, so disposing it closes the
            // socket too. The SslStream wraps it and leaves it open.
            this._sslStream = new NetworkStream(this._connection, true);

            var sslStream = new SslStream(this._sslStream, true, this.ValidateCertificate);
            // Only TLS 1.2 is allowed, and certificate revocation is checked. The handshake fails
            // unless ValidateCertificate returns true.
            await sslStream.AuthenticateAsClientAsync(ServerName, null, SslProtocols.Tls12, true).ConfigureAwait(false);

            this._sslStream = sslStream;
            this._inputReader = new StreamReader(this._sslStream, Encoding.UTF8);

            this._writer = new StreamWriter(this._sslStream);
            // IRC lines end in CRLF. AutoFlush pushes each line out as soon as it is written.
            this._writer.NewLine = "\r\n";
            this._writer.AutoFlush = true;

            _ = Task.Factory.StartNew(this.ReadLoopAsync, TaskCreationOptions.LongRunning);
            _ = Task.Factory.StartNew(this.ProcessQueueAsync, TaskCreationOptions.LongRunning);

            // Ready is raised only after the read and queue loops have started, so a login sent
            // from the handler gets its replies processed.
            this.Ready?.Invoke(this, EventArgs.Empty);

            return true;
        }
        catch (IOException mce)
        {
            Log.Error(mce, "[{Context}] IRC network stream unexpectedly closed", this.Username);
            this.ErrorOccurred?.Invoke(this, mce);
            this.Disconnect();
            this.OnDisconnected();
            return false;
        }
        catch (SocketException se)
        {
            Log.Error(se, "[{Context}] IRC network socket unexpectedly closed or unable to connect.", this.Username);
            this.ErrorOccurred?.Invoke(this, se);
            this.Disconnect();
            this.OnDisconnected();
            return false;
        }
        catch (AuthenticationException ae)
        {
            Log.Error(ae, "[{Context}] IRC socket unable to authenticate against remote host", this.Username);
            this.ErrorOccurred?.Invoke(this, null);
            this.Disconnect();
            this.OnDisconnected();
            return false;
        }
        finally
        {
            this._connectLock.Release();
        }
    }

    /// <summary>
    /// Closes the IRC connection if the socket is connected.
    /// </summary>
    public void Disconnect()
    {
        if (this._connection != null)
        {
            // Nothing happens unless the socket reports connected. This method does not raise
            // Closed; callers that need it call OnDisconnected themselves.
            if (this.IsConnected)
            {
                this._taskAbort?.Cancel();
                this._connection?.Close();
                this._connection = null;
                this.State = IrcConnectionStatus.Disconnected;
            }
        }
    }

    /// <summary>
    /// Writes a line to the socket; PASS lines are not logged.
    /// </summary>
    public async Task SendRawLineAsync(string line)
    {
        if (!this.IsConnected)
        {
            Log.Error("[" + this.Username + "] Not connected, unable to send line");
            return;
        }

        // PASS lines carry the login token, so they are never written to the log.
        if (!line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
        {
            Log.Verbose("[" + this.Username + "] Sending raw line: " + line);
        }

        // Writes go through one at a time, so concurrent senders cannot interleave their lines.
        await this._sendingLockRef.WaitAsync();

        try
        {
            try
            {
                await this._writer.WriteLineAsync(line);
            }
            catch (Exception ex)
            {
                Log.Debug("[" + this.Username + "] Unable to send line: " + ex.Message);
                this.ErrorOccurred?.Invoke(this, ex);
            }
        }
        finally
        {
            // LineSent is raised even when the write failed and was reported through
            // ErrorOccurred.
            this.LineSent?.Invoke(this, line);
            this._sendingLockRef.Release();
        }
    }

    /// <summary>
    /// Writes a line to the socket; PASS lines are not logged.
    /// </summary>
    public async Task SendLineAsync(string line)
    {
        if (!this.IsConnected)
        {
            Log.Error("[" + this.Username + "] Not connected, unable to send line");
            return;
        }

        await this._sendingLockRef.WaitAsync();

        if (!line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
        {
            Log.Verbose("[" + this.Username + "] Sent string '" + line + "'");
        }

        try
        {
            try
            {
                await this._writer.WriteLineAsync(line);
            }
            catch (Exception ex)
            {
                Log.Debug("[" + this.Username + "] Unable to send line: " + ex.Message);
                this.ErrorOccurred?.Invoke(this, ex);
            }
        }
        finally
        {
            this.LineSent?.Invoke(this, line);
            this._sendingLockRef.Release();
        }
    }

    /// <summary>
    /// Reads lines from the socket into the incoming message buffer.
    /// </summary>
    private async Task ReadLoopAsync()
    {
        var token = this._taskAbort.Token;

        try
        {
            while (this._connection != null && this._connection.Connected && !token.IsCancellationRequested)
            {
                var line = await this._inputReader.ReadLineAsync();
                // A null line means end of stream. The loop then ends instead of
                // queueing anything.
                if (line == null)
                {
                    break;
                }

                // Every received line counts as traffic for the monitor's 30 second check, even
                // when the token is cancelled and the line is dropped.
                this._lastReceivedTime = Clock.Now();

                if (token.IsCancellationRequested)
                {
                    continue;
                }

                this._incomingMessage.Writer.TryWrite(new QueuedMessage(line));
            }
        }
        catch (IOException ex)
        {
            Log.Verbose("[" + this.Username + "] Disconnected from message queue: " + ex.Message);
            this.ErrorOccurred?.Invoke(this, ex);
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "[{Context}] Little fucky wucky on socket", this.Username);
            throw;
        }
        finally
        {
            // Any end of the loop, whether normal or through an exception, closes the socket. The
            // monitor then stops because the token is cancelled.
            this.Disconnect();

            // Completing the writer lets ProcessQueueAsync drain what is left and then return. Any
            // later TryWrite returns false and the line is dropped.
            this._incomingMessage.Writer.Complete();
            Log.Debug("[" + this.Username + "] Inbound loop completed");

            this.OnDisconnected();
        }
    }

    /// <summary>
    /// Queues a line as if it had been received.
    /// </summary>
    public void EnqueueMessage(string msgString)
    {
        // This needs ConnectAsync to have run first, because the channel is created there. Lines
        // queued this way are handled exactly like received ones.
        this._incomingMessage.Writer.TryWrite(new QueuedMessage(msgString));
    }

    /// <summary>
    /// Handles the queued lines one by one.
    /// </summary>
    private async Task ProcessQueueAsync()
    {
        // WaitToReadAsync returns false only after the writer is completed and the queue is empty.
        // The inner loop drains everything that is available.
        while (await this._incomingMessage.Reader.WaitToReadAsync())
        {
            while (this._incomingMessage.Reader.TryRead(out var items))
            {
                await this.ProcessMessageAsync(items);
            }
        }
    }

    private async Task ProcessMessageAsync(QueuedMessage item)
    {
        // Stopwatch gives a more consistent metric of measurement than DateTime.Now.
        var stopwatch = Stopwatch.StartNew();
        var startedAt = Clock.Now();

        var message = new IrcChatMessage(this.ParseEmotes, this.Plugins, this._cheermotes, this.Badges);
        // Using the queue timestamp as CreatedAt makes the message time reflect when it was read,
        // not when it was parsed.
        message.CreatedAt = item.Timestamp;
        message.ApplyUpdate(item.Text);

        if (this.LogRawMessages)
        {
            var parsedAt = Clock.Now();
            var latency = parsedAt - item.Timestamp;
            var timings = string.Format("message was sat in queue for {0}ms", latency.TotalMilliseconds);

            // A default ExpiresAt means the line carried no send time, so only the time spent in
            // the queue is reported.
            if (message.ExpiresAt != default(DateTime))
            {
                // Each value is measured from ExpiresAt: to queueing, to the start of processing,
                // and to the end of parsing. For example, 40/42/45 means 40 ms passed before
                // queueing and 5 ms more before parsing finished.
                var sentToQueued = item.Timestamp - message.ExpiresAt;
                var sentToStarted = startedAt - message.ExpiresAt;
                var sentToParsed = parsedAt - message.ExpiresAt;
                timings = string.Format("{0}, {1}ms/{2}ms/{3}ms since sent",
                    timings, sentToQueued.TotalMilliseconds, sentToStarted.TotalMilliseconds, sentToParsed.TotalMilliseconds);
            }

            Log.Verbose(string.Format("[{0}] Passing string '{3}' [done in {1}ms, {2}]",
                this.Username, stopwatch.Elapsed.TotalMilliseconds, timings, item.Text));
        }

        this.RaiseMessageReceived(item.Text);

        // Dispatch is keyed on the ChannelName value of the parsed message.
        var command = message.ChannelName;
        if (command == "PING")
        {
            await this.SendLineAsync("PONG :tmi.twitch.tv");
        }
        else if (command == "PONG")
        {
            if (this._pongSignal != null)
            {
                this._pongSignal.SetResult(true);
            }
            else
            {
                Log.Debug("[" + this.Username + "] Received PONG without a pending PING");
            }
        }
        else if (command == "RECONNECT")
        {
            // Closing the socket ends the read loop, which completes the queue and raises Closed.
            this.Disconnect();
        }
        else
        {
            this.HandleMessage(message);
        }
    }

    /// <summary>
    /// Marks the client as connected.
    /// </summary>
    public void OnConnected()
    {
        this.State = IrcConnectionStatus.Connected;
        this.ConnectionEstablished?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseMessageReceived(string line)
    {
        if (this.MessageReceived != null)
        {
            this.MessageReceived.Invoke(this, line);
        }
    }

    /// <summary>
    /// Fires the disconnect message.
    /// </summary>
    protected void OnDisconnected()
    {
        this.IsOpen = false;
        this.State = IrcConnectionStatus.Disconnected;
        this.Closed?.Invoke(this, WebSocketCloseStatus.NormalClosure);
    }

    /// <summary>
    /// Layer to intercept certificates to validate the IRC connection.
    /// </summary>
    private bool ValidateCertificate(
        object sender, X509Certificate certificate,
        X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // Only a certificate with no policy errors is accepted. Any error makes the handshake
        // throw an AuthenticationException.
        if (sslPolicyErrors == SslPolicyErrors.None)
        {
            return true;
        }

        Log.Warning("[{Context}] IRC CERT VALIDATION WARNING, connecting anyway", this.Username);

        this.ErrorOccurred?.Invoke(this, null);
        return false;
    }

    internal struct QueuedMessage
    {
        public DateTime Timestamp;
        public string Text;

        public QueuedMessage(string text)
        {
            // The timestamp is taken when the line is queued, which is what the queue latency in
            // the logs is measured from.
            this.Timestamp = Clock.Now();
            this.Text = text;
        }
    }
}
