/*
 * Maintains one WebSocket IRC connection to Twitch chat for a channel, and subclasses act on the
 * parsed messages through ProcessCommand. ConnectAsync builds a fresh socket and an unbounded
 * single-reader queue, and starts ReadQueueAsync as the queue's only consumer. Incoming frames are
 * split into lines, stamped and queued by PipeOnMessage, then parsed one at a time by
 * HandleTwitchMessage. That method answers PING, completes pending PONG waits, disconnects on
 * RECONNECT and hands everything else to the subclass. Once the socket opens, a ping loop checks
 * liveness every five seconds. Closing the socket completes the queue, detaches handlers and
 * raises Disconnected.
 */
using Serilog;
using Serilog.Core;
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
using Twitch.Common.Models.Api;
using WebSocketSharp;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public abstract class TwitchIrcClient
{
    private const string WbURL = "wss://irc-ws.chat.twitch.tv:443";

    protected ChatOptions options;
    protected readonly string channel;

    /// <summary>
    /// Exposed as IsActive; only subclasses set it, and RaiseDisconnected clears it.
    /// </summary>
    private bool _ready;

    public event EventHandler<string> MessageReceived;

    public event EventHandler<string> MessageSent;

    public event EventHandler Connected;

    public event EventHandler Joined;

    public event EventHandler<WebSocketCloseStatus> Disconnected;

    public event EventHandler<Exception> Failed;

    protected abstract void ProcessCommand(ViewerProfile command);

    protected static ILogger Log
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => Serilog.Log.ForContext(Constants.SourceContextPropertyName, nameof(TwitchIrcClient), false);
    }

    public bool IsConnected => _pipe?.IsAlive ?? false;

    public bool IsActive
    {
        get => _ready;
        protected set => _ready = value;
    }

    public bool CheermotesEnabled
    { get => _textCheerCheermotes; set => _textCheerCheermotes = value; }

    /// <summary>
    /// ToList builds a new list on each call, so callers get a snapshot rather than the live map
    /// values.
    /// </summary>
    public List<Cheermote> Cheermotes => cheermoteMap?.Values.ToList() ?? new List<Cheermote>();

    public bool BadgesEnabled
    { get => _badgesEnabled; set => _badgesEnabled = value; }

    private readonly SemaphoreSlim _sendSemaphore = new SemaphoreSlim(1);

    public ConnectionState State = ConnectionState.Disconnected;

    protected readonly List<IEmoteResolver> handlers = new List<IEmoteResolver>();

    private bool _textCheerCheermotes = true;

    /// <summary>
    /// Cheermote lookups ignore case, so "Cheer" and "cheer" hit the same entry.
    /// </summary>
    protected Dictionary<string, Cheermote> cheermoteMap = new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase);

    protected readonly Dictionary<string, TwitchApiBadge>
        badgeMap = new Dictionary<string, TwitchApiBadge>();

    private bool _badgesEnabled = true;
    private readonly SemaphoreSlim _nameSemaphore = new SemaphoreSlim(1);

    private WebSocket _pipe;
    private Channel<IRCMessage> _ircChannel;
    private CancellationTokenSource _channelCancelationToken;
    /// <summary>
    /// Pending ping wait, set by PingAsync and completed when HandleTwitchMessage sees a PONG; null
    /// when no ping is awaited.
    /// </summary>
    private TaskCompletionSource<bool> _tcs;
    /// <summary>
    /// Time of the last successful periodic ping; it starts at default(DateTime), so the first pass
    /// of the ping loop after its initial delay always pings.
    /// </summary>
    private DateTime _lastMessageIntervalTime;
    /// <summary>
    /// Updated on socket open and on every received frame; the ping loop uses it to detect 30
    /// seconds of silence.
    /// </summary>
    private DateTime _lastMessageTime;

    protected TwitchIrcClient(string channel)
    {
        this.channel = channel;

        // Every loaded class assignable to IEmoteResolver is created through
        // Activator.CreateInstance, so each one needs a public parameterless constructor or
        // construction fails.
        foreach (var type in AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(assembly => assembly.GetTypes())
            .Where(myType => typeof(IEmoteResolver).IsAssignableFrom(myType) &&
                             myType.IsClass))
            handlers.Add((IEmoteResolver) Activator.CreateInstance(type));
    }

    private async Task<bool> PingAsync()
    {
        // With no live socket there is nothing to probe, so this counts as success and the caller
        // does not disconnect.
        if (!IsConnected)
            return true;

        _tcs = new TaskCompletionSource<bool>();
        // _tcs must be set before the PING goes out so a fast PONG finds it waiting.
        await SendMessageAsync("PING :tmi.twitch.tv");

        var timeout = new CancellationTokenSource();
        try
        {
            var pong = _tcs.Task;
            // Races the PONG against a 5000 ms delay; if the delay finishes first the ping fails
            // and _tcs stays set.
            var completed = await Task.WhenAny(pong, Task.Delay(5000, timeout.Token));

            if (completed != pong)
            {
                Log.Debug($"[{channel}] PING timed out");
                return false;
            }

            if (BadgesEnabled)
                Log.Verbose($"[{channel}] PONG received");

            timeout.Cancel();
            _tcs = null;
        }
        finally
        {
            timeout?.Dispose();
        }

        return true;
    }

    private async Task PingLoopAsync()
    {
        while (true)
        {
            // The token is read on each pass because ConnectAsync replaces the source on every
            // connect.
            var token = _channelCancelationToken.Token;

            // PingAsync only runs when nothing has arrived for over 30 seconds; with recent
            // traffic the short-circuit skips it.
            if (Clock.Now() > _lastMessageTime.AddSeconds(30d) && !await PingAsync())
            {
                Disconnect();
                return;
            }

            try
            {
                await Task.Delay(5000, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            // Ends the loop once the socket is closed or nulled, so a loop started for an old
            // socket does not keep pinging.
            if (_pipe == null || !_pipe.IsAlive || token.IsCancellationRequested)
                return;

            // Sends a ping every five minutes even while traffic keeps flowing, and restarts the
            // interval only after a PONG arrives.
            if (Clock.Now() > _lastMessageIntervalTime.AddMinutes(5d))
            {
                if (await PingAsync())
                {
                    _lastMessageIntervalTime = Clock.Now();
                }
                else
                {
                    Disconnect();
                    return;
                }
            }
        }
    }

    public async Task<bool> ConnectAsync()
    {
        // Serializes connect attempts so two callers cannot build competing sockets and queues.
        await _nameSemaphore.WaitAsync();
        try
        {
            try
            {
                if (IsConnected) return true;

                // A socket still connecting from an earlier attempt is detached and closed so it
                // cannot touch the new socket or queue.
                if (_pipe != null)
                {
                    _pipe.OnOpen -= PipeOnOnOpen;
                    _pipe.OnClose -= PipeOnClosed;
                    _pipe.OnError -= PipeOnOnError;
                    _pipe.OnMessage -= PipeOnMessage;
                    _ircChannel?.Writer.TryComplete();
                    Disconnect();
                }

                Log.Debug($"[{channel}] Connecting");

                // A new token source, queue and reader are made on each connect; the old reader
                // exits once its own queue is completed.
                _channelCancelationToken = new CancellationTokenSource();

                _ircChannel = Channel.CreateUnbounded<IRCMessage>(new UnboundedChannelOptions
                {
                    SingleReader = true
                });

                // The reader task is not awaited; it runs until this queue's writer completes.
                Task.Factory.StartNew(ReadQueueAsync, TaskCreationOptions.LongRunning);

                _pipe = new WebSocket(WbURL);
                _pipe.OnOpen += PipeOnOnOpen;
                _pipe.OnClose += PipeOnClosed;
                _pipe.OnError += PipeOnOnError;
                _pipe.OnMessage += PipeOnMessage;

                // The connect does not block. True here only means the attempt started, and
                // success is reported later through the Connected event.
                _pipe.ConnectAsync();

                State = ConnectionState.Connecting;
            }
            catch (WebSocketException ex)
            {
                // Only socket errors wrapping a WebException are reported through Failed with a
                // false result; any other socket error is rethrown to the caller.
                var wse = ex.InnerException as WebException;

                if (wse == null)
                    throw;

                Failed?.Invoke(this, ex.InnerException);
                return false;
            }
        }
        finally
        {
            _nameSemaphore.Release();
        }

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Disconnect()
    {
        // Errors from closing or disposing are swallowed. The _pipe field is not cleared here;
        // PipeOnClosed does that when the close event fires.
        if (_pipe != null)
            try
            {
                _pipe.Close(CloseStatusCode.Normal, "Disconnecting");
                (_pipe as IDisposable)?.Dispose();
            }
            catch
            {
            }
    }

    private void PipeOnOnOpen(object arg1, EventArgs arg2)
    {
        _lastMessageTime = Clock.Now();

        // The ping loop starts only after the socket opens, so it never probes a socket that is
        // still connecting.
        Task.Run(PingLoopAsync);

        RaiseConnected();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PipeOnClosed(object sender, CloseEventArgs e)
    {
        // Completing the writer lets ReadQueueAsync drain the remaining lines and then return.
        _ircChannel.Writer.Complete();

        Log.Debug($"[{channel}][CLOSED] Websocket Close.");

        _pipe.OnOpen -= PipeOnOnOpen;
        _pipe.OnClose -= PipeOnClosed;
        _pipe.OnError -= PipeOnOnError;
        _pipe.OnMessage -= PipeOnMessage;
        _pipe = null;

        // A clean close maps to NormalClosure; any other close is reported as InternalServerError.
        RaiseDisconnected(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PipeOnOnError(object sender, ErrorEventArgs e)
    {
        Log.Error(e.Exception, $"[{channel}] {e.Exception?.Message ?? e.Message}");

        RaiseFailed(e.Exception);
    }

    private void PipeOnMessage(object sender, MessageEventArgs e)
    {
        var msg = string.Empty;

        // Frames that are neither text nor binary leave msg empty, and nothing gets queued.
        if (e.IsText)
            msg = e.Data;
        else if (e.IsBinary)
            msg = Encoding.UTF8.GetString(e.RawData);

        _lastMessageTime = Clock.Now();

        // One frame can hold several IRC lines. Splitting on Environment.NewLine and dropping
        // empty entries turns each line into its own queue item, stamped with its queue time.
        var tagMatch = msg.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);

        foreach (var message in tagMatch)
        {
            if (message.Length > 0)
                _ircChannel.Writer.TryWrite(new IRCMessage(message));
        }
    }

    public async Task SendMessageAsync(string text)
    {
        if (!IsConnected)
        {
            // When no live socket exists the text is only logged; nothing is sent and MessageSent
            // is not raised.
            Log.Error<string>($"[{channel}] Not connected, message dropped: {text}", text);
            return;
        }

        // Lines starting with PASS are never logged, so the login secret stays out of the logs.
        // Verbose send logging is gated on BadgesEnabled.
        if (!text.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) && BadgesEnabled)
            Log.Verbose($"[{channel}] > {text}");

        // Sends are serialized so the ping loop, PONG replies and callers do not interleave frames
        // on the socket.
        await _sendSemaphore.WaitAsync();
        try
        {
            try
            {
                _pipe.Send(text);
            }
            catch (Exception ex)
            {
                Log.Debug($"[{channel}][SendMessage] {ex.Message}");
                RaiseFailed(ex);
            }
        }
        finally
        {
            // MessageSent fires from finally, so it is raised even when Send threw and Failed was
            // already raised.
            RaiseMessageSent(text);
            _sendSemaphore.Release();
        }
    }

    /// <summary>
    /// Same as SendMessageAsync, except the log prefix is "&gt;&gt;" and HandleTwitchMessage uses
    /// this path for PONG replies.
    /// </summary>
    public async Task SendRawAsync(string text)
    {
        if (!IsConnected)
        {
            Log.Error<string>($"[{channel}] Not connected, message dropped: {text}", text);
            return;
        }

        if (!text.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) && BadgesEnabled)
            Log.Verbose($"[{channel}] >> {text}");

        await _sendSemaphore.WaitAsync();
        try
        {
            try
            {
                _pipe.Send(text);
            }
            catch (Exception ex)
            {
                Log.Debug($"[{channel}][SendRaw] {ex.Message}");
                RaiseFailed(ex);
            }
        }
        finally
        {
            RaiseMessageSent(text);
            _sendSemaphore.Release();
        }
    }

    /// <summary>
    /// Injects a line into the incoming queue as if the server had sent it. The queue exists only
    /// after ConnectAsync has run, and writes after a close are silently refused.
    /// </summary>
    public void Enqueue(string text)
    {
        _ircChannel.Writer.TryWrite(new IRCMessage(text));
    }

    private async Task ReadQueueAsync()
    {
        var reader = _ircChannel.Reader;
        // Exits only when the writer is completed and every queued line has been read.
        while (await reader.WaitToReadAsync())
            while (reader.TryRead(out var item))
            {
                try
                {
                    await HandleTwitchMessage(item);
                }
                catch (Exception ex)
                {
                    // Failures are logged per message, so one bad line does not stop the reader.
                    Log.Error(ex, $"[{channel}] Failed to handle message");
                }
            }
    }

    private async Task HandleTwitchMessage(IRCMessage message)
    {
        var stopWatch = Stopwatch.StartNew();

        // A new parser is built for each line, but it shares the resolver list and the cheermote
        // and badge maps with every other message.
        var parser = new ChatMessageParser(CheermotesEnabled, handlers, cheermoteMap, badgeMap);
        parser.ApplyChange(message.Text);

        var parsedAt = Clock.Now();

        parser.CreatedAt = message.Timestamp;
        // This is the gap between the queue timestamp and the parser's UpdatedAt. It is only shown
        // when UpdatedAt was set, because a default value would make the number meaningless.
        var serverDelay = message.Timestamp - parser.UpdatedAt;

        stopWatch.Stop();

        if (BadgesEnabled)
        {
            var handledAt = Clock.Now();
            var parseDelay = parsedAt - parser.UpdatedAt;
            var handleDelay = handledAt - parser.UpdatedAt;
            var queueDelay = handledAt - message.Timestamp;

            // Queue delay is the time from queueing to handling. For example, a line queued at
            // 10:00:00.000 and handled at 10:00:00.040 yields "40ms".
            var timing = string.Format("{0}ms", queueDelay.TotalMilliseconds);
            if (parser.UpdatedAt != default(DateTime))
                timing = string.Format("{0} (server {1}ms, parsed {2}ms, handled {3}ms)", timing,
                    serverDelay.TotalMilliseconds, parseDelay.TotalMilliseconds, handleDelay.TotalMilliseconds);

            Log.Verbose(string.Format("[{0}] {1}ms {2}\n\t {3}", channel, stopWatch.Elapsed.TotalMilliseconds,
                timing, message.Text));
        }

        // Subscribers see every raw line before it is dispatched, including PING and PONG.
        RaiseMessageReceived(message.Text);

        // Dispatch keys on the ChannelName value produced by the parser.
        var command = parser.ChannelName;
        if (command == "PING")
        {
            await SendRawAsync("PONG :tmi.twitch.tv");
        }
        else if (command == "PONG")
        {
            // A PONG with no pending ping is only logged.
            if (_tcs != null)
                _tcs.SetResult(true);
            else
                Log.Debug($"[{channel}] Unexpected PONG");
        }
        else if (command == "RECONNECT")
        {
            // A server RECONNECT only closes the socket; any reconnect is left to whoever handles
            // Disconnected.
            Disconnect();
        }
        else
        {
            ProcessCommand(parser);
        }
    }

    private void RaiseMessageReceived(string text)
    {
        MessageReceived?.Invoke(this, text);
    }

    public void RaiseJoined()
    {
        Joined?.Invoke(this, EventArgs.Empty);
    }

    public void RaiseConnected()
    {
        // Subclasses can call this directly as well as through the socket open handler.
        State = ConnectionState.Connected;

        Connected?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseDisconnected(WebSocketCloseStatus status)
    {
        // A disconnect always clears IsActive, so subclasses must set it again after reconnecting.
        IsActive = false;
        State = ConnectionState.Disconnected;

        Disconnected?.Invoke(this, status);
    }

    private void RaiseFailed(Exception exception)
    {
        Failed?.Invoke(this, exception);
    }

    private void RaiseMessageSent(string text)
    {
        MessageSent?.Invoke(this, text);
    }

    internal struct IRCMessage
    {
        public DateTime Timestamp;
        public string Text;

        /// <summary>
        /// The timestamp records when the line was queued, not when it was handled;
        /// HandleTwitchMessage measures queue delay from it.
        /// </summary>
        public IRCMessage(string b)
        {
            Timestamp = Clock.Now();
            Text = b;
        }
    }
}
