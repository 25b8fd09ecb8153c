/*
 * Maintains one Twitch chat IRC connection over a WebSocketSharp socket and passes each incoming
 * line to a subclass through ProcessMessage. ConnectAsync builds the socket, a fresh single-reader
 * channel and a long-running ReceiveAsync loop. Socket message events split the payload into lines
 * and queue them with a receive timestamp, and ReceiveAsync handles them one at a time. Once the
 * socket opens, MonitorConnectionAsync pings and disconnects when no PONG comes back. Closing
 * completes the channel, so the receive loop for that connection drains what is left and ends.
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
using WebSocketSharp;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public abstract class IrcClientBase
{
    private const string TwitchWebsocketUrl = "wss://irc-ws.chat.twitch.tv:443";
    private const string PasswordCommand = "PASS";
    protected static ILogger Logger => Log.ForContext<IrcClientBase>();
    protected PageStore Credentials;
    protected readonly string channel;

    private WebSocket websocket;
    private Channel<TimestampedMessage> outputChannel;
    private CancellationTokenSource cancellationTokenSource;
    private TaskCompletionSource<bool> readyTask;
    /// <summary>
    /// Starts at default(DateTime), so the first monitor pass always sends a keepalive ping.
    /// </summary>
    private DateTime lastPingTime;
    /// <summary>
    /// Refreshed on open and on every socket message, and read by the monitor's 30-second idle
    /// check.
    /// </summary>
    private DateTime lastReceivedMessageTime;

    protected abstract void ProcessMessage(ViewerProfile message);

    public bool IsSocketAlive => websocket?.IsAlive ?? false;
    public bool IsRunning { get; protected set; }
    public event EventHandler<string> RawMessageReceived;
    public event EventHandler<string> MessageSent;
    public event EventHandler Connected;
    public event EventHandler Ready;
    public event EventHandler<WebSocketCloseStatus> ConnectionClosed;
    public event EventHandler<Exception> ErrorOccurred;
    public bool AutoReconnect { get; set; } = true;

    /// <summary>
    /// Returns a new list on each call; later joins or parts do not change a list already returned.
    /// </summary>
    public List<ChannelInfo> JoinedChannels => ChannelsByName?.Values.ToList() ?? new List<ChannelInfo>();

    public bool VerboseLogging { get; set; } = true;

    private readonly SemaphoreSlim sendSemaphore = new(1);
    public ConnectionState2 State = ConnectionState2.Disconnected;
    /// <summary>
    /// Channel names match case-insensitively; user names in UsersByName use the default,
    /// case-sensitive comparer.
    /// </summary>
    protected Dictionary<string, ChannelInfo> ChannelsByName = new(StringComparer.OrdinalIgnoreCase);
    protected readonly Dictionary<string, UserInfo> UsersByName = new();
    private readonly SemaphoreSlim connectSemaphore = new(1);

    protected IrcClientBase(string channel)
    {
        this.channel = channel;
    }

    private async Task<bool> WaitForReadyOrTimeout()
    {
        // A dead socket counts as success so callers skip Disconnect; the monitor loop then exits
        // on its own IsAlive check.
        if (!IsSocketAlive)
        {
            return true;
        }

        // HandleReceivedWorkItem completes this source when a PONG arrives, so it must exist
        // before the PING goes out.
        readyTask = new TaskCompletionSource<bool>();
        await SendRawAsync("PING");
        var timeout = new CancellationTokenSource();
        try
        {
            var readyConfirmation = readyTask.Task;
            var completed = await Task.WhenAny(readyConfirmation, Task.Delay(5000, timeout.Token));
            // Cleared on both outcomes, so a PONG arriving after the 5 s window finds null and is
            // ignored.
            readyTask = null;
            if (completed != readyConfirmation)
            {
                Logger.Debug($"{channel} - no keepalive reply within 5s");
                return false;
            }

            // Stops the pending 5 s delay once the PONG has won the race.
            timeout.Cancel();
            if (VerboseLogging)
            {
                Logger.Verbose($"{channel} - keepalive reply received");
            }
        }
        finally
        {
            timeout.Dispose();
        }

        return true;
    }

    private async Task MonitorConnectionAsync()
    {
        var token = cancellationTokenSource.Token;
        // Checks every 5 s. Example: 40 s after the last message and 2 min after the last ping,
        // only the idle branch runs, so it pings but leaves lastPingTime unchanged.
        while (websocket != null && websocket.IsAlive && !token.IsCancellationRequested)
        {
            if (Clock.UtcNow() > lastPingTime.AddMinutes(5))
            {
                if (!await WaitForReadyOrTimeout())
                {
                    Disconnect();
                    return;
                }

                lastPingTime = Clock.UtcNow();
            }
            else if (Clock.UtcNow() > lastReceivedMessageTime.AddSeconds(30))
            {
                if (!await WaitForReadyOrTimeout())
                {
                    Disconnect();
                    return;
                }
            }

            try
            {
                // ConnectAsync cancels this token before each new connection, which ends the
                // previous monitor here.
                await Task.Delay(5000, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                return;
            }
        }
    }

    public async Task<bool> ConnectAsync()
    {
        // Serializes connect attempts, so two concurrent calls cannot each build a socket.
        await connectSemaphore.WaitAsync();
        try
        {
            if (IsSocketAlive || websocket?.ReadyState == WebSocketState.Connecting)
            {
                return true;
            }

            Logger.Debug($"Connecting to Twitch websocket... {channel}");

            // Stops the old connection's monitor before its token source is replaced.
            cancellationTokenSource?.Cancel();
            cancellationTokenSource = new();

            // Each connection gets a new channel, because the previous one was completed when its
            // socket closed.
            outputChannel = Channel.CreateUnbounded<TimestampedMessage>(new UnboundedChannelOptions { SingleReader = true });

            websocket = new(TwitchWebsocketUrl);
            websocket.OnOpen += HandleWebsocketOpen;
            websocket.OnClose += HandleWebsocketClose;
            websocket.OnError += HandleWebsocketError;
            websocket.OnMessage += HandleWebsocketMessage;
            State = ConnectionState2.Connecting;
            // Returns without waiting; HandleWebsocketOpen runs later on success, and failures
            // arrive through HandleWebsocketError.
            websocket.ConnectAsync();
            // Starts the single reader for this connection's channel, matching SingleReader =
            // true.
            _ = Task.Factory.StartNew((Func<Task>)ReceiveAsync,
                TaskCreationOptions.LongRunning);
        }
        catch (WebSocketException e)
        {
            var webEx = e.InnerException as WebException;
            // Only failures wrapping a WebException are reported through ErrorOccurred with a
            // false result; all other failures propagate.
            if (webEx != null)
            {
                var httpWebResponse = (HttpWebResponse)webEx.Response;
                ErrorOccurred?.Invoke(this, e.InnerException);
                return false;
            }

            throw;
        }
        finally
        {
            connectSemaphore.Release();
        }

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Disconnect()
    {
        if (websocket is not null)
        {
            try
            {
                // Exceptions from closing or disposing are swallowed. The close leads to
                // HandleWebsocketClose, which does the cleanup and raises ConnectionClosed.
                websocket.Close(CloseStatusCode.Normal, "reconnecting");
                (websocket as IDisposable)?.Dispose();
            }
            catch { }
        }
    }

    private void HandleWebsocketOpen(object sender, EventArgs e)
    {
        lastReceivedMessageTime = Clock.UtcNow();
        _ = Task.Run((Func<Task>)MonitorConnectionAsync);
        // Ready is raised as soon as the socket opens, without waiting for any server reply.
        OnReady();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleWebsocketClose(object sender,
        CloseEventArgs args)
    {
        // Completing the writer lets ReceiveAsync finish the lines already queued and then return.
        outputChannel.Writer.Complete();

        websocket.OnOpen -= HandleWebsocketOpen;
        websocket.OnClose -= HandleWebsocketClose;
        websocket.OnError -= HandleWebsocketError;
        websocket.OnMessage -= HandleWebsocketMessage;
        // Detaching the handlers and clearing the field make IsSocketAlive false, so later sends
        // log an error instead of using the closed socket.
        websocket = null;
        Logger.Debug($"{channel} - closing websocket due to disconnect");
        // A clean close maps to NormalClosure, and any other close maps to InternalServerError.
        OnConnectionClosed(args.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleWebsocketError(object sender,
        ErrorEventArgs e)
    {
        Logger.Error(e.Exception, $"{channel} - onwebsocketerror: {e.Exception?.Message ?? e.Message}");
        OnErrorOccurred(e.Exception);
    }

    private void HandleWebsocketMessage(object sender, MessageEventArgs e)
    {
        lastReceivedMessageTime = Clock.UtcNow();

        var resultString = string.Empty;

        if (e.IsText)
        {
            resultString = e.Data;
        }
        else if (e.IsBinary)
        {
            resultString = Encoding.UTF8.GetString(e.RawData);
        }

        //one message may contain multiple commands
        //command always ends with "\r\n"
        var commands =
            resultString.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var command in commands)
        {
            if (command.Length <= 0)
            {
                continue;
            }

            outputChannel.Writer.TryWrite(new(command));
        }
    }

    public async Task SendRawAsync(string text)
    {
        if (!IsSocketAlive)
        {
            // Any line starting with PASS, compared case-insensitively, is logged as just PASS to
            // keep the credential out of the log.
            var logged = text.StartsWith(PasswordCommand, StringComparison.OrdinalIgnoreCase) ? PasswordCommand : text;
            Logger.Error(channel + " - cannot send while disconnected: " + logged, logged);
            return;
        }

        if (VerboseLogging && !text.StartsWith(PasswordCommand, StringComparison.OrdinalIgnoreCase))
        {
            Logger.Verbose(channel + " - raw > " + text);
        }

        // Shared with SendMessageAsync, so only one Send call runs on the socket at a time.
        await sendSemaphore.WaitAsync();
        try
        {
            websocket.Send(text);
        }
        catch (Exception e)
        {
            Logger.Debug(channel + " - raw send failed: " + e.Message);
            OnErrorOccurred(e);
        }
        finally
        {
            // Runs from finally, so MessageSent is raised even when Send threw.
            OnMessageSent(text);
            sendSemaphore.Release();
        }
    }

    /// <summary>
    /// Works the same way as SendRawAsync and differs only in its log prefixes.
    /// </summary>
    public async Task SendMessageAsync(string text)
    {
        if (!IsSocketAlive)
        {
            var logged = text.StartsWith(PasswordCommand, StringComparison.OrdinalIgnoreCase) ? PasswordCommand : text;
            Logger.Error(channel + " - cannot send while disconnected: " + logged, logged);
            return;
        }

        if (VerboseLogging && !text.StartsWith(PasswordCommand, StringComparison.OrdinalIgnoreCase))
        {
            Logger.Verbose(channel + " - > " + text);
        }

        await sendSemaphore.WaitAsync();
        try
        {
            websocket.Send(text);
        }
        catch (Exception e)
        {
            Logger.Debug(channel + " - send failed: " + e.Message);
            OnErrorOccurred(e);
        }
        finally
        {
            OnMessageSent(text);
            sendSemaphore.Release();
        }
    }

    /// <summary>
    ///     Queues a line for processing as if it had been received.
    /// </summary>
    /// <param name="message">Text of message</param>
    public void EnqueueMessage(string message)
    {
        // The timestamp is taken now, and the line goes through the same handling as socket input,
        // including the PING, PONG and RECONNECT checks.
        outputChannel.Writer.TryWrite(new(message));
    }

    private async Task ReceiveAsync()
    {
        // Ends only once the writer is completed and every queued item has been handled; items are
        // awaited in order, so a slow handler delays every later line.
        while (await outputChannel.Reader.WaitToReadAsync(default))
        {
            while (outputChannel.Reader.TryRead(out var item))
            {
                await HandleReceivedWorkItem(item);
            }
        }
    }

    private async Task HandleReceivedWorkItem(TimestampedMessage item)
    {
        var stopwatch = Stopwatch.StartNew();
        var parseStartedAt = Clock.UtcNow();
        // Parsing receives AutoReconnect and the shared channel and user dictionaries, so it can
        // read and change the same state the subclass sees.
        var message = new ConfigLoader(AutoReconnect, ChannelsByName, UsersByName);
        message.ProcessInput(item.Text);
        stopwatch.Stop();
        message.CreatedAt = item.Timestamp;

        if (VerboseLogging)
        {
            var handledAt = Clock.UtcNow();
            // Example: queued at 10:00:00.000 and handled at 10:00:00.012 gives "queued 12ms". The
            // server-relative delays are added only when parsing set ServerTime.
            var latency = string.Format("queued {0}ms", (handledAt - item.Timestamp).TotalMilliseconds);
            if (message.ServerTime != default(DateTime))
            {
                var receiveDelay = item.Timestamp - message.ServerTime;
                var parseDelay = parseStartedAt - message.ServerTime;
                var totalDelay = handledAt - message.ServerTime;
                latency = string.Format("{0}, received {1}ms, parsed {2}ms, handled {3}ms",
                    latency, receiveDelay.TotalMilliseconds, parseDelay.TotalMilliseconds, totalDelay.TotalMilliseconds);
            }

            Logger.Verbose(string.Format("{0} - parsed in {1}ms ({2}): {3}",
                channel, stopwatch.Elapsed.TotalMilliseconds, latency, item.Text));
        }

        OnRawMessageReceived(item.Text);

        // The parsed Nickname value holds the command word that decides which branch runs.
        var command = message.Nickname;
        //received a ping, need to respond quickly with a pong to keep the connection alive
        if (command == "PING")
        {
            // Answering here keeps the server from dropping the connection, and it bypasses
            // ProcessMessage.
            await SendMessageAsync("PONG :tmi.twitch.tv");
        }
        else if (command == "PONG")
        {
            // Does nothing when no keepalive wait is pending.
            readyTask?.SetResult(true);
        }
        else if (command == "RECONNECT")
        {
            // The server asked this client to move; Disconnect closes the socket, which leads to
            // ConnectionClosed.
            Disconnect();
            Logger.Debug(channel + " - server requested reconnect");
        }
        else
        {
            ProcessMessage(message);
        }
    }

    private void OnRawMessageReceived(string text)
    {
        RawMessageReceived?.Invoke(this, text);
    }

    public void OnReady()
    {
        Ready?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Nothing else in this class sets State to Connected, so State stays Connecting until this is
    /// called.
    /// </summary>
    public void OnConnected()
    {
        State = ConnectionState2.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    private void OnConnectionClosed(WebSocketCloseStatus status)
    {
        // Resets the running flag and State before handlers run, so a handler that reconnects sees
        // a disconnected client.
        IsRunning = false;
        State = ConnectionState2.Disconnected;
        ConnectionClosed?.Invoke(this, status);
    }

    private void OnErrorOccurred(Exception exception)
    {
        ErrorOccurred?.Invoke(this, exception);
    }

    private void OnMessageSent(string text)
    {
        MessageSent?.Invoke(this, text);
    }

    /// <summary>
    /// Carries a queued line with the time it was read from the socket or enqueued, which is the
    /// base for the latency figures.
    /// </summary>
    internal struct TimestampedMessage
    {
        public DateTime Timestamp;
        public string Text;

        public TimestampedMessage(string text)
        {
            Timestamp = Clock.UtcNow();
            Text = text;
        }
    }
}
