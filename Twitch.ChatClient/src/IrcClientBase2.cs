/*
 * Maintains a Twitch chat connection over a WebSocketSharp socket and feeds each received IRC line
 * through a single ordered processing queue. Socket callbacks split incoming frames into lines and
 * write them, stamped with their arrival time, into an unbounded channel that one background loop
 * drains. Each line is parsed, raised as MessageReceived, and then PING, PONG and RECONNECT are
 * handled here while every other command goes to the subclass's HandleMessage. A keep-alive loop
 * started on socket open sends a PING and closes the socket when no PONG arrives. Sends are
 * serialized by a semaphore.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public abstract class IrcClientBase2
{
    private const string WebsocketEndpoint = "wss://irc-ws.chat.twitch.tv:443";

    protected PageStore Settings;
    protected readonly string UserName;

    private bool _autoReconnect;

    public event EventHandler<string> MessageReceived;
    public event EventHandler<string> MessageSent;

    public event EventHandler Connected;
    public event EventHandler Opened;
    public event EventHandler<WebSocketCloseStatus> Disconnected;
    public event EventHandler<Exception> ErrorOccurred;

    private WebSocket _webSocket;
    /// <summary>
    /// Recreated on every ConnectAsync and completed when the socket closes, which ends that
    /// connection's processing loop.
    /// </summary>
    private Channel<TimestampedMessage> _messageChannel;
    private CancellationTokenSource _keepAliveCancellation;
    /// <summary>
    /// Set by CheckConnectionAsync just before it pings and completed by DispatchMessageAsync when
    /// a PONG line is dispatched.
    /// </summary>
    private TaskCompletionSource<bool> _pongReceived;
    private DateTime _lastPingTime;
    /// <summary>
    /// Updated for every incoming frame; the keep-alive loop probes the server once this is more
    /// than 30 seconds old.
    /// </summary>
    private DateTime _lastMessageReceived;

    protected abstract void HandleMessage(CommandContext context);

    protected static ILogger Log => Serilog.Log.ForContext(Serilog.Core.Constants.SourceContextPropertyName, nameof(IrcClientBase2), false);

    /// <summary>
    /// False whenever no socket exists, including after OnSocketClose has cleared it.
    /// </summary>
    public bool IsConnected => _webSocket?.IsAlive ?? false;

    public bool AutoReconnect
    {
        get => _autoReconnect;
        protected set => _autoReconnect = value;
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => _isEnabled = value;
    }

    /// <summary>
    /// Returns a snapshot list, so changes to it do not affect the dictionary.
    /// </summary>
    public List<ChannelRecord> Channels => channelsByName?.Values.ToList() ?? new List<ChannelRecord>();

    public bool VerboseLogging
    {
        get => _verboseLogging;
        set => _verboseLogging = value;
    }

    /// <summary>
    /// Allows only one Send on the socket at a time across both send methods.
    /// </summary>
    private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1);

    /// <summary>
    /// Set to Connecting by ConnectAsync, to Connected only by RaiseConnected, and to Disconnected
    /// by RaiseDisconnected.
    /// </summary>
    public ConnectionState State = ConnectionState.Disconnected;

    private bool _isEnabled = true;
    /// <summary>
    /// Keys ignore case, so "#Chan" and "#chan" refer to the same record.
    /// </summary>
    protected Dictionary<string, ChannelRecord> channelsByName = new Dictionary<string, ChannelRecord>(StringComparer.OrdinalIgnoreCase);
    protected readonly Dictionary<string, ChannelInfo> commandHandlers = new Dictionary<string, ChannelInfo>();
    private bool _verboseLogging = true;
    /// <summary>
    /// Keeps overlapping ConnectAsync calls from creating two sockets.
    /// </summary>
    private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1);

    protected IrcClientBase2(string userName) => UserName = userName;

    /// <summary>
    /// Returns true without probing when there is no live socket; otherwise sends PING and reports
    /// whether a PONG comes back within 5 seconds.
    /// </summary>
    private async Task<bool> CheckConnectionAsync()
    {
        if (!IsConnected)
        {
            return true;
        }

        // The waiter must exist before PING goes out, so a fast PONG finds it and completes it.
        _pongReceived = new TaskCompletionSource<bool>();
        await SendMessageAsync("PING");

        using (var timeoutCancellation = new CancellationTokenSource())
        {
            var pongTask = _pongReceived.Task;
            // Whichever finishes first wins: the PONG waiter or a 5000 ms delay.
            var completed = await Task.WhenAny(pongTask, Task.Delay(5000, timeoutCancellation.Token));

            if (completed != pongTask)
            {
                Log.Debug("[" + UserName + "] PONG not received in time");
                return false;
            }

            if (VerboseLogging)
            {
                Log.Verbose("[" + UserName + "] PONG received");
            }

            timeoutCancellation.Cancel();
            _pongReceived = null;
        }

        return true;
    }

    // Keep the websocket alive
    private async Task KeepAliveAsync()
    {
        // Captured once, so cancelling this source in a later ConnectAsync stops this loop even
        // though a new source replaces it.
        var token = _keepAliveCancellation.Token;
        _lastPingTime = SystemClock.UtcNow2();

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

            if (_webSocket == null || !_webSocket.IsAlive || token.IsCancellationRequested)
            {
                return;
            }

            // A probe is forced every 5 minutes even on a busy connection; for example, a last
            // ping at 10:00:00 triggers one on the first 5-second tick after 10:05:00.
            if (SystemClock.UtcNow2() > _lastPingTime.AddMinutes(5))
            {
                if (!await CheckConnectionAsync())
                {
                    Close();
                    return;
                }

                _lastPingTime = SystemClock.UtcNow2();
            }
            else if (SystemClock.UtcNow2() > _lastMessageReceived.AddSeconds(30))
            {
                // This idle probe does not reset _lastPingTime, but the PONG reply refreshes
                // _lastMessageReceived, so the next idle probe waits another 30 seconds.
                if (!await CheckConnectionAsync())
                {
                    Close();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Connect to the Twitch websocket server
    /// </summary>
    public async Task<bool> ConnectAsync()
    {
        // The semaphore is released in the finally block on every path, including the early return
        // and the rethrow.
        await _connectLock.WaitAsync();

        try
        {
            // An open socket or one still connecting counts as success, so repeated calls are
            // harmless.
            if (IsConnected || (_webSocket != null && State == ConnectionState.Connecting))
            {
                return true;
            }

            Log.Debug("[" + UserName + "] Connecting to chat");
            // Stops the previous keep-alive loop before a new one can start on open.
            _keepAliveCancellation?.Cancel();
            _keepAliveCancellation = new CancellationTokenSource();

            // SingleReader holds because only ProcessMessagesAsync reads; the socket callback and
            // QueueMessage both write.
            _messageChannel = Channel.CreateUnbounded<TimestampedMessage>(new UnboundedChannelOptions
            {
                SingleReader = true
            });

            // Start a new websocket connection
            _webSocket = new WebSocket(WebsocketEndpoint);
            _webSocket.OnOpen += OnSocketOpen;
            _webSocket.OnClose += OnSocketClose;
            _webSocket.OnError += OnSocketError;
            _webSocket.OnMessage += OnSocketMessage;
            // This call does not wait for the handshake, so true from this method means the
            // attempt started; Opened signals that the socket is actually open.
            _webSocket.ConnectAsync();

            // The reader loop starts at once, so lines are handled as soon as the socket delivers
            // them.
            _ = Task.Factory.StartNew<Task>(ProcessMessagesAsync, TaskCreationOptions.LongRunning);
            State = ConnectionState.Connecting;
        }
        catch (WebSocketSharp.WebSocketException ex)
        {
            // Failures wrapping a WebException are reported through ErrorOccurred and return
            // false; any other WebSocketException propagates to the caller.
            if (ex.InnerException is WebException webEx)
            {
                var resp = (HttpWebResponse)webEx.Response;
                ErrorOccurred?.Invoke(this, ex.InnerException);
                return false;
            }

            throw;
        }
        finally
        {
            _connectLock.Release();
        }

        return true;
    }

    /// <summary>
    /// Any exception from closing or disposing is swallowed; the cleanup of the channel, handlers
    /// and state is done in OnSocketClose.
    /// </summary>
    public void Close()
    {
        if (_webSocket != null)
        {
            try
            {
                _webSocket.Close(CloseStatusCode.Normal, "User wanted to disconnect and dispose of websocket");
                _webSocket?.Dispose();
            }
            catch { }
        }
    }

    private void OnSocketOpen(object sender, EventArgs e)
    {
        // Starting the idle timer at open keeps the first idle probe from firing before anything
        // has arrived.
        _lastMessageReceived = SystemClock.UtcNow2();
        _ = Task.Run(() => KeepAliveAsync());
        RaiseOpened();
    }

    private void OnSocketClose(object sender, CloseEventArgs e)
    {
        // Completing the writer lets ProcessMessagesAsync drain what remains and then exit; later
        // QueueMessage writes are dropped.
        _messageChannel.Writer.Complete();

        _webSocket.OnOpen -= OnSocketOpen;
        _webSocket.OnClose -= OnSocketClose;
        _webSocket.OnError -= OnSocketError;
        _webSocket.OnMessage -= OnSocketMessage;

        // Clearing the socket makes IsConnected false and lets the next ConnectAsync build a fresh
        // one.
        _webSocket = null;

        Log.Debug("[" + UserName + "] Twitch Chat websocket closing");
        // A clean close maps to NormalClosure and anything else to InternalServerError.
        RaiseDisconnected(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    private void OnSocketError(object sender, ErrorEventArgs e)
    {
        // Exception can be null, in which case the event's own message text is logged.
        var errorMessage = e.Exception?.Message ?? e.Message;
        Log.Error(e.Exception, "[" + UserName + "] Websocket Errored(" + errorMessage + ")");
        RaiseErrorOccurred(e.Exception);
    }

    private void OnSocketMessage(object sender, MessageEventArgs e)
    {
        var data = string.Empty;

        if (e.IsText)
        {
            data = e.Data;
        }
        else if (e.IsBinary)
        {
            // Binary frames are decoded as UTF-8; a frame that is neither text nor binary leaves
            // an empty string, which yields no lines.
            data = Encoding.UTF8.GetString(e.RawData);
        }

        // Every frame counts as activity for the keep-alive idle check, even one with no lines.
        _lastMessageReceived = SystemClock.UtcNow2();

        // One frame can carry several lines; they are split on CRLF or LF and queued in
        // order, and empty lines are dropped.
        var lines = data.Split(new string[] { "\r\n", "\n" },
            StringSplitOptions.RemoveEmptyEntries);

        for (var i = 0; i < lines.Length; i++)
        {
            var message = lines[i];
            if (message.Length > 0)
            {
                _messageChannel.Writer.TryWrite(new TimestampedMessage(message));
            }
        }
    }

    public async Task SendMessageAsync(string message)
    {
        if (!IsConnected)
        {
            // PASS lines carry the login token, so they are logged as "PASS ***" and never
            // verbatim.
            var loggedMessage = message != null && message.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) ? "PASS ***" : message;
            Log.Error<string>("[" + UserName + "] Not connected, could not send message " + loggedMessage, loggedMessage);
            return;
        }

        if (VerboseLogging && !message.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
        {
            Log.Verbose("[" + UserName + "] Sending message: " + message);
        }

        // Acquired after the connection check, so a disconnected send neither waits nor raises
        // MessageSent.
        await _sendLock.WaitAsync();

        try
        {
            try
            {
                _webSocket.Send(message);
            }
            catch (Exception ex)
            {
                Log.Debug("[" + UserName + "] Sending message failed: " + ex.Message);
                RaiseErrorOccurred(ex);
            }
        }
        finally
        {
            // MessageSent is raised even when Send threw, because it runs in the finally block.
            RaiseMessageSent(message);
            _sendLock.Release();
        }
    }

    /// <summary>
    /// Behaves like SendMessageAsync, including the PASS masking, lock and events, and differs only
    /// in its log wording.
    /// </summary>
    public async Task SendCommandAsync(string command)
    {
        if (!IsConnected)
        {
            var loggedCommand = command != null && command.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) ? "PASS ***" : command;
            Log.Error<string>("[" + UserName + "] Not connected, could not send command " + loggedCommand, loggedCommand);
            return;
        }

        if (VerboseLogging && !command.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
        {
            Log.Verbose("[" + UserName + "] Sending command: " + command);
        }

        await _sendLock.WaitAsync();

        try
        {
            try
            {
                _webSocket.Send(command);
            }
            catch (Exception ex)
            {
                Log.Debug("[" + UserName + "] Sending command failed: " + ex.Message);
                RaiseErrorOccurred(ex);
            }
        }
        finally
        {
            RaiseMessageSent(command);
            _sendLock.Release();
        }
    }

    /// <summary>
    /// Injects a line into the receive queue so it is handled as if the server had sent it; the
    /// queue exists only after ConnectAsync has run.
    /// </summary>
    public void QueueMessage(string message)
    {
        _messageChannel.Writer.TryWrite(new TimestampedMessage(message));
    }

    /// <summary>
    /// Handles lines strictly in arrival order, one at a time, until the channel it captured is
    /// completed.
    /// </summary>
    private async Task ProcessMessagesAsync()
    {
        var reader = _messageChannel.Reader;
        while (await reader.WaitToReadAsync())
        {
            while (reader.TryRead(out var message))
            {
                try
                {
                    // A failure is logged per line, so one bad line does not stop the loop.
                    await DispatchMessageAsync(message);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "[" + UserName + "] Handling message failed");
                }
            }
        }
    }

    private async Task DispatchMessageAsync(TimestampedMessage message)
    {
        var stopwatch = Stopwatch.StartNew();
        var dispatchStart = SystemClock.UtcNow2();

        // Parses the raw line against the current enabled flag, channel records and handler table;
        // the stopwatch measures only this step.
        var context = new PageConfigLoader(IsEnabled, channelsByName, commandHandlers);
        context.Load(message.Text);
        stopwatch.Stop();

        if (VerboseLogging)
        {
            var now = SystemClock.UtcNow2();
            var queueTime = now - message.Timestamp;
            // For a line enqueued at 10:00:00.000 and logged at 10:00:00.015, this reads "queued
            // 15ms".
            var timings = string.Format("queued {0}ms", queueTime.TotalMilliseconds);

            // A default SentAt means the line carried no send time, so only the queue time is
            // logged; for example, with SentAt 0, enqueue at 120 ms, dispatch at 130 ms and now at
            // 135 ms, the delays read 120, 130 and 135 ms.
            if (context.SentAt != default(DateTime))
            {
                context.ReceivedAt = message.Timestamp;
                var receiveDelay = message.Timestamp - context.SentAt;
                var dispatchDelay = dispatchStart - context.SentAt;
                var totalDelay = now - context.SentAt;
                timings = string.Format("{0}, received after {1}ms, dispatched after {2}ms, handled after {3}ms",
                    timings,
                    receiveDelay.TotalMilliseconds,
                    dispatchDelay.TotalMilliseconds,
                    totalDelay.TotalMilliseconds);
            }

            Log.Verbose(string.Format("[{0}] Parsed in {1}ms ({2}): {3}",
                UserName,
                stopwatch.Elapsed.TotalMilliseconds,
                timings,
                message.Text));
        }

        // Raised for every line, including PING, PONG and RECONNECT, before the command is acted
        // on.
        RaiseMessageReceived(message.Text);

        var command = context.Command;
        if (command == "PING")
        {
            // The server's keep-alive PING is answered directly and never reaches HandleMessage.
            await SendCommandAsync("PONG :tmi.twitch.tv");
        }
        else if (command == "PONG")
        {
            if (_pongReceived != null)
            {
                // Wakes CheckConnectionAsync, which is waiting on this result.
                _pongReceived.SetResult(true);
            }
            else
            {
                Log.Debug("[" + UserName + "] Unexpected PONG received");
            }
        }
        else if (command == "RECONNECT")
        {
            // Closing the socket leads to OnSocketClose and then the Disconnected event.
            Close();
        }
        else
        {
            HandleMessage(context);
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
        // Opening the socket leaves State at Connecting; it becomes Connected only when this
        // method is called.
        State = ConnectionState.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseDisconnected(WebSocketCloseStatus status)
    {
        // AutoReconnect and State are updated before handlers run, so Disconnected handlers see
        // the new values.
        AutoReconnect = false;
        State = ConnectionState.Disconnected;
        Disconnected?.Invoke(this, status);
    }

    private void RaiseErrorOccurred(Exception exception)
    {
        ErrorOccurred?.Invoke(this, exception);
    }

    private void RaiseMessageSent(string message)
    {
        MessageSent?.Invoke(this, message);
    }

    internal struct TimestampedMessage
    {
        public DateTime Timestamp;
        public string Text;

        public TimestampedMessage(string text)
        {
            // The enqueue time, used to compute queue and receive delays in DispatchMessageAsync.
            Timestamp = SystemClock.UtcNow2();
            Text = text;
        }
    }
}
