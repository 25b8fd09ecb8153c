/*
 * Keeps one WebSocket connection to the Twitch IRC endpoint for a user and splits each incoming
 * frame into lines on a queue. A single consumer task reads the lines in order, parses them, and
 * either answers them itself or passes them to the subclass. ConnectAsync builds a fresh channel,
 * cancellation source and socket, then starts the consumer, ProcessQueueAsync. Socket_OnOpen
 * starts MonitorConnectionAsync, which probes the link through CheckConnectionAsync and calls
 * Disconnect if no reply comes within 5000 ms; ProcessMessageAsync delivers that reply by
 * completing the shared _responseCompletion. Socket_OnClose completes the channel, which ends the
 * consumer, detaches the handlers and raises Disconnected.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using WebSocketSharp;
using ErrorEventArgs = WebSocketSharp.ErrorEventArgs;
using WebSocket = WebSocketSharp.WebSocket;
using WebSocketException = WebSocketSharp.WebSocketException;

/// <summary>
/// Subclasses supply HandleMessage and must call OnConnected themselves, because nothing in this
/// class moves State to Connected.
/// </summary>
public abstract class TwitchChatClientBase
{
    private const string ServerUrl = "wss://irc-ws.chat.twitch.tv:443";

    protected ClientOptions Options;

    protected readonly string Username;

    /// <summary>
    /// Replaced on each connect and set to null by Socket_OnClose, so code that reads it more than
    /// once should copy it to a local first, as IsConnected does.
    /// </summary>
    private WebSocket _socket;

    /// <summary>
    /// Recreated on each ConnectAsync and null before the first one, so EnqueueMessage and
    /// Socket_OnMessage need a prior ConnectAsync; ProcessQueueAsync is its only reader.
    /// </summary>
    private Channel<TimestampedMessage> _messageQueue;

    private CancellationTokenSource _cancellationSource;

    /// <summary>
    /// Non-null only while a probe from CheckConnectionAsync waits; ProcessMessageAsync completes
    /// it when the reply is parsed.
    /// </summary>
    private TaskCompletionSource<bool> _responseCompletion;

    /// <summary>
    /// Only set after a successful five-minute probe; it starts at default(DateTime), so the first
    /// pass of MonitorConnectionAsync always probes at once.
    /// </summary>
    private DateTime _lastCheck;

    /// <summary>
    /// Set when the socket opens and on every received frame, whatever its content.
    /// </summary>
    private DateTime _lastActivity;

    /// <summary>
    /// Shared by SendAsync and SendCommandAsync so only one Send runs on the socket at a time.
    /// </summary>
    private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1);

    public _dA8LeJ2Cze2hLgTijEUeIIeypYE State = _dA8LeJ2Cze2hLgTijEUeIIeypYE.Disconnected;

    protected readonly List<IEmoteService> Plugins = new List<IEmoteService>();

    private bool _cheermotesEnabled = true;

    /// <summary>
    /// Lookups ignore case, so "Cheer" and "cheer" find the same entry; subclasses may replace it,
    /// including with null.
    /// </summary>
    protected Dictionary<string, Cheermote> CheermotesByPrefix = new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase);

    protected readonly Dictionary<string, TwitchApiBadge> Badges = new Dictionary<string, TwitchApiBadge>();

    private bool _isSendEnabled = true;

    private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1);

    /// <summary>
    /// Called on the queue consumer, one message at a time in arrival order, for every line that
    /// the command checks in ProcessMessageAsync do not take.
    /// </summary>
    protected abstract void HandleMessage(IrcMessage message);

    /// <summary>
    /// Builds a new contextual logger on each access rather than caching one.
    /// </summary>
    protected static ILogger Logger
    {
        get
        {
            return Log.ForContext("", "", false);
        }
    }

    /// <summary>
    /// Searches only the assemblies loaded when the constructor runs, so plugin types in assemblies
    /// loaded later are never found.
    /// </summary>
    protected TwitchChatClientBase(string username)
    {
        Type pluginType = typeof(IEmoteService);
        this.Username = username;
        IEnumerable<Type> pluginTypes = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(assembly => assembly.GetTypes())
            .Where(type => pluginType.IsAssignableFrom(type) && type.IsClass && !type.IsAbstract);
        foreach (Type type in pluginTypes)
        {
            // Each concrete IEmoteService class needs a public parameterless constructor,
            // otherwise Activator.CreateInstance throws and construction fails.
            this.Plugins.Add((IEmoteService)Activator.CreateInstance(type));
        }
    }

    /// <summary>
    /// Returns true when not connected, so the monitor does not disconnect a socket that is already
    /// gone. Example: a reply parsed after 1200 ms wins the WhenAny, the delay is cancelled, the
    /// field is cleared and true is returned; with no reply by 5000 ms it returns false.
    /// </summary>
    private async Task<bool> CheckConnectionAsync()
    {
        if (!this.IsConnected)
        {
            return true;
        }
        // Created before the send, so a quick reply parsed on the queue task finds a source to
        // complete.
        this._responseCompletion = new TaskCompletionSource<bool>();
        await this.SendAsync("");
        using (CancellationTokenSource timeoutSource = new CancellationTokenSource())
        {
            if (this.IsSendEnabled)
            {
                Logger.Verbose(this.Username);
            }
            Task<bool> responseTask = this._responseCompletion.Task;
            Task completed = await Task.WhenAny(responseTask, Task.Delay(5000, timeoutSource.Token));
            if (completed != responseTask)
            {
                Logger.Debug("[IRC] Connecting opening timed out (" + this.Username + "); closing");
                return false;
            }
            // Cancels the pending 5000 ms delay so its timer does not keep running after the
            // reply.
            timeoutSource.Cancel();
            this._responseCompletion = null;
        }
        return true;
    }

    /// <summary>
    /// Wakes every 5000 ms while the socket is alive. Five minutes since _lastCheck forces a probe;
    /// failing that, 30 seconds with no frame forces one. Example: last frame 40 s ago, last check
    /// 2 min ago, so the second branch probes, and the reply frame itself refreshes _lastActivity.
    /// </summary>
    private async Task MonitorConnectionAsync()
    {
        CancellationToken token = this._cancellationSource.Token;
        while (this._socket != null && this._socket.IsAlive && !token.IsCancellationRequested)
        {
            if (SystemClock._vFabePMJXQfrUR84qtVHxS3dRxV() > this._lastCheck.AddMinutes(5.0))
            {
                if (!await this.CheckConnectionAsync())
                {
                    this.Disconnect();
                    return;
                }
                this._lastCheck = SystemClock._vFabePMJXQfrUR84qtVHxS3dRxV();
            }
            else if (SystemClock._vFabePMJXQfrUR84qtVHxS3dRxV() > this._lastActivity.AddSeconds(30.0))
            {
                if (!await this.CheckConnectionAsync())
                {
                    this.Disconnect();
                    return;
                }
            }
            try
            {
                // Cancelling the token ends the loop quietly through the catch below.
                await Task.Delay(5000, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                return;
            }
        }
    }

    /// <summary>
    /// A true result means the connection has started, not that it is open; Opened reports the
    /// open. False comes only from a WebSocketException that wraps a WebException, after
    /// ErrorOccurred is raised, and any other WebSocketException is rethrown.
    /// </summary>
    public async Task<bool> ConnectAsync()
    {
        // The lock serialises connect attempts so two callers cannot each build a socket and
        // queue; the second one sees a live or still-opening socket and returns true.
        await this._connectLock.WaitAsync();
        try
        {
            if (this.IsConnected || (this._socket != null && this.State == _dA8LeJ2Cze2hLgTijEUeIIeypYE.Connecting))
            {
                return true;
            }
            Logger.Debug("[IRC] Connecting (" + this.Username + "): wss://irc-ws.chat.twitch.tv:443");
            this.State = _dA8LeJ2Cze2hLgTijEUeIIeypYE.Connecting;
            // A new channel is needed because Socket_OnClose completes the previous one, and a
            // completed writer accepts no more items.
            this._messageQueue = Channel.CreateUnbounded<TimestampedMessage>(new UnboundedChannelOptions
            {
                SingleReader = true
            });
            this._cancellationSource = new CancellationTokenSource();
            this._socket = new WebSocket(ServerUrl, Array.Empty<string>());
            this._socket.OnOpen += this.Socket_OnOpen;
            this._socket.OnClose += this.Socket_OnClose;
            this._socket.OnError += this.Socket_OnError;
            this._socket.OnMessage += this.Socket_OnMessage;
            // WebSocketSharp's ConnectAsync returns at once; its outcome arrives through the
            // OnOpen, OnError and OnClose handlers attached above.
            this._socket.ConnectAsync();
            // Started per connection; it ends on its own once Socket_OnClose completes this
            // connection's channel.
            Task.Factory.StartNew(new Func<Task>(this.ProcessQueueAsync), TaskCreationOptions.LongRunning);
        }
        catch (WebSocketException exception)
        {
            WebException webException = exception.InnerException as WebException;
            if (webException == null)
            {
                throw;
            }
            EventHandler<Exception> errorHandler = this.ErrorOccurred;
            if (errorHandler != null)
            {
                errorHandler(this, exception.InnerException);
            }
            return false;
        }
        finally
        {
            this._connectLock.Release();
        }
        return true;
    }

    /// <summary>
    /// Closes and disposes the socket but leaves state cleanup to Socket_OnClose; exceptions from
    /// either call are swallowed.
    /// </summary>
    public void Disconnect()
    {
        if (this._socket != null)
        {
            try
            {
                this._socket.Close(CloseStatusCode.Normal, "REEEEEEEE");
                ((IDisposable)this._socket)?.Dispose();
            }
            catch
            {
                // ignored
            }
        }
    }

    public bool IsConnected
    {
        get
        {
            WebSocket socket = this._socket;
            return socket != null && socket.IsAlive;
        }
    }

    /// <summary>
    /// Each open starts its own monitor, which reads the cancellation source created by the
    /// ConnectAsync that made this socket.
    /// </summary>
    private void Socket_OnOpen(object sender, EventArgs e)
    {
        this._lastActivity = SystemClock._vFabePMJXQfrUR84qtVHxS3dRxV();
        Task.Run(() => this.MonitorConnectionAsync());
        this.OnOpened();
    }

    /// <summary>
    /// Completing the writer lets ProcessQueueAsync finish the lines already queued and then exit.
    /// </summary>
    private void Socket_OnClose(object sender, CloseEventArgs e)
    {
        this._messageQueue.Writer.Complete(null);
        this._socket.OnOpen -= this.Socket_OnOpen;
        this._socket.OnClose -= this.Socket_OnClose;
        this._socket.OnError -= this.Socket_OnError;
        this._socket.OnMessage -= this.Socket_OnMessage;
        this._socket = null;
        Logger.Debug("Disconnected (" + this.Username + ")");
        // A clean close is reported as NormalClosure and any other close as InternalServerError.
        this.RaiseDisconnected(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    private void Socket_OnError(object sender, ErrorEventArgs e)
    {
        Logger.Error(e.Exception, "[IRC] Error (" + this.Username + "): " + (e.Exception?.Message ?? e.Message));
        this.RaiseErrorOccurred(e.Exception);
    }

    /// <summary>
    /// One frame can hold several lines. With Environment.NewLine as "\r\n", the frame "A\r\nB\r\n"
    /// yields two queued lines, "A" and "B". A frame that is neither text nor binary queues nothing
    /// but still refreshes _lastActivity.
    /// </summary>
    private void Socket_OnMessage(object sender, MessageEventArgs e)
    {
        string data = string.Empty;
        if (e.IsText)
        {
            data = e.Data;
        }
        else if (e.IsBinary)
        {
            data = Encoding.UTF8.GetString(e.RawData);
        }
        this._lastActivity = SystemClock._vFabePMJXQfrUR84qtVHxS3dRxV();
        string[] lines = data.Split(new string[]
        {
            Environment.NewLine
        }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            string text = lines[i];
            if (text.Length > 0)
            {
                this._messageQueue.Writer.TryWrite(new TimestampedMessage(text));
            }
        }
    }

    /// <summary>
    /// When not connected it logs and returns without throwing. MessageSent is raised in the
    /// finally, so it fires even when Send threw.
    /// </summary>
    public async Task SendAsync(string message)
    {
        if (this.IsConnected)
        {
            // JOIN lines are never written to the verbose log; other lines are written only while
            // IsSendEnabled is set.
            if (!message.StartsWith("JOIN ", StringComparison.OrdinalIgnoreCase) && this.IsSendEnabled)
            {
                Logger.Verbose(this.Username + message);
            }
            await this._sendLock.WaitAsync();
            try
            {
                try
                {
                    this._socket.Send(message);
                }
                catch (Exception ex)
                {
                    Logger.Debug(this.Username + ": Unable to send data (" + ex.Message + ")");
                    this.RaiseErrorOccurred(ex);
                }
            }
            finally
            {
                this.RaiseMessageSent(message);
                this._sendLock.Release();
            }
        }
        else
        {
            Logger.Error<string>("[IRC] Not connected, unable to send: " + this.Username + ": " + message, message);
        }
    }

    /// <summary>
    /// Same path as SendAsync; ProcessMessageAsync uses it to answer the server.
    /// </summary>
    public async Task SendCommandAsync(string command)
    {
        if (this.IsConnected)
        {
            if (!command.StartsWith("JOIN ", StringComparison.OrdinalIgnoreCase) && this.IsSendEnabled)
            {
                Logger.Verbose(this.Username + command);
            }
            await this._sendLock.WaitAsync();
            try
            {
                try
                {
                    this._socket.Send(command);
                }
                catch (Exception ex)
                {
                    Logger.Debug(this.Username + ": Unable to send data (" + ex.Message + ")");
                    this.RaiseErrorOccurred(ex);
                }
            }
            finally
            {
                this.RaiseMessageSent(command);
                this._sendLock.Release();
            }
        }
        else
        {
            Logger.Error<string>(this.Username + command, command);
        }
    }

    /// <summary>
    /// WaitToReadAsync returns false only once the writer is completed and the channel is empty.
    /// Awaiting each message keeps handling strictly sequential.
    /// </summary>
    private async Task ProcessQueueAsync()
    {
        while (await this._messageQueue.Reader.WaitToReadAsync(default(CancellationToken)))
        {
            while (this._messageQueue.Reader.TryRead(out TimestampedMessage item))
            {
                await this.ProcessMessageAsync(item);
            }
        }
    }

    /// <summary>
    /// Builds a new parser for each line from the current cheermote flag, plugins, cheermotes and
    /// badges, so changes to these apply to the next line parsed.
    /// </summary>
    private async Task ProcessMessageAsync(TimestampedMessage item)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        DateTime parseStarted = SystemClock._vFabePMJXQfrUR84qtVHxS3dRxV();
        BadgeEmoteParser message = new BadgeEmoteParser(this.CheermotesEnabled, this.Plugins, this.CheermotesByPrefix, this.Badges);
        message.ParseTags(item.Text);
        stopwatch.Stop();
        if (this.IsSendEnabled)
        {
            DateTime processed = SystemClock._vFabePMJXQfrUR84qtVHxS3dRxV();
            // item.Timestamp is taken when the line is queued. Example: queued at 10:00:00.100 and
            // processed at 10:00:00.130 gives 30 ms.
            TimeSpan queueTime = processed - item.Timestamp;
            string timing = string.Format("", queueTime.TotalMilliseconds);
            // The extra spans are computed only when the parser set this timestamp; each is
            // measured from it.
            if (message._3Ula7l6QINwDYFVUjDZG9kOFfX4 != default(DateTime))
            {
                message._vwC9foNuaYNHLx9pg6GTLQs4Ldn = item.Timestamp;
                TimeSpan received = item.Timestamp - message._3Ula7l6QINwDYFVUjDZG9kOFfX4;
                TimeSpan parsed = parseStarted - message._3Ula7l6QINwDYFVUjDZG9kOFfX4;
                TimeSpan handled = processed - message._3Ula7l6QINwDYFVUjDZG9kOFfX4;
                timing = string.Format("", new object[]
                {
                    timing,
                    received.TotalMilliseconds,
                    parsed.TotalMilliseconds,
                    handled.TotalMilliseconds
                });
            }
            Logger.Verbose(string.Format("", new object[]
            {
                this.Username,
                stopwatch.Elapsed.TotalMilliseconds,
                timing,
                item.Text
            }));
        }
        // Raised for every line, including those the branches below take for themselves.
        this.RaiseMessageReceived(item.Text);
        string command = message._fBwctc1BJ24TA65RwOSZxrVZyDS;
        if (command == "")
        {
            await this.SendCommandAsync("");
        }
        else if (command == "")
        {
            // Completes the probe that CheckConnectionAsync is waiting on; with no probe pending
            // it is only logged.
            if (this._responseCompletion != null)
            {
                this._responseCompletion.SetResult(true);
            }
            else
            {
                Logger.Debug(this.Username);
            }
        }
        else if (command == "")
        {
            this.Disconnect();
        }
        else
        {
            this.HandleMessage(message);
        }
    }

    /// <summary>
    /// Injects text as if the server had sent it, so it passes through the same parsing and
    /// dispatch.
    /// </summary>
    public void EnqueueMessage(string message)
    {
        this._messageQueue.Writer.TryWrite(new TimestampedMessage(message));
    }

    private void RaiseMessageReceived(string message)
    {
        EventHandler<string> eventHandler = this.MessageReceived;
        if (eventHandler != null)
        {
            eventHandler(this, message);
        }
    }

    public void OnOpened()
    {
        EventHandler eventHandler = this.Opened;
        if (eventHandler != null)
        {
            eventHandler(this, EventArgs.Empty);
        }
    }

    public void OnConnected()
    {
        this.State = _dA8LeJ2Cze2hLgTijEUeIIeypYE.Connected;
        EventHandler eventHandler = this.Connected;
        if (eventHandler != null)
        {
            eventHandler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// IsLoggedIn and State are reset before handlers run, so handlers already see the disconnected
    /// state.
    /// </summary>
    private void RaiseDisconnected(WebSocketCloseStatus status)
    {
        this.IsLoggedIn = false;
        this.State = _dA8LeJ2Cze2hLgTijEUeIIeypYE.Disconnected;
        EventHandler<WebSocketCloseStatus> eventHandler = this.Disconnected;
        if (eventHandler != null)
        {
            eventHandler(this, status);
        }
    }

    private void RaiseErrorOccurred(Exception exception)
    {
        EventHandler<Exception> eventHandler = this.ErrorOccurred;
        if (eventHandler != null)
        {
            eventHandler(this, exception);
        }
    }

    private void RaiseMessageSent(string message)
    {
        EventHandler<string> eventHandler = this.MessageSent;
        if (eventHandler != null)
        {
            eventHandler(this, message);
        }
    }

    public bool IsLoggedIn { get; protected set; }

    public event EventHandler<string> MessageReceived;

    public event EventHandler<string> MessageSent;

    public event EventHandler Connected;

    public event EventHandler Opened;

    public event EventHandler<WebSocketCloseStatus> Disconnected;

    public event EventHandler<Exception> ErrorOccurred;

    public bool CheermotesEnabled
    {
        get
        {
            return this._cheermotesEnabled;
        }
        set
        {
            this._cheermotesEnabled = value;
        }
    }

    /// <summary>
    /// Returns a new list on each call; it is empty when the dictionary is null, so callers never
    /// get null.
    /// </summary>
    public List<Cheermote> Cheermotes
    {
        get
        {
            Dictionary<string, Cheermote> cheermotesByPrefix = this.CheermotesByPrefix;
            List<Cheermote> result;
            if (cheermotesByPrefix == null)
            {
                result = null;
            }
            else
            {
                result = cheermotesByPrefix.Values.ToList<Cheermote>();
            }
            return result ?? new List<Cheermote>();
        }
    }

    /// <summary>
    /// In this class it only decides whether verbose logs and timing are produced; sending happens
    /// whatever its value.
    /// </summary>
    public bool IsSendEnabled
    {
        get
        {
            return this._isSendEnabled;
        }
        set
        {
            this._isSendEnabled = value;
        }
    }

    /// <summary>
    /// The stamp is taken at construction, so queue time covers both the wait in the channel and
    /// the parse.
    /// </summary>
    internal struct TimestampedMessage
    {
        public DateTime Timestamp;

        public string Text;

        public TimestampedMessage(string text)
        {
            this.Timestamp = SystemClock._vFabePMJXQfrUR84qtVHxS3dRxV();
            this.Text = text;
        }
    }
}
