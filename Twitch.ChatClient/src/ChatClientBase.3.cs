/*
 * Maintains one WebSocket chat connection and turns its incoming data into a queue of individual
 * lines, which a single background consumer parses and routes one at a time. ConnectAsync creates
 * a fresh channel and consumer, then opens the socket. The open handler starts a keep-alive loop
 * that pings when the link is idle or long-lived. Incoming frames are split into lines and written
 * to the channel; DispatchMessageAsync answers protocol commands itself and hands everything else
 * to the subclass through HandleMessage. Closing the socket completes the channel, which lets the
 * consumer drain what is left and stop.
 */
using Serilog;
using System;
using System.Threading.Tasks;
using System.Threading.Channels;
using System.Collections.Generic;
using System.Threading;
using WebSocketSharp;
using System.Diagnostics;
using System.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Net;

public abstract class ChatClientBase
{
    private const string ServerUrl = "wss://irc-ws.chat.twitch.tv:443";
    protected ClientOptions Options;
    protected readonly string Username;
    public event EventHandler<string> RawMessageReceived;
    /// <summary>
    /// Cleared by RaiseDisconnected on every close; only derived classes can set it.
    /// </summary>
    private bool shouldReconnect;
    private WebSocket socket;
    public bool IsConnected
    {
        get
        {
            if (socket == null)
            {
                return false;
            }

            return socket.IsAlive;
        }
    }
    public bool ShouldReconnect
    {
        get
        {
            return shouldReconnect;
        }
        protected set
        {
            shouldReconnect = value;
        }
    }
    public event EventHandler<string> MessageSendFailed;
    public event EventHandler Connected;
    public event EventHandler Opened;
    public event EventHandler<System.Net.WebSockets.WebSocketCloseStatus> Disconnected;
    public event EventHandler<Exception> ErrorOccurred;
    /// <summary>
    /// Limits the socket to one Send at a time, shared by SendAsync and SendLineAsync.
    /// </summary>
    private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1);
    /// <summary>
    /// Replaced on every ConnectAsync that opens a new socket, so each connection has its own queue
    /// and its own consumer.
    /// </summary>
    private Channel<QueuedMessage> messageQueue;
    /// <summary>
    /// Non-null while a ping awaits its reply; DispatchMessageAsync completes it.
    /// </summary>
    private TaskCompletionSource<bool> pingCompletion;
    private CancellationTokenSource reconnectCancellation;
    /// <summary>
    /// Start of the current long-lived interval; after 5 minutes ReconnectLoopAsync forces a ping
    /// and resets it.
    /// </summary>
    private DateTime connectedSince;
    private bool receiveEnabled = true;
    public bool ReceiveEnabled
    {
        get
        {
            return receiveEnabled;
        }
        set
        {
            receiveEnabled = value;
        }
    }
    private bool sendEnabled = true;
    public bool SendEnabled
    {
        get
        {
            return sendEnabled;
        }
        set
        {
            sendEnabled = value;
        }
    }
    /// <summary>
    /// Receives every parsed line that DispatchMessageAsync does not handle itself.
    /// </summary>
    protected abstract void HandleMessage(CacheOptions p0);
    /// <summary>
    /// Builds a fresh contextual logger on each access rather than caching one.
    /// </summary>
    protected static ILogger Logger { [MethodImpl(MethodImplOptions.NoInlining)] get => Log.ForContext(Module.s<string>(-1956464295), Module.o<string>(1968576294), false); }
    public List<ChannelInfo> ChannelList
    {
        get
        {
            // Returns a copy, so callers can't change the dictionary through it; a null dictionary
            // yields an empty list.
            return Channels?.Values.ToList() ?? new List<ChannelInfo>();
        }
    }
    protected readonly List<_Uk3z6ewdi1MpisIDKARaESBwgVoA> Modules = new List<_Uk3z6ewdi1MpisIDKARaESBwgVoA>();
    /// <summary>
    /// Channel keys ignore case, so names differing only in letter case share one entry.
    /// </summary>
    protected Dictionary<string, ChannelInfo> Channels = new Dictionary<string, ChannelInfo>(StringComparer.OrdinalIgnoreCase);
    internal struct QueuedMessage
    {
        /// <summary>
        /// Set when the line is queued; DispatchMessageAsync subtracts it to measure time spent
        /// waiting in the queue.
        /// </summary>
        public DateTime Timestamp;
        public string Text;
        public QueuedMessage(string text)
        {
            Timestamp = Clock._LNRktJfIo4lQ87RbQ5ywTtvGID();
            Text = text;
        }
    }
    protected readonly Dictionary<string, ChannelInfo2> Commands = new Dictionary<string, ChannelInfo2>();
    public ConnectionState State = ConnectionState.Disconnected;
    private readonly SemaphoreSlim connectLock = new SemaphoreSlim(1);
    /// <summary>
    /// Every client instance creates its own instance of each class assignable to
    /// _Uk3z6ewdi1MpisIDKARaESBwgVoA found in the loaded assemblies. This uses each type's
    /// parameterless constructor, so types loaded later are not picked up.
    /// </summary>
    protected ChatClientBase(string username)
    {
        Username = username;
        var handlerType = typeof(_Uk3z6ewdi1MpisIDKARaESBwgVoA);
        foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes())
                                                     .Where(candidate => handlerType.IsAssignableFrom(candidate) && candidate.IsClass))
            Modules.Add((_Uk3z6ewdi1MpisIDKARaESBwgVoA)Activator.CreateInstance(type));
    }
    /// <summary>
    /// Returns true when there is no live socket, so the keep-alive loop does not disconnect on
    /// that path. Otherwise it waits up to 5000 ms for DispatchMessageAsync to complete
    /// pingCompletion, and returns false on timeout.
    /// </summary>
    private async Task<bool> PingAsync()
    {
        if (!IsConnected)
            return true;
        pingCompletion = new TaskCompletionSource<bool>();
        await SendAsync(Module.p<string>(12520770));
        using (var cancellation = new CancellationTokenSource())
        {
            var pingTask = pingCompletion.Task;
            var completed = await Task.WhenAny(pingTask, Task.Delay(5000, cancellation.Token));
            if (completed != pingTask)
            {
                Logger.Debug(Module.s<string>(1394179871) + Username + Module.s<string>(-1412418046));
                return false;
            }
            if (SendEnabled)
                Logger.Verbose(Module.s<string>(1394179871) + Username + Module.q<string>(-1660026545));
            // Cancels the unused delay so its timer is released as soon as the reply arrives.
            cancellation.Cancel();
            pingCompletion = null;
        }
        return true;
    }
    /// <summary>
    /// Wakes every 5 seconds. Example: the socket opens at t=0 and the last line arrives at t=2s;
    /// the tick at t=35s sees more than 30 s of silence and pings. A failed ping closes the socket,
    /// and the loop exits.
    /// </summary>
    private async Task ReconnectLoopAsync()
    {
        var token = reconnectCancellation.Token;
        connectedSince = Clock._LNRktJfIo4lQ87RbQ5ywTtvGID();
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
            // Stops once the socket is gone or dead, so loops from earlier connections end on
            // their own.
            if (socket == null || !socket.IsAlive || token.IsCancellationRequested)
                return;
            // The 5-minute check takes priority; when it fires, the idle check is skipped for that
            // tick.
            if (Clock._LNRktJfIo4lQ87RbQ5ywTtvGID() > connectedSince.AddMinutes(5d))
            {
                if (!await PingAsync())
                {
                    Disconnect();
                    return;
                }
                connectedSince = Clock._LNRktJfIo4lQ87RbQ5ywTtvGID();
            }
            else if (Clock._LNRktJfIo4lQ87RbQ5ywTtvGID() > lastMessageReceived.AddSeconds(30d))
            {
                if (!await PingAsync())
                {
                    Disconnect();
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Serialised by connectLock so concurrent calls cannot create two sockets. True means a
    /// connection attempt was started or already exists, not that it has opened:
    /// socket.ConnectAsync returns without waiting.
    /// </summary>
    public async Task<bool> ConnectAsync()
    {
        await connectLock.WaitAsync();
        try
        {
            try
            {
                // A socket still connecting counts as connected, so repeated calls during the
                // handshake do nothing.
                if (IsConnected || (socket != null && socket.ReadyState == WebSocketState.Connecting))
                    return true;
                Logger.Debug(Module.r<string>(-1811008786) + Username + Module.q<string>(1085448821));
                reconnectCancellation = new CancellationTokenSource();
                messageQueue = Channel.CreateUnbounded<QueuedMessage>(new UnboundedChannelOptions
                {
                    SingleReader = true
                });
                // The consumer is started before the socket exists, so it is already waiting when
                // the first frames arrive.
                Task.Factory.StartNew<Task>(ProcessMessagesAsync, TaskCreationOptions.LongRunning);
                State = ConnectionState.Connecting;
                socket = new WebSocket(Module.s<string>(1370389642));
                socket.OnOpen += OnSocketOpen;
                socket.OnClose += OnSocketClose;
                socket.OnError += OnSocketError;
                socket.OnMessage += OnSocketMessage;
                // Non-blocking; the outcome arrives later through OnSocketOpen, OnSocketClose or
                // OnSocketError.
                socket.ConnectAsync();
            }
            catch (WebSocketException e)
            {
                // Only network-level failures are turned into an ErrorOccurred event and a false
                // result; any other WebSocketException propagates to the caller after the lock is
                // released.
                if (!(e.InnerException is WebException))
                    throw;
                ErrorOccurred?.Invoke(this, e.InnerException);
                return false;
            }
        }
        finally
        {
            connectLock.Release();
        }
        return true;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Disconnect()
    {
        if (socket == null)
            return;
        try
        {
            socket.Close(CloseStatusCode.Normal, Module.s<string>(-1760979975));
            var current = socket;
            if (current != null)
                ((IDisposable)current).Dispose();
        }
        catch { }
    }
    private DateTime lastMessageReceived;
    /// <summary>
    /// Seeding lastMessageReceived makes the 30-second idle check count from the moment the socket
    /// opened. State becomes Connected only when RaiseConnected is called.
    /// </summary>
    private void OnSocketOpen(object sender, EventArgs e)
    {
        lastMessageReceived = Clock._LNRktJfIo4lQ87RbQ5ywTtvGID();
        Task.Run(ReconnectLoopAsync);
        RaiseOpened();
    }
    /// <summary>
    /// Requires ConnectAsync to have created the channel. After a close has completed the writer,
    /// TryWrite returns false and the message is silently dropped.
    /// </summary>
    public void QueueMessage(string message) => messageQueue.Writer.TryWrite(new QueuedMessage(message));
    /// <summary>
    /// Drains the queue with TryRead and waits only when it is empty. WaitToReadAsync returns false
    /// once the writer is completed and nothing is left, which ends the loop. A failing line is
    /// reported through ErrorOccurred, and the next line is still processed.
    /// </summary>
    private async Task ProcessMessagesAsync()
    {
        var reader = messageQueue.Reader;
        while (true)
        {
            if (reader.TryRead(out var message))
            {
                try
                {
                    await DispatchMessageAsync(message);
                }
                catch (Exception e)
                {
                    RaiseError(e);
                }
            }
            else if (!await reader.WaitToReadAsync())
                return;
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSocketClose(object sender, CloseEventArgs e)
    {
        // Completing the writer lets the consumer finish the remaining lines and exit.
        messageQueue.Writer.Complete();
        socket.OnOpen -= OnSocketOpen;
        socket.OnClose -= OnSocketClose;
        socket.OnError -= OnSocketError;
        socket.OnMessage -= OnSocketMessage;
        // Nulling the socket makes IsConnected false, which stops the keep-alive loop and makes
        // sends return early.
        socket = null;
        Logger.Debug(Module.r<string>(-1811008786) + Username + Module.r<string>(1088588638));
        RaiseDisconnected(e.WasClean ? System.Net.WebSockets.WebSocketCloseStatus.NormalClosure : System.Net.WebSockets.WebSocketCloseStatus.InternalServerError);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSocketError(object sender, WebSocketSharp.ErrorEventArgs e)
    {
        Logger.Error(e.Exception, $"{Module.p<string>(570597578)}{Username}{Module.q<string>(1920264106)}{e.Exception?.Message ?? e.Message}{Module.o<string>(1846413997)}");
        RaiseError(e.Exception);
    }
    /// <summary>
    /// Frames that are neither text nor binary leave the text empty, yet they still refresh
    /// lastMessageReceived. Example: "A\r\nB\n" becomes the two queued lines "A" and "B".
    /// </summary>
    private void OnSocketMessage(object sender, MessageEventArgs e)
    {
        var text = string.Empty;
        if (e.IsText)
            text = e.Data;
        else if (e.IsBinary)
            text = Encoding.UTF8.GetString(e.RawData);
        lastMessageReceived = Clock._LNRktJfIo4lQ87RbQ5ywTtvGID();
        string[] replyLines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        for (var i = 0; i < replyLines.Length; i++)
        {
            string line = replyLines[i];
            if (line.Length > 0)
            {
                _ = messageQueue.Writer.TryWrite(new QueuedMessage(line));
            }
        }
    }
    /// <summary>
    /// When the client is not connected, the message is logged and dropped without raising
    /// MessageSendFailed. Send failures are reported through ErrorOccurred and MessageSendFailed
    /// instead of being thrown.
    /// </summary>
    public async Task SendAsync(string message)
    {
        if (!IsConnected)
        {
            Logger.Error<string>(Module.q<string>(486556609) + Username + Module.p<string>(-2015854123) + message, message);
            return;
        }
        if (!message.StartsWith(Module.p<string>(-1553006942), StringComparison.OrdinalIgnoreCase) && SendEnabled)
            Logger.Verbose(Module.s<string>(1394179871) + Username + Module.r<string>(-651785336) + message);
        await sendLock.WaitAsync();
        try
        {
            try
            {
                socket.Send(message);
            }
            catch (Exception e)
            {
                Logger.Debug(Module.p<string>(570597578) + Username + Module.o<string>(270970690) + e.Message);
                RaiseError(e);
                RaiseMessageSendFailed(message);
            }
        }
        finally
        {
            sendLock.Release();
        }
    }
    /// <summary>
    /// Parses the line with a new ConfigParser built from the shared modules, channels and
    /// commands. When SendEnabled is set, it logs parse time and queue latency.
    /// </summary>
    private async Task DispatchMessageAsync(QueuedMessage message)
    {
        var stopwatch = Stopwatch.StartNew();
        var receivedTime = Clock._LNRktJfIo4lQ87RbQ5ywTtvGID();
        var parser = new ConfigParser(ReceiveEnabled, Modules, Channels, Commands);
        parser.ParseLine(message.Text);
        stopwatch.Stop();
        if (SendEnabled)
        {
            var processedTime = Clock._LNRktJfIo4lQ87RbQ5ywTtvGID();
            var elapsedSinceQueued = processedTime - message.Timestamp;
            var timing = string.Format(Module.s<string>(-1515847950), elapsedSinceQueued.TotalMilliseconds);
            // A non-default parser timestamp adds three delays relative to it: until queued, until
            // dequeued and until processed.
            if (parser._sBQsFEcn78byWu8A6mHCfsb1DzD != default(DateTime))
            {
                parser._VAopQZPAtUIs8vd7cWLGHRLktMe = message.Timestamp;
                var queuedDelay = message.Timestamp - parser._sBQsFEcn78byWu8A6mHCfsb1DzD;
                var receivedDelay = receivedTime - parser._sBQsFEcn78byWu8A6mHCfsb1DzD;
                var processedDelay = processedTime - parser._sBQsFEcn78byWu8A6mHCfsb1DzD;
                timing = string.Format(Module.p<string>(-647723027), timing, queuedDelay.TotalMilliseconds, receivedDelay.TotalMilliseconds, processedDelay.TotalMilliseconds);
            }
            Logger.Verbose(string.Format(Module.o<string>(-277913416), Username, stopwatch.Elapsed.TotalMilliseconds, timing, message.Text));
        }
        // Every line is raised as raw before the command is routed, including ping replies and
        // lines that trigger a disconnect.
        RaiseRawMessageReceived(message.Text);
        var command = parser._3nXEObIobeagucoAIu5iLdcVo6f;
        if (command == Module.q<string>(-269268066))
        {
            // This reply goes through the same sendLock as every other send, so it cannot
            // interleave with another Send.
            await SendLineAsync(Module.o<string>(-1426634914));
        }
        else if (command == Module.s<string>(490710202))
        {
            // SetResult throws if the source has already completed. A second matching reply before
            // the field is cleared therefore surfaces through ErrorOccurred by way of
            // ProcessMessagesAsync.
            if (pingCompletion != null)
                pingCompletion.SetResult(true);
            else
                Logger.Debug(Module.r<string>(-1811008786) + Username + Module.o<string>(1119773492));
        }
        else if (command == Module.q<string>(609248468))
        {
            Disconnect();
        }
        else
        {
            HandleMessage(parser);
        }
    }
    /// <summary>
    /// Identical to SendAsync apart from its log text and the prefix that suppresses verbose
    /// logging.
    /// </summary>
    public async Task SendLineAsync(string message)
    {
        if (!IsConnected)
        {
            Logger.Error<string>(Module.q<string>(486556609) + Username + Module.s<string>(1820314228) + message, message);
            return;
        }
        if (!message.StartsWith(Module.s<string>(-1285197913), StringComparison.OrdinalIgnoreCase) && SendEnabled)
            Logger.Verbose(Module.o<string>(-550615163) + Username + Module.r<string>(-651785336) + message);
        await sendLock.WaitAsync();
        try
        {
            try
            {
                socket.Send(message);
            }
            catch (Exception e)
            {
                Logger.Debug(Module.r<string>(-1811008786) + Username + Module.r<string>(1685836131) + e.Message);
                RaiseError(e);
                RaiseMessageSendFailed(message);
            }
        }
        finally
        {
            sendLock.Release();
        }
    }
    private void RaiseRawMessageReceived(string message) => RawMessageReceived?.Invoke(this, message);
    public void RaiseOpened() => Opened?.Invoke(this, EventArgs.Empty);
    /// <summary>
    /// Public, so derived code decides when the session counts as connected.
    /// </summary>
    public void RaiseConnected()
    {
        State = ConnectionState.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Runs from OnSocketClose, so every close resets ShouldReconnect before subscribers are
    /// notified.
    /// </summary>
    private void RaiseDisconnected(System.Net.WebSockets.WebSocketCloseStatus status)
    {
        ShouldReconnect = false;
        State = ConnectionState.Disconnected;
        Disconnected?.Invoke(this, status);
    }
    private void RaiseError(Exception exception)
    {
        ErrorOccurred?.Invoke(this, exception);
    }
    private void RaiseMessageSendFailed(string message) => MessageSendFailed?.Invoke(this, message);
}
