/*
 * Runs one Twitch chat connection over a websocket-sharp WebSocket and passes each incoming chat
 * line to a derived class. ConnectAsync opens the socket, creates the message channel and starts
 * MessageQueue as its only reader. _bot_OnMessage splits each frame into lines and writes them
 * into that channel, and ProcessMessage parses each line and either answers it, completes a
 * pending ping, closes the socket or calls HandleMessage. Once the socket opens, PingPong checks
 * liveness every five seconds with PingAsync. _bot_OnClose completes the channel and clears _bot,
 * so ConnectAsync can build a new socket afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models.Api;
using WebSocketSharp;
using WebSocket = WebSocketSharp.WebSocket;
using WebSocketException = WebSocketSharp.WebSocketException;

public abstract class ChatClientBase
{
    private const string ChatServer = "wss://irc-ws.chat.twitch.tv:443";

    protected ClientOptions? Options;
    protected readonly string Username;

    private WebSocket? _bot;
    private Channel<TimedMessage>? _chatClientQueue;
    private CancellationTokenSource? _cts;

    /// <summary>
    /// Created for each PingAsync call and completed by ProcessMessage when a matching command
    /// arrives; PingAsync sets it back to null after its wait.
    /// </summary>
    private TaskCompletionSource<bool>? _pongCompletion;

    /// <summary>
    /// Written only by PingPong after a ping succeeds. It starts as default(DateTime), so the first
    /// PingPong pass always pings.
    /// </summary>
    private DateTime _lastPongReceived;
    /// <summary>
    /// Set when the socket opens and on every received frame; PingPong pings after 30 seconds
    /// without one.
    /// </summary>
    private DateTime _lastMessageReceived;

    protected abstract void HandleMessage(ViewerProfile message);

    protected static ILogger Log
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => Serilog.Log.ForContext(Module.ResolveOffset<string>(-375023119), Module.Resolve<string>(644617255), false);
    }

    public bool IsConnected
    {
        get
        {
            // Reads _bot once into a local, so _bot_OnClose setting the field to null cannot fail
            // the IsAlive call after the null check.
            var bot = _bot;
            return bot != null && bot.IsAlive;
        }
    }

    public bool IsRunning { get; protected set; }

    public event EventHandler<string>? MessageReceived;

    public event EventHandler<string>? MessageSent;

    public event EventHandler? Connected;

    public event EventHandler? ConnectionOpened;

    public event EventHandler<WebSocketCloseStatus>? Disconnected;

    public event EventHandler<Exception>? ErrorOccurred;

    public bool AutoReconnect
    {
        get => _autoReconnect;
        set => _autoReconnect = value;
    }

    public List<Cheermote> CheermoteList
    {
        get
        {
            // Returns a new list of the values; an empty list is returned if the dictionary is
            // null.
            var dictionary = _cheermotes;
            var list = dictionary?.Values.ToList();
            return list ?? new List<Cheermote>();
        }
    }

    public bool ReconnectEnabled
    {
        get => _reconnectEnabled;
        set => _reconnectEnabled = value;
    }

    /// <summary>
    /// Serialises the Send calls of SendRawAsync and SendMessageAsync so only one runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreWebsocket = new SemaphoreSlim(1);
    /// <summary>
    /// This class sets Connecting in ConnectAsync and Disconnected on close; Connected is set only
    /// through MarkConnected.
    /// </summary>
    public ConnectionState State = ConnectionState.Disconnected;
    protected readonly List<IEmoteService> ChatModules = new List<IEmoteService>();
    private bool _autoReconnect = true;

    protected Dictionary<string, Cheermote> _cheermotes =
        new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase);

    /// <summary> Key : channel_version </summary>
    protected readonly Dictionary<string, TwitchApiBadge> _chatBadges = new Dictionary<string, TwitchApiBadge>();

    private bool _reconnectEnabled = true;
    /// <summary>
    /// Guards ConnectAsync so two concurrent calls cannot both create a socket.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreOpenClose = new SemaphoreSlim(1);

    protected ChatClientBase(string username)
    {
        Username = username;

        // Looks through every assembly loaded at this moment for classes that implement
        // IEmoteService and creates each one with its parameterless constructor. Assemblies loaded
        // later are not scanned.
        foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
            .Where(typeof(IEmoteService).IsAssignableFrom).Where(t => t.IsClass))
        {
            ChatModules.Add((IEmoteService)Activator.CreateInstance(type));
        }
    }

    private static DateTime UtcNow => SystemClock._9neZ6UqVZa2LCMJJdFw8GImajej();

    private async Task<bool> PingAsync()
    {
        // A closed connection counts as a success, so PingPong does not call Close again.
        if (!IsConnected)
        {
            return true;
        }

        _pongCompletion = new TaskCompletionSource<bool>();
        await SendRawAsync("PING :tmi.twitch.tv");

        var timeoutSource = new CancellationTokenSource();
        try
        {
            var pongTask = _pongCompletion.Task;
            // Waits up to 5000 ms for the pong; whichever task finishes first decides the result.
            var completed = await Task.WhenAny(pongTask, Task.Delay(5000, timeoutSource.Token));
            _pongCompletion = null;

            if (completed != pongTask)
            {
                Log.Debug(Module.ResolveOffset<string>(-874757626) + Username + Module.ResolveKeyed<string>(-922349727));
                return false;
            }

            // Cancels the delay so its timer does not keep running after the pong has arrived.
            timeoutSource.Cancel();

            if (ReconnectEnabled)
            {
                Log.Verbose(Module.o<string>(-1871880699) + Username + Module.s<string>(815449342));
            }
        }
        finally
        {
            timeoutSource.Dispose();
        }

        return true;
    }

    private async Task PingPong()
    {
        var token = _cts.Token;

        // Stops when the socket is gone, has died, or _cts is cancelled.
        while (_bot != null && _bot.IsAlive && !token.IsCancellationRequested)
        {
            // The five-minute check comes first. A failed ping closes the socket and ends the
            // loop, and a successful one resets the timer. Example: if the last pong was at T, the
            // next forced ping comes on the first pass after T+5min.
            if (UtcNow > _lastPongReceived.AddMinutes(5))
            {
                if (!await PingAsync())
                {
                    Close();
                    return;
                }

                _lastPongReceived = UtcNow;
            }
            else if (UtcNow > _lastMessageReceived.AddSeconds(30))
            {
                if (!await PingAsync())
                {
                    Close();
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

    public async Task<bool> ConnectAsync()
    {
        await _semaphoreOpenClose.WaitAsync();

        try
        {
            // A non-null _bot means a socket already exists, even one still opening, so a second
            // call does nothing and reports success.
            if (IsConnected || _bot != null)
            {
                return true;
            }

            Log.Debug(Module.ResolveOffset<string>(-874757626) + Username + Module.Resolve<string>(957478862));

            _cts = new CancellationTokenSource();
            // SingleReader matches the single MessageQueue loop that reads this channel.
            _chatClientQueue = System.Threading.Channels.Channel.CreateUnbounded<TimedMessage>(new UnboundedChannelOptions
                { SingleReader = true });

            _bot = new WebSocket(ChatServer);
            _bot.OnOpen += _bot_OnOpen;
            _bot.OnClose += _bot_OnClose;
            _bot.OnError += OnBotOnOnError;
            _bot.OnMessage += _bot_OnMessage;
            // The websocket-sharp ConnectAsync returns at once; the outcome arrives later through
            // OnOpen, OnError or OnClose.
            _bot.ConnectAsync();

            // Starts the reader before the socket opens, so lines received early wait in the
            // channel.
            Task.Factory.StartNew<Task>(MessageQueue, TaskCreationOptions.LongRunning);
            State = ConnectionState.Connecting;
        }
        catch (WebSocketException ex)
        {
            // Reports only the inner exception to subscribers.
            ErrorOccurred?.Invoke(this, ex.InnerException);
            return false;
        }
        finally
        {
            _semaphoreOpenClose.Release();
        }

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Close()
    {
        // Does nothing before the first connect or after _bot_OnClose has cleared _bot.
        if (_bot == null)
        {
            return;
        }

        try
        {
            // Any exception from closing or disposing is swallowed, so Close never throws.
            _bot.Close(CloseStatusCode.Normal, Module.s<string>(483202982));

            var bot = _bot;
            if (bot != null)
            {
                ((IDisposable)bot).Dispose();
            }
        }
        catch { }
    }

    private void _bot_OnOpen(object sender, EventArgs e)
    {
        // Starts the idle timer so PingPong does not ping as soon as it starts.
        _lastMessageReceived = UtcNow;
        Task.Run(PingPong);
        RaiseConnectionOpened();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void _bot_OnClose(object sender, CloseEventArgs e)
    {
        // Completing the writer lets MessageQueue drain what is left and then exit. It also means
        // QueueMessage on this channel no longer adds anything.
        _chatClientQueue.Writer.Complete();

        _bot.OnOpen -= _bot_OnOpen;
        _bot.OnClose -= _bot_OnClose;
        _bot.OnError -= OnBotOnOnError;
        _bot.OnMessage -= _bot_OnMessage;
        // Clearing _bot is what allows ConnectAsync to create a fresh socket.
        _bot = null;

        Log.Debug(Module.Resolve<string>(1993181605) + Username + Module.ResolveKeyed<string>(-299374270));
        // A clean close is reported as NormalClosure and any other close as InternalServerError.
        Chat_OnWebsocketClosed(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnBotOnOnError(object sender, ErrorEventArgs e)
    {
        Log.Error(e.Exception,
            Module.Resolve<string>(1993181605) + Username + Module.o<string>(1990045383) +
            (e.Exception?.Message ?? e.Message) + Module.ResolveKeyed<string>(-795056359));
        Chat_OnError(e.Exception);
    }

    private void _bot_OnMessage(object sender, MessageEventArgs e)
    {
        var msg = string.Empty;
        if (e.IsText)
        {
            msg = e.Data;
        }
        else if (e.IsBinary)
        {
            var raw = e.RawData;
            msg = Encoding.UTF8.GetString(raw);
        }

        // One frame can hold several lines. The separator is Environment.NewLine, which is "\r\n"
        // on Windows and "\n" on Unix. Example: "a\r\nb\r\n" becomes "a" and "b" on Windows.
        var splitted = msg.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        for (var i = 0; i < splitted.Length; i++)
        {
            var m = splitted[i];
            if (m.Length > 0)
            {
                // TimedMessage stamps each line with its arrival time, which ProcessMessage later
                // uses to measure queue delay.
                _chatClientQueue.Writer.TryWrite(new TimedMessage(m));
            }
        }

        _lastMessageReceived = UtcNow;
    }

    public async Task SendRawAsync(string message)
    {
        if (!IsConnected)
        {
            Log.Error(Module.ResolveKeyed<string>(253105777) + Username + Module.Resolve<string>(-1322456677) + message, message);
            return;
        }

        // Logs every outgoing message at Verbose level except those that start with a resolved
        // prefix.
        if (ReconnectEnabled && !message.StartsWith(Module.ResolveOffset<string>(258734883), StringComparison.OrdinalIgnoreCase))
        {
            Log.Verbose(Module.ResolveKeyed<string>(253105777) + Username + Module.o<string>(-2024962058) + message);
        }

        await _semaphoreWebsocket.WaitAsync();
        try
        {
            try
            {
                _bot.Send(message);
            }
            catch (Exception ex)
            {
                Log.Debug(Module.ResolveKeyed<string>(253105777) + Username + Module.o<string>(-828156445) + ex.Message);
                Chat_OnError(ex);
            }
        }
        finally
        {
            // MessageSent is raised in finally, so subscribers hear about the message even when
            // Send threw and ErrorOccurred was raised.
            Chat_OnMessageSent(message);
            _semaphoreWebsocket.Release();
        }
    }

    public async Task SendMessageAsync(string message)
    {
        if (!IsConnected)
        {
            Log.Error(Module.s<string>(-922046907) + Username + Module.s<string>(-1160885893) + message, message);
            return;
        }

        // Works the same way as SendRawAsync, including raising MessageSent after a failed send.
        if (ReconnectEnabled && !message.StartsWith(Module.ResolveKeyed<string>(-1449855158), StringComparison.OrdinalIgnoreCase))
        {
            Log.Verbose(Module.ResolveOffset<string>(-874757626) + Username + Module.o<string>(-2024962058) + message);
        }

        await _semaphoreWebsocket.WaitAsync();
        try
        {
            try
            {
                _bot.Send(message);
            }
            catch (Exception ex)
            {
                Log.Debug(Module.o<string>(-1871880699) + Username + Module.ResolveKeyed<string>(55316999) + ex.Message);
                Chat_OnError(ex);
            }
        }
        finally
        {
            Chat_OnMessageSent(message);
            _semaphoreWebsocket.Release();
        }
    }

    /// <summary>
    /// Puts the text into the inbound channel, so it is parsed and dispatched as if it had been
    /// received. It needs ConnectAsync first, because the channel is created there.
    /// </summary>
    public void QueueMessage(string message)
    {
        _chatClientQueue.Writer.TryWrite(new TimedMessage(message));
    }

    private async Task MessageQueue()
    {
        // Ends when _bot_OnClose completes the writer and the channel is empty. Lines are handled
        // one at a time, in the order they arrived.
        while (await _chatClientQueue.Reader.WaitToReadAsync(CancellationToken.None))
        {
            while (_chatClientQueue.Reader.TryRead(out var item))
            {
                await ProcessMessage(item);
            }
        }
    }

    private async Task ProcessMessage(TimedMessage message)
    {
        var stopWatch = Stopwatch.StartNew();
        // Timing mode uses startTime, taken before parsing, as the moment processing began.
        var startTime = UtcNow;

        var parsed = new EmoteBadgeParser(AutoReconnect, ChatModules, _cheermotes, _chatBadges);
        parsed._OAInMOllmIZT32mB6HwDSK5rigH = message.Timestamp;
        parsed.ParseMessageTags(message.Text);
        stopWatch.Stop();

        if (ReconnectEnabled)
        {
            var now = UtcNow;
            // Example: a line queued at T and processed at T+40ms gives a queueTime of 40 ms.
            var queueTime = now - message.Timestamp;
            var timing = string.Format(Module.Resolve<string>(874788204), queueTime.TotalMilliseconds);

            // UpdatedAt from the parsed tags is used only when parsing set it. The three extra
            // spans measure from that time to enqueue, to processing start and to now.
            if (parsed.UpdatedAt != default(DateTime))
            {
                var serverToQueue = message.Timestamp - parsed.UpdatedAt;
                var serverToStart = startTime - parsed.UpdatedAt;
                var serverToNow = now - parsed.UpdatedAt;
                timing = string.Format(Module.ResolveKeyed<string>(669229511), timing, serverToQueue.TotalMilliseconds,
                    serverToStart.TotalMilliseconds, serverToNow.TotalMilliseconds);
            }

            Log.Verbose(string.Format(Module.o<string>(-895820999), Username, stopWatch.Elapsed.TotalMilliseconds, timing,
                message.Text));
        }

        // Every line raises MessageReceived before dispatch, including the ones handled here and
        // never passed to HandleMessage.
        Chat_OnMessageReceived(message.Text);

        // Dispatches on the parsed Nickname against three resolved strings. The first sends a
        // reply, the second completes the pending PingAsync wait, and the third closes the socket.
        // Anything else goes to HandleMessage.
        var command = parsed.Nickname;
        if (command == Module.o<string>(1497790227))
        {
            await SendMessageAsync(Module.ResolveKeyed<string>(-1056491821));
        }
        else if (command == Module.Resolve<string>(-1497456169))
        {
            // The null-conditional call does nothing when no ping is waiting.
            _pongCompletion?.SetResult(true);
        }
        else if (command == Module.ResolveOffset<string>(933168174))
        {
            Log.Debug(Module.ResolveKeyed<string>(253105777) + Username + Module.ResolveOffset<string>(-79981466));
            Close();
        }
        else
        {
            HandleMessage(parsed);
        }
    }

    #region event handler

    private void Chat_OnMessageReceived(string message)
    {
        MessageReceived?.Invoke(this, message);
    }

    public void RaiseConnectionOpened()
    {
        ConnectionOpened?.Invoke(this, EventArgs.Empty);
    }

    public void MarkConnected()
    {
        State = ConnectionState.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    private void Chat_OnWebsocketClosed(WebSocketCloseStatus status)
    {
        // Resets IsRunning and State together on every socket close.
        IsRunning = false;
        State = ConnectionState.Disconnected;

        Disconnected?.Invoke(this, status);
    }

    private void Chat_OnError(Exception ex)
    {
        ErrorOccurred?.Invoke(this, ex);
    }

    private void Chat_OnMessageSent(string message)
    {
        MessageSent?.Invoke(this, message);
    }

    #endregion

    internal struct TimedMessage
    {
        public DateTime Timestamp;
        public string Text;

        public TimedMessage(string text)
        {
            // The timestamp is taken at construction, which is when the line was queued, not when
            // it is processed.
            Timestamp = UtcNow;
            Text = text;
        }
    }
}
