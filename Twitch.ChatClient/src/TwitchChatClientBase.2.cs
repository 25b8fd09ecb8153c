/*
 * Keeps one WebSocket connection to the Twitch chat server and moves lines between it and derived
 * classes. ConnectAsync tears down any previous socket and builds a fresh socket, queue and reader
 * task. Each received frame is split into lines and queued with a timestamp. ReadLoopAsync drains
 * the queue one line at a time: PING, PONG and RECONNECT are handled here and every other line
 * goes to HandleMessage. After the socket opens, a loop pings the server when the link goes quiet.
 * Sends are serialized by a semaphore, and closing the socket completes the queue and raises
 * Disconnected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;
using WebSocketSharp;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public abstract class TwitchChatClientBase
{
    private const string WebsocketChatServerUrl = "wss://irc-ws.chat.twitch.tv:443";
    protected Credentials _credentials;
    protected readonly string UserName;
    /// <summary>
    /// Runs on the reader loop, so lines reach it one at a time in arrival order; PING, PONG and
    /// RECONNECT never get here.
    /// </summary>
    protected abstract void HandleMessage(ViewerRecord message);
    protected static ILogger Log => Serilog.Log.ForContext<TwitchChatClientBase>();
    public bool IsConnected => _socket?.IsAlive == true;
    public bool ReconnectSuppressed { get; protected set; }

    /// <summary>
    /// Fires when a raw irc message is received.
    /// </summary>
    public event EventHandler<string> MessageReceived;
    /// <summary>
    /// Fires when a raw irc messages is sent.
    /// </summary>
    public event EventHandler<string> StatusMessage;

    /// <summary>
    /// Fires when the WebSocket connection has been opened.
    /// </summary>
    public event EventHandler Opened;
    /// <summary>
    /// Raised only through RaiseConnected, which also sets State to Connected.
    /// </summary>
    public event EventHandler Connected;
    /// <summary>
    /// Carries NormalClosure when the socket reports a clean close and InternalServerError
    /// otherwise.
    /// </summary>
    public event EventHandler<WebSocketCloseStatus> Disconnected;
    /// <summary>
    /// Fires when an error occurs.
    /// </summary>
    public event EventHandler<Exception> ErrorOccurred;

    /// <summary>
    /// Set to null by the close handler, so IsConnected is false between a close and the next
    /// ConnectAsync.
    /// </summary>
    private WebSocket _socket;
    /// <summary>
    /// Recreated on each connect and completed on close, which ends ReadLoopAsync; ReadLoopAsync is
    /// the only reader.
    /// </summary>
    private Channel<ChatMessage> _chatMessageChannel;
    /// <summary>
    /// Set just before a ping is sent and resolved by the matching PONG in ProcessMessageAsync;
    /// null when no ping is awaited.
    /// </summary>
    private TaskCompletionSource<bool> _pendingResponse;

    /// <summary>
    /// Lets only one Send run at a time across SendMessageAsync and SendAndWaitAsync.
    /// </summary>
    private readonly SemaphoreSlim _messageWriteSemaphore = new SemaphoreSlim(1);
    public ConnectionState State = ConnectionState.Disconnected;


    /// <summary>
    /// Filled once in the constructor; every ConfigParser receives this same list.
    /// </summary>
    protected readonly List<ApiClientBase> Handlers = new List<ApiClientBase>();

    #region Runtime Properties
    public bool AutoReconnect { get; set; } = true;

    public bool AutoRejoin { get; set; } = true;
    #endregion Runtime Properties

    /// <summary>
    /// Keys ignore case, so "Foo" and "foo" are the same channel.
    /// </summary>
    protected Dictionary<string, ConfigEntry> channelsByName = new Dictionary<string, ConfigEntry>(
        StringComparer.OrdinalIgnoreCase);

    public List<ConfigEntry> Channels
    {
        // ToList returns a new list each time, so changing it leaves the dictionary unchanged.
        get => channelsByName?.Values.ToList() ?? new List<ConfigEntry>();
    }

    /// <summary>
    /// Uses the default comparer, so unlike channelsByName these keys are case-sensitive.
    /// </summary>
    protected readonly Dictionary<string, MessageHandlerActivation> usersByName =
        new Dictionary<string, MessageHandlerActivation>();

    private readonly SemaphoreSlim _connectSemaphore = new SemaphoreSlim(1);

    protected TwitchChatClientBase(string channelName)
    {
        UserName = channelName;

        // add all modules
        var types = AppDomain
            .CurrentDomain
            .GetAssemblies()
            .SelectMany(s => s.GetTypes())
            .Where(p => typeof(ApiClientBase).IsAssignableFrom(p) && p.IsClass);

        foreach (var type in types)
            Handlers.Add((ApiClientBase) Activator.CreateInstance(type));
    }

    /// <summary>
    /// Cancelled and replaced on every ConnectAsync, so the previous connection's ping loop stops.
    /// </summary>
    private CancellationTokenSource _pingCancellationToken = null;
    /// <summary>
    /// _timeConnected moves on open and on every received frame. _timePingStart starts at
    /// DateTime.MinValue, so the first loop tick, 5 s after open, already sends a ping.
    /// </summary>
    private DateTime _timeConnected, _timePingStart;

    /// <summary>
    /// Returns false only if a ping gets no PONG within 5000 ms. When there is no socket it returns
    /// true without sending anything.
    /// </summary>
    private async Task<bool> CheckConnectionAsync()
    {
        if (!IsConnected)
            return true;

        // Created before sending, so a PONG that arrives quickly still finds it.
        _pendingResponse = new TaskCompletionSource<bool>();

        await SendMessageAsync("PING :tmi.twitch.tv");

        using (var timeout = new CancellationTokenSource())
        {
            var responseTask = _pendingResponse.Task;
            var completed = await Task.WhenAny(responseTask, Task.Delay(5000, timeout.Token));

            if (completed != responseTask)
            {
                Log.Debug("[" + UserName + "] no ping response");
                return false;
            }

            if (AutoRejoin)
                Log.Verbose("[" + UserName + "] ping response received");

            // Stops the delay timer once the PONG has won the race.
            timeout.Cancel();

            _pendingResponse = null;
        }

        return true;
    }

    /// <summary>
    /// Wakes every 5 s. It pings every 5 minutes and whenever no frame has arrived for 30 s.
    /// Example: after 40 s of silence, each tick pings; the PONG frame itself resets
    /// _timeConnected, so the pings stop once it arrives.
    /// </summary>
    private async Task _pingCheck()
    {
        var token = _pingCancellationToken.Token;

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

            // ignore when websocket is not alive
            if (_socket == null || !_socket.IsAlive || token.IsCancellationRequested)
                return;

            if (Clock.UtcNow() > _timePingStart.AddMinutes(5))
            {
                if (!await CheckConnectionAsync())
                {
                    // Closing the socket lets the close handler raise Disconnected.
                    Disconnect();
                    return;
                }

                _timePingStart = Clock.UtcNow();
                // Skips the 30-second idle check for this tick, because a ping has just succeeded.
                continue;
            }

            if (Clock.UtcNow() > _timeConnected.AddSeconds(30))
            {
                if (!await CheckConnectionAsync())
                {
                    Disconnect();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Sends the connect request to the websocket connection
    /// </summary>
    /// <returns></returns>
    public async Task<bool> ConnectAsync()
    {
        await _connectSemaphore.WaitAsync();

        try
        {
            if (IsConnected)
                return true;

            Log.Debug("[" + UserName + "] connecting");

            // Detaching the old handlers first stops a late close event from the old socket from
            // nulling the new socket or completing the new queue.
            if (_socket != null)
            {
                var oldSocket = _socket;
                oldSocket.OnOpen -= _onWebsocketOpened;
                oldSocket.OnClose -= _websocket_OnClose;
                oldSocket.OnError -= _onWebsocketError;
                oldSocket.OnMessage -= _onWebsocketMessageReceived;
                _socket = null;
                // Ends the old ReadLoopAsync once its queued lines are drained.
                _chatMessageChannel?.Writer.TryComplete();

                try
                {
                    ((IDisposable) oldSocket).Dispose();
                    // ReSharper disable once EmptyGeneralCatchClause
                }
                catch
                {
                }
            }

            _pingCancellationToken?.Cancel();
            _pingCancellationToken = new CancellationTokenSource();

            State = ConnectionState.Connecting;

            // Created before the socket so that message events have a queue to write into.
            _chatMessageChannel =
                Channel.CreateUnbounded<ChatMessage>(new UnboundedChannelOptions {SingleReader = true});

            // connect websocket connection
            _socket = new WebSocket(WebsocketChatServerUrl);
            _socket.OnOpen += _onWebsocketOpened;
            _socket.OnClose += _websocket_OnClose;
            _socket.OnError += _onWebsocketError;
            _socket.OnMessage += _onWebsocketMessageReceived;

            // Starts the handshake and does not wait for it. The outcome arrives through OnOpen or
            // OnError, so returning true means the attempt began, not that it opened.
            _socket.ConnectAsync();

            Task.Factory.StartNew(() => ReadLoopAsync(),
                TaskCreationOptions.LongRunning);
        }
        catch (WebSocketException t)
        {
            // Only a WebException inside the error is reported through ErrorOccurred with a false
            // result; other errors are rethrown.
            var ex = t.InnerException as WebException;
            if (ex == null)
                throw;

            ErrorOccurred?.Invoke(this, t.InnerException);

            return false;
        }
        finally
        {
            // release the semaphore so another `Connect()` can proceed
            _connectSemaphore.Release();
        }

        return true;
    }

    /// <summary>
    /// Close errors are swallowed. The close handler then clears _socket and raises Disconnected.
    /// </summary>
    public void Disconnect()
    {
        if (_socket == null)
            return;

        try
        {
            _socket.Close(CloseStatusCode.Normal, "killed on disconnect");
            ((IDisposable) _socket)?.Dispose();
            // ReSharper disable once EmptyGeneralCatchClause
        }
        catch
        {
        }
    }

    /// <summary>
    /// Restarting the idle clock here makes the 30 s check count from the moment the socket opened.
    /// </summary>
    private void _onWebsocketOpened(object sender, EventArgs e)
    {
        _timeConnected = Clock.UtcNow();

        Task.Run(() => _pingCheck());

        RaiseOpened();
    }

    private void _websocket_OnClose(object sender, CloseEventArgs e)
    {
        _chatMessageChannel.Writer.Complete();

        Log.Debug("[" + UserName + "] websocket closed");

        _socket.OnOpen -= _onWebsocketOpened;
        _socket.OnClose -= _websocket_OnClose;
        _socket.OnError -= _onWebsocketError;
        _socket.OnMessage -= _onWebsocketMessageReceived;
        _socket = null;

        // The handlers were detached before this call, so any later event from this socket is
        // ignored.
        _doWsCleanUp(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    private void _onWebsocketError(object sender, ErrorEventArgs e)
    {
        Log.Error(e.Exception,
            "[" + UserName + "] websocket error: " + (e.Exception?.Message ?? e.Message));

        RaiseErrorOccurred(e.Exception);
    }

    /// <summary>
    /// Frames that are neither text nor binary leave response empty and queue nothing. Lines are
    /// split on Environment.NewLine, so the separator follows the platform.
    /// </summary>
    private void _onWebsocketMessageReceived(object sender, MessageEventArgs e)
    {
        string response = string.Empty;

        if (e.IsText)
        {
            response = e.Data;
        }

        if (e.IsBinary)
        {
            response = Encoding.UTF8.GetString(e.RawData);
        }

        // Any frame counts as activity for the ping loop's 30 s idle check.
        _timeConnected = Clock.UtcNow();

        var lines = response.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);

        for (var i = 0; i < lines.Length; i++)
        {
            var line = lines[i];

            if (line.Length > 0)
            {
                // Writes are refused once the queue is completed, so lines that arrive after a
                // close are dropped.
                _chatMessageChannel.Writer.TryWrite(new ChatMessage(line));
            }
        }
    }

    /// <summary>
    /// Drops the message when there is no socket. PASS lines are masked in logs, so "PASS abc" is
    /// logged as "PASS ***".
    /// </summary>
    public async Task SendMessageAsync(string message)
    {
        if (!IsConnected)
        {
            var logged = message != null && message.StartsWith("PASS", StringComparison.OrdinalIgnoreCase)
                ? "PASS ***"
                : message;
            Log.Error("[" + UserName + "] not connected, message dropped: " + logged, logged);
            return;
        }

        // Raw outgoing lines are logged only when AutoRejoin is true, and never for PASS.
        if (AutoRejoin && !message.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
            Log.Verbose("[" + UserName + "] (raw-->): " + message);

        await _messageWriteSemaphore.WaitAsync();

        try
        {
            _socket.Send(message);
        }
        catch (Exception e)
        {
            Log.Debug("[" + UserName + "] send failed: " + e.Message);
            RaiseErrorOccurred(e);
        }
        finally
        {
            // Runs in finally, so StatusMessage fires even when the send threw.
            RaiseStatusMessage(message);
            _messageWriteSemaphore.Release();
        }
    }

    /// <summary>
    /// Same steps as SendMessageAsync; it returns once the socket accepts the frame and awaits no
    /// reply. Used to answer PING.
    /// </summary>
    public async Task SendAndWaitAsync(string response)
    {
        if (!IsConnected)
        {
            var logged = response != null && response.StartsWith("PASS", StringComparison.OrdinalIgnoreCase)
                ? "PASS ***"
                : response;
            Log.Error("[" + UserName + "] not connected, message dropped: " + logged, logged);
            return;
        }

        if (AutoRejoin && !response.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
            Log.Verbose("[" + UserName + "] (raw-->): " + response);

        await _messageWriteSemaphore.WaitAsync();

        try
        {
            _socket.Send(response);
        }
        catch (Exception e)
        {
            Log.Debug("[" + UserName + "] send failed: " + e.Message);
            RaiseErrorOccurred(e);
        }
        finally
        {
            RaiseStatusMessage(response);
            _messageWriteSemaphore.Release();
        }
    }

    /// <summary>
    /// Queues the line as if the server had sent it, so it goes through ProcessMessageAsync;
    /// nothing is sent on the socket.
    /// </summary>
    public void SendWsMessage(string message)
    {
        _chatMessageChannel.Writer.TryWrite(new ChatMessage(message));
    }

    /// <summary>
    /// Ends when the queue is completed and empty. Because processing is sequential, a handler that
    /// blocks longer than 5 s while a ping is pending makes that ping time out.
    /// </summary>
    private async Task ReadLoopAsync()
    {
        while (await _chatMessageChannel.Reader.WaitToReadAsync())
        {
            while (_chatMessageChannel.Reader.TryRead(out var data))
            {
                await ProcessMessageAsync(data);
            }
        }
    }

    private async Task ProcessMessageAsync(ChatMessage data)
    {
        var stopwatch = Stopwatch.StartNew();
        var receivedAt = Clock.UtcNow();

        // A new parser is built per line but shares the handler list and both name dictionaries.
        var message = new ConfigParser(AutoReconnect, Handlers, channelsByName, usersByName);
        message.ApplyPatch(data.Text);
        message.CreatedAt = data.Timestamp;

        // Computed after ApplyPatch, so these use the UpdatedAt value the parser set.
        var queueTime = data.Timestamp - message.UpdatedAt;
        var parseTime = receivedAt - message.UpdatedAt;

        // logging messages received by the client
        RaiseMessageReceived(data.Text);

        var command = message.Login;

        // Answered here and kept from HandleMessage.
        if (command == "PING")
        {
            await SendAndWaitAsync("PONG :tmi.twitch.tv");
            return;
        }

        if (command == "PONG")
        {
            if (_pendingResponse == null)
                Log.Debug("[" + UserName + "] unexpected pong");
            else
                _pendingResponse.SetResult(true);

            return;
        }

        if (command == "RECONNECT")
        {
            // Only closes the socket; any reconnect is left to Disconnected subscribers.
            Disconnect();
            return;
        }

        // act on response
        HandleMessage(message);

        stopwatch.Stop();

        // Timing logs are also gated on AutoRejoin.
        if (AutoRejoin)
        {
            var now = Clock.UtcNow();
            var total = now - data.Timestamp;
            var timings = string.Format("total: {0}ms", total.TotalMilliseconds);

            // The queue, parse and handle breakdown is added only when the parser set UpdatedAt.
            if (message.UpdatedAt != default(DateTime))
            {
                var handled = now - message.UpdatedAt;
                timings = string.Format("{0}, queue: {1}ms, parse: {2}ms, handle: {3}ms",
                    timings, queueTime.TotalMilliseconds, parseTime.TotalMilliseconds, handled.TotalMilliseconds);
            }

            Log.Verbose(string.Format("[{0}] processed in {1}ms ({2}): {3}",
                UserName, stopwatch.Elapsed.TotalMilliseconds, timings, data.Text));
        }
    }

    private void RaiseMessageReceived(string message)
    {
        MessageReceived?.Invoke(this, message);
    }

    public void RaiseOpened()
    {
        Opened?.Invoke(this, EventArgs.Empty);
    }

    public void RaiseConnected()
    {
        State = ConnectionState.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Clears ReconnectSuppressed on every close, so a suppression applies to one connection only.
    /// </summary>
    private void _doWsCleanUp(WebSocketCloseStatus status)
    {
        ReconnectSuppressed = false;
        State = ConnectionState.Disconnected;
        Disconnected?.Invoke(this, status);
    }

    private void RaiseErrorOccurred(Exception exception)
    {
        ErrorOccurred?.Invoke(this, exception);
    }

    private void RaiseStatusMessage(string message)
    {
        StatusMessage?.Invoke(this, message);
    }

    /// <summary>
    /// Timestamp is taken when the line is queued, which makes it the start point for the "total"
    /// timing.
    /// </summary>
    internal struct ChatMessage
    {
        public DateTime Timestamp;
        public string Text;

        public ChatMessage(string text)
        {
            Timestamp = Clock.UtcNow();
            Text = text;
        }
    }
}
