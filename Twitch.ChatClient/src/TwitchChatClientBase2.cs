/*
 * Maintains one WebSocket connection to a Twitch chat server and turns its traffic into parsed
 * messages for a subclass. Connect builds a fresh socket, an unbounded single-reader queue and a
 * long-running pump. Socket callbacks split each frame into lines and queue them. The pump parses
 * each line into an IrcMessage, raises MessageReceived, and then either answers connection-control
 * lines itself or passes the message to HandleMessage. A keep-alive loop starts when the socket
 * opens and disconnects if a ping gets no reply within five seconds. Sends go through one lock,
 * and closing the socket completes the queue so the pump ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models.Api;
using WebSocketSharp;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

/// <summary>
/// Subclasses supply HandleMessage and move State to Connected through RaiseConnected;
/// IsAuthenticated is set through its protected setter.
/// </summary>
public abstract class TwitchChatClientBase2
{
    private const string ServerUrl = "wss://irc-ws.chat.twitch.tv:443";
    /// <summary>
    /// Allows one send at a time across SendRaw and SendMessage, so frames from the pump and from
    /// callers never interleave on the socket.
    /// </summary>
    private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1);
    private bool _isAuthenticated;
    private WebSocket _socket;

    /// <summary>
    /// Builds a new contextual logger on every access, because this is a property and not a cached
    /// field.
    /// </summary>
    protected static ILogger Logger => Serilog.Log.ForContext(Module.o<string>(-651580103), Module.p<string>(1200255642), false);
    protected ChatSettings Settings;
    protected readonly string Username;
    public ConnectionState State = ConnectionState.Disconnected;
    public bool IsConnected => _socket?.IsAlive ?? false;
    /// <summary>
    /// Replaced on each Connect and completed in OnSocketClosed; it stays null until the first
    /// Connect.
    /// </summary>
    private Channel<OutgoingLine> _incomingLines;
    protected readonly List<IChatClient> Handlers = new List<IChatClient>();
    public bool IsAuthenticated
    {
        get => _isAuthenticated;
        protected set => _isAuthenticated = value;
    }
    private CancellationTokenSource _keepAliveCancellation;
    public event EventHandler<string> MessageReceived;
    public event EventHandler<string> MessageSent;
    public event EventHandler Connected;
    public event EventHandler Opened;
    public event EventHandler<WebSocketCloseStatus> Disconnected;
    public event EventHandler<Exception> ErrorOccurred;
    /// <summary>
    /// Non-null only while Ping is waiting; ProcessLine completes it when the reply line arrives.
    /// </summary>
    private TaskCompletionSource<bool> _pongReceived;
    /// <summary>
    /// Marks the last answered keep-alive ping, which drives the five-minute check in KeepAlive.
    /// </summary>
    private DateTime _lastPing;
    /// <summary>
    /// Updated on socket open and on every received frame, which drives the 30-second idle check.
    /// </summary>
    private DateTime _lastActivity;
    private bool _enableParsing = true;
    public bool EnableParsing {
        get => _enableParsing;
        set => _enableParsing = value;
    }
    /// <summary>
    /// A List containing all of the available cheermotes.
    /// </summary>
    public List<Cheermote> Cheermotes => CheermoteLookup?.Values.ToList() ?? new List<Cheermote>();

    /// <summary>
    /// A Dictionary containing all of the available cheermotes.
    /// </summary>
    protected Dictionary<string, Cheermote> CheermoteLookup = new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// A Dictionary containing all of the available chat badges.
    /// </summary>
    protected readonly Dictionary<string, TwitchApiBadge> ChatBadges = new Dictionary<string, TwitchApiBadge>();

    public bool VerboseLogging {
        get => _verboseLogging;
        set => _verboseLogging = value;
    }
    private bool _verboseLogging = true;
    private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1);

    protected TwitchChatClientBase2(string username)
    {
        Username = username;
        // Scans every loaded assembly for classes that implement IChatClient. Each instance goes
        // into Handlers, which every IrcMessage later receives.
        foreach (Type type in from candidate in AppDomain.CurrentDomain.GetAssemblies().SelectMany((Assembly assembly) => assembly.GetTypes())
                            where typeof(IChatClient).IsAssignableFrom(candidate)
                            where candidate.IsClass
                            select candidate)
                            {
            // Uses the parameterless constructor of each found type.
            Handlers.Add((IChatClient)Activator.CreateInstance(type));
        }
    }

    protected abstract void HandleMessage(ChatViewer message);

    private async Task<bool> Ping()
    {
        // Reports success when there is no live socket, so KeepAlive does not call Disconnect for
        // a link that is already gone.
        if (!IsConnected)
            return true;
        _pongReceived = new TaskCompletionSource<bool>();
        await SendRaw(Module.r<string>(-213119525));
        using (CancellationTokenSource delayCancellation = new CancellationTokenSource())
        {
            Task<bool> pong = _pongReceived.Task;
            // Races the reply against a 5000 ms delay. For example, a reply after 6 seconds loses
            // the race, and the method returns false.
            Task completed = await Task.WhenAny(pong, Task.Delay(5000, delayCancellation.Token));
            if (completed != pong)
            {
                Logger.Debug(Module.p<string>(1351125572) + Username + Module.q<string>(1595947882));
                // Cleared so that a late reply finds null in ProcessLine and is only logged.
                _pongReceived = null;
                return false;
            }
            // Cancels the pending delay so its timer does not outlive the reply that won.
            delayCancellation.Cancel();
            if (VerboseLogging)
                Logger.Verbose(Module.p<string>(1351125572) + Username + Module.s<string>(368938082));
            _pongReceived = null;
        }
        return true;
    }

    private async Task KeepAlive()
    {
        CancellationToken token = _keepAliveCancellation.Token;
        // Re-checks roughly every five seconds and stops once the socket dies, is nulled, or
        // Connect cancels the token.
        while (_socket != null && _socket.IsAlive && !token.IsCancellationRequested)
        {
            // Forced ping: _lastPing starts at its default value, so the first pass pings at once.
            // After that it pings whenever five minutes pass without an answered ping.
            if (Clock.Now() > _lastPing.AddMinutes(5))
            {
                if (await Ping())
                    _lastPing = Clock.Now();
                else
                    Disconnect();
            }
            else if (Clock.Now() > _lastActivity.AddSeconds(30))
            {
                // Idle probe: after 30 seconds with no received frame it pings, but a success does
                // not reset the five-minute timer.
                if (!await Ping())
                    Disconnect();
            }
            try
            {
                // Cancelling the token during the delay ends the loop immediately.
                await Task.Delay(5000, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                return;
            }
        }
    }

    public async Task<bool> Connect()
    {
        // Serializes Connect calls so two callers cannot build two sockets at once.
        await _connectLock.WaitAsync();
        try
        {
            try
            {
                if (IsConnected)
                    return true;
                Logger.Debug(Module.s<string>(-147120945) + Username + Module.o<string>(2109258543));
                // Stops any keep-alive loop left over from an earlier socket before a new token
                // replaces it.
                _keepAliveCancellation?.Cancel();
                _keepAliveCancellation = new CancellationTokenSource();
                // SingleReader matches the single PumpIncoming consumer started below.
                _incomingLines = Channel.CreateUnbounded<OutgoingLine>(new UnboundedChannelOptions { SingleReader = true });
                _socket = new WebSocket(Module.s<string>(-365894361), Array.Empty<string>());
                _socket.OnOpen += OnSocketOpened;
                _socket.OnClose += OnSocketClosed;
                _socket.OnError += OnSocketError;
                _socket.OnMessage += OnSocketMessage;
                // Starts the connection without waiting; OnSocketOpened runs once it is open.
                _socket.ConnectAsync();
                // StartNew returns the pump's outer task unawaited, and LongRunning covers only
                // the pump's synchronous start.
                Task.Factory.StartNew<Task>(PumpIncoming, TaskCreationOptions.LongRunning);
                State = ConnectionState.Connecting;
            }
            catch (WebSocketException ex)
            {
                // Only failures wrapping a WebException are reported through ErrorOccurred with a
                // false result; any other WebSocketException propagates.
                if (!(ex.InnerException is WebException))
                    throw;
                ErrorOccurred?.Invoke(this, ex.InnerException);
                return false;
            }
        }
        finally
        {
            _connectLock.Release();
        }
        // True means an attempt was started or a live socket already exists, not that the socket
        // is open; Opened signals that.
        return true;
    }

    /// <summary>
    /// Closes with a normal status and disposes the socket, swallowing any exception. Cleanup and
    /// the Disconnected event come from OnSocketClosed, not from here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Disconnect()
    {
        if (_socket!=null) {
            try {
                _socket.Close(CloseStatusCode.Normal, Module.s<string>(1179820330));
                _socket?.Dispose();
            } catch { }
        }
    }

    void OnSocketOpened(object sender, EventArgs e)
    {
        // Seeding activity here makes the idle check wait a full 30 seconds before its first
        // probe.
        _lastActivity = Clock.Now();
        Task.Run(() => KeepAlive());
        RaiseOpened();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnSocketClosed(object sender, CloseEventArgs e)
    {
        // Completing the writer lets PumpIncoming drain queued lines and then exit; later TryWrite
        // calls, including InjectLine, fail silently.
        _incomingLines.Writer.Complete();
        _socket.OnOpen -= OnSocketOpened;
        _socket.OnClose -= OnSocketClosed;
        _socket.OnError -= OnSocketError;
        _socket.OnMessage -= OnSocketMessage;
        // A null socket makes IsConnected false, so sends are refused until the next Connect.
        _socket = null;
        Logger.Debug(Module.p<string>(1351125572) + Username + Module.p<string>(28740105));
        // Maps a clean close to NormalClosure and any other close to InternalServerError.
        OnDisconnected(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnSocketError(object sender, ErrorEventArgs e)
    {
        Logger.Error(e.Exception, Module.p<string>(1351125572) + Username + Module.o<string>(-52557424) + ((e.Exception?.Message) ?? e.Message) + Module.r<string>(-1987701050));
        RaiseError(e.Exception);
    }

    void OnSocketMessage(object sender, MessageEventArgs e)
    {
        // Frames that are neither text nor binary become an empty string and yield no lines, but
        // still count as activity.
        string message = string.Empty;
        if (e.IsText) {
            message = e.Data;
        } else if (e.IsBinary) {
            message = Encoding.UTF8.GetString(e.RawData);
        }
        _lastActivity = Clock.Now();
        // The split accepts both CRLF and bare LF line endings.
        string[] lines = message.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines) {
            if (line.Length > 0)
                _incomingLines.Writer.TryWrite(new OutgoingLine(line));
        }
    }

    public async Task SendRaw(string text)
    {
        // When not connected, logs and returns without sending or raising MessageSent.
        if (!IsConnected)
        {
            Logger.Error<string>(Module.o<string>(-399517634) + Username + Module.q<string>(-366048376) + text, text);
            return;
        }
        // Text starting with a fixed prefix is left out of verbose logging.
        if (VerboseLogging && !text.StartsWith(Module.o<string>(-583373909), StringComparison.OrdinalIgnoreCase))
            Logger.Verbose(Module.r<string>(-1914253442) + Username + Module.o<string>(-1314852827) + text);
        await _sendLock.WaitAsync();
        try
        {
            try
            {
                _socket.Send(text);
            }
            catch (Exception ex)
            {
                Logger.Debug(Module.q<string>(-157751078) + Username + Module.o<string>(-382711476) + ex.Message);
                RaiseError(ex);
            }
        }
        finally
        {
            // Runs in finally, so MessageSent is raised even when Send threw.
            RaiseMessageSent(text);
            _sendLock.Release();
        }
    }

    /// <summary>
    /// Follows the same steps as SendRaw, differing only in log texts and the excluded prefix, and
    /// shares _sendLock with it.
    /// </summary>
    public async Task SendMessage(string text)
    {
        if (!IsConnected)
        {
            Logger.Error<string>(Module.p<string>(1351125572) + Username + Module.r<string>(1727578004) + text, text);
            return;
        }
        if (VerboseLogging && !text.StartsWith(Module.p<string>(-1468289535), StringComparison.OrdinalIgnoreCase))
            Logger.Verbose(Module.r<string>(-1914253442) + Username + Module.r<string>(1832085333) + text);
        await _sendLock.WaitAsync();
        try
        {
            try
            {
                _socket.Send(text);
            }
            catch (Exception ex)
            {
                Logger.Debug(Module.q<string>(-157751078) + Username + Module.s<string>(-273649639) + ex.Message);
                RaiseError(ex);
            }
        }
        finally
        {
            RaiseMessageSent(text);
            _sendLock.Release();
        }
    }

    /// <summary>
    /// Queues text as if it came from the socket, stamped now. _incomingLines is created in
    /// Connect, so calling this earlier throws NullReferenceException.
    /// </summary>
    public void InjectLine(string text)
    {
        _incomingLines.Writer.TryWrite(new OutgoingLine(text));
    }

    private async Task PumpIncoming()
    {
        ChannelReader<OutgoingLine> reader = _incomingLines.Reader;
        // WaitToReadAsync returns false once the writer is completed and the queue is empty, which
        // ends the pump.
        while (await reader.WaitToReadAsync(default(CancellationToken)))
        {
            while (reader.TryRead(out OutgoingLine line))
            {
                try
                {
                    await ProcessLine(line);
                }
                catch (Exception ex)
                {
                    // A failing line is logged and skipped, and the pump keeps running.
                    Logger.Error(ex, "{Message}", ex.Message);
                }
            }
        }
    }

    private async Task ProcessLine(OutgoingLine line)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        // EnableParsing, the handlers and the cheermote and badge lookups are passed to each
        // message so it can parse itself.
        IrcMessage message = new IrcMessage(EnableParsing, Handlers, CheermoteLookup, ChatBadges);
        message.ApplyUpdate(line.Text);
        stopwatch.Stop();
        // Uses the queue time, not parse time, so CreatedAt reflects arrival.
        message.CreatedAt = line.ReceivedAt;

        if (VerboseLogging)
        {
            DateTime processedAt = Clock.Now();
            // Time spent waiting in the queue; for example, received at 10:00:00.000 and processed
            // at 10:00:00.040 gives 40 ms.
            TimeSpan queueTime = processedAt - line.ReceivedAt;
            string timing = string.Format(Module.o<string>(-600180067), queueTime.TotalMilliseconds);
            if (message.ExpiresAt != default(DateTime))
            {
                // When the message carries ExpiresAt, three more spans are measured from it: to
                // receipt, to now, and to processing.
                TimeSpan transitTime = line.ReceivedAt - message.ExpiresAt;
                DateTime now = Clock.Now();
                TimeSpan sinceSent = now - message.ExpiresAt;
                TimeSpan untilProcessed = processedAt - message.ExpiresAt;
                timing = string.Format(Module.s<string>(-1899770663), new object[] { timing, transitTime.TotalMilliseconds, sinceSent.TotalMilliseconds, untilProcessed.TotalMilliseconds });
            }
            Logger.Verbose(string.Format(Module.s<string>(-400178333), new object[] { Username, stopwatch.Elapsed.TotalMilliseconds, timing, line.Text }));
        }

        // Raised for every line before dispatch, including control lines.
        RaiseMessageReceived(line.Text);
        // Dispatch uses ChannelName, comparing it against fixed values.
        string command = message.ChannelName;
        if (command == Module.s<string>(-1695960969))
        {
            // A reply with no waiting Ping, for example after a timeout, is only logged.
            if (_pongReceived == null)
                Logger.Debug(Module.q<string>(-157751078) + Username + Module.p<string>(1529835556));
            else
                _pongReceived.SetResult(true);
        }
        else if (command == Module.s<string>(2099142217))
        {
            // Answered here through SendMessage, so subclasses never see this line.
            await SendMessage(Module.r<string>(-309734232));
        }
        else if (command == Module.r<string>(2036642913))
        {
            // Closes the socket, and OnSocketClosed then raises Disconnected.
            Disconnect();
        }
        else
        {
            // Every other line goes to the subclass.
            HandleMessage(message);
        }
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

    private void OnDisconnected(WebSocketCloseStatus status)
    {
        // Clears authentication before raising Disconnected so handlers see the reset state.
        IsAuthenticated = false;
        State = ConnectionState.Disconnected;
        Disconnected?.Invoke(this, status);
    }
    private void RaiseError(Exception exception)
    {
        ErrorOccurred?.Invoke(this, exception);
    }
    private void RaiseMessageReceived(string text)
    {
        MessageReceived?.Invoke(this, text);
    }
    private void RaiseMessageSent(string text)
    {
        MessageSent?.Invoke(this, text);
    }

    internal struct OutgoingLine
    {
        public DateTime ReceivedAt;
        public string Text;

        public OutgoingLine(string text)
        {
            // Stamped when the line is queued, which lets ProcessLine measure queue time.
            ReceivedAt = Clock.Now();
            Text = text;
        }
    }
}
