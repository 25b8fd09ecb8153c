/*
 * Keeps one TLS connection to the Twitch IRC endpoint for a single channel and turns each received
 * line into a parsed message for a subclass. ConnectAsync, guarded by connectLock, opens the
 * socket, wraps it in SslStream and starts three long-running loops. ReceiveLoopAsync writes
 * stamped lines into an unbounded channel, and DispatchLoopAsync drains that channel in order
 * through ProcessMessageAsync. MonitorConnectionAsync sends PINGs and waits for the matching PONG
 * through the shared pongSource. Every loop watches connectionCts and the socket, so Disconnect
 * stops them all by cancelling that token and closing the socket.
 */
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
using Serilog;
using Twitch.Common.Models.Api;

public abstract class ChatClientBase
{
    private const string IrcHost = "irc.chat.twitch.tv";
    private const int IrcPort = 6697;

    /// <summary>
    /// Built on every access, so each log call gets a logger tagged with this class as its source
    /// context.
    /// </summary>
    protected static ILogger Log => Serilog.Log.ForContext<ChatClientBase>();
    protected TwitchApiClient Credentials;
    protected readonly string ChannelName;

    private Socket socket;
    private StreamReader reader;
    private StreamWriter writer;
    private Stream stream;
    private Channel<ReceivedLine> lineChannel;
    private CancellationTokenSource connectionCts;
    private CancellationTokenSource connectTimeoutCts;
    private TaskCompletionSource<bool> pongSource;
    private DateTime lastPing;
    private DateTime lastReceived;

    /// <summary>
    /// False when the socket is null, so it is safe to read before the first connect and after
    /// Disconnect.
    /// </summary>
    public bool IsConnected => socket?.Connected == true;

    public bool IsRunning { get; protected set; } = false;

    public event EventHandler<string> RawLineReceived;
    public event EventHandler<string> LineSent;
    public event EventHandler Connected;
    public event EventHandler Reconnecting;
    public event EventHandler<WebSocketCloseStatus> ConnectionClosed;
    public event EventHandler<Exception> ErrorOccurred;

    public bool CheermotesEnabled { get; set; } = true;
    /// <summary>
    /// Builds a new list from the map's values on each read, and returns an empty list when the map
    /// is null.
    /// </summary>
    public List<Cheermote> Cheermotes => CheermoteMap?.Values.ToList() ?? new List<Cheermote>();
    public bool MessagesEnabled { get; set; } = true;

    private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1);
    public ConnectionState State = ConnectionState.Disconnected;
    protected readonly List<IMessageParser> parsers = new List<IMessageParser>();
    /// <summary>
    /// Lookups ignore case, so a cheermote keyed "Cheer" also matches "cheer".
    /// </summary>
    protected Dictionary<string, Cheermote> CheermoteMap = new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase);
    protected readonly Dictionary<string, TwitchApiBadge> badges = new Dictionary<string, TwitchApiBadge>();
    private readonly SemaphoreSlim connectLock = new SemaphoreSlim(1);

    /// <summary>
    /// Scans every assembly loaded in the current AppDomain for classes assignable to
    /// IMessageParser and creates one instance of each with its parameterless constructor. The
    /// parser list is therefore fixed at construction.
    /// </summary>
    protected ChatClientBase(string channel)
    {
        ChannelName = channel;
        var parserType = typeof(IMessageParser);
        var parserTypes = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => a.GetTypes())
            .Where(t => parserType.IsAssignableFrom(t) &&
                        t.IsClass);
        foreach (var type in parserTypes)
        {
            parsers.Add((IMessageParser)Activator.CreateInstance(type));
        }
    }

    /// <summary>
    /// Returns true without sending anything when not connected. Otherwise it stores a fresh
    /// pongSource, which ProcessMessageAsync completes on PONG, then waits up to 5000 ms for it. It
    /// returns false when the delay finishes first.
    /// </summary>
    private async Task<bool> PingAsync()
    {
        if (!IsConnected)
        {
            return true;
        }

        pongSource = new TaskCompletionSource<bool>();
        await SendAsync("PING :tmi.twitch.tv");

        using (var cts = new CancellationTokenSource())
        {
            var pongTask = pongSource.Task;
            var finished = await Task.WhenAny(pongTask, Task.Delay(5000, cts.Token));
            if (finished != pongTask)
            {
                Log.Debug("No PONG received from " + ChannelName + " in time");
                return false;
            }

            Log.Verbose("Received PONG from " + ChannelName + " in time");
            cts.Cancel();
            pongSource = null;
        }

        return true;
    }

    /// <summary>
    /// Checks every 5 s until the socket drops or connectionCts is cancelled. For example, if the
    /// last ping was 2 minutes ago and the last line arrived 40 s ago, the first test fails and the
    /// second sends a ping without moving lastPing. Any unanswered ping calls Disconnect and ends
    /// the loop.
    /// </summary>
    private async Task MonitorConnectionAsync()
    {
        var token = connectionCts.Token;
        while (socket != null && socket.Connected && !token.IsCancellationRequested)
        {
            if (Clock._5nLqvgUt7r5Zqt3b3RnctiFHzSL() > lastPing.AddMinutes(5))
            {
                if (await PingAsync())
                {
                    lastPing = Clock._5nLqvgUt7r5Zqt3b3RnctiFHzSL();
                }
                else
                {
                    Disconnect();
                    return;
                }
            }
            else if (Clock._5nLqvgUt7r5Zqt3b3RnctiFHzSL() > lastReceived.AddSeconds(30))
            {
                if (!await PingAsync())
                {
                    Disconnect();
                    return;
                }
            }

            try
            {
                // Cancelling the token through Disconnect ends this wait at once, rather than
                // after up to 5 s.
                await Task.Delay(5000, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                return;
            }
        }
    }

    /// <summary>
    /// The token is accepted but not passed on, so only the timeout race in ConnectAsync bounds
    /// this call.
    /// </summary>
    private async Task ConnectSocketAsync(CancellationToken token)
    {
        await socket.ConnectAsync(IrcHost, IrcPort);
        Log.Verbose("Socket connected for " + ChannelName);
    }

    public async Task<bool> ConnectAsync()
    {
        // Serialises connect attempts so two callers cannot both build sockets, channels and loops
        // at the same time.
        await connectLock.WaitAsync();
        try
        {
            if (IsConnected)
            {
                return true;
            }

            Log.Debug("Connecting to " + ChannelName);
            // The token source and channel must exist before the loops start, because each loop
            // reads them as soon as it runs.
            connectionCts = new CancellationTokenSource();
            lineChannel = Channel.CreateUnbounded<ReceivedLine>(new UnboundedChannelOptions { SingleReader = true });
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            connectTimeoutCts = new CancellationTokenSource();
            var connectTask = ConnectSocketAsync(connectTimeoutCts.Token);
            var timeoutTask = Task.Delay(5000, connectTimeoutCts.Token);
            // Races the connect against a 5000 ms delay. On timeout the socket is torn down and
            // false is returned.
            var finished = await Task.WhenAny(connectTask, timeoutTask).ConfigureAwait(false);

            if (finished == timeoutTask)
            {
                Log.Debug("Timed out connecting to " + ChannelName);
                connectTimeoutCts.Cancel();
                connectTimeoutCts.Dispose();
                Disconnect();
                OnDisconnected();
                return false;
            }

            await connectTask.ConfigureAwait(false);
            connectTimeoutCts.Cancel();
            connectTimeoutCts.Dispose();

            // The NetworkStream owns the socket, and SslStream leaves the inner stream open.
            // Writes go through the TLS layer once it replaces stream.
            stream = new NetworkStream(socket, true);
            var sslStream = new SslStream(stream, true, ValidateCertificate);
            await sslStream.AuthenticateAsClientAsync(IrcHost).ConfigureAwait(false);

            stream = sslStream;
            reader = new StreamReader(stream, Encoding.UTF8);
            // IRC lines end in CRLF, and AutoFlush sends each line without a separate Flush call.
            writer = new StreamWriter(stream) { NewLine = "\r\n", AutoFlush = true };

            Task.Factory.StartNew(ReceiveLoopAsync, TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(DispatchLoopAsync, TaskCreationOptions.LongRunning);

            // Both timestamps are reset here so the monitor's 5-minute and 30-second checks count
            // from this connect, not from an earlier session.
            lastReceived = Clock._5nLqvgUt7r5Zqt3b3RnctiFHzSL();
            lastPing = Clock._5nLqvgUt7r5Zqt3b3RnctiFHzSL();
            State = ConnectionState.Connecting;
            Reconnecting?.Invoke(this, EventArgs.Empty);

            Task.Factory.StartNew(MonitorConnectionAsync, TaskCreationOptions.LongRunning);
            return true;
        }
        catch (IOException ex)
        {
            Log.Error(ex, "IOException Connecting to {Channel}", ChannelName);
            ErrorOccurred?.Invoke(this, ex);
            Disconnect();
            OnDisconnected();
            return false;
        }
        catch (SocketException ex)
        {
            Log.Error(ex, "Exception connecting to {Channel}", ChannelName);
            ErrorOccurred?.Invoke(this, ex);
            Disconnect();
            OnDisconnected();
            return false;
        }
        catch (AuthenticationException ex)
        {
            Log.Error(ex, "Could not authenticate for {Channel}", ChannelName);
            ErrorOccurred?.Invoke(this, null);
            Disconnect();
            OnDisconnected();
            return false;
        }
        finally
        {
            connectLock.Release();
        }
    }

    public void Disconnect()
    {
        // Does nothing once the socket is gone, so repeated calls from the loops are harmless.
        if (socket == null)
        {
            return;
        }

        // Cancelling first lets the receive, monitor and dispatch paths see the token before the
        // socket closes. This method raises no event; callers invoke OnDisconnected themselves.
        connectionCts?.Cancel();
        socket?.Close();

        socket = null;
        State = ConnectionState.Disconnected;
    }

    /// <summary>
    /// When not connected, it logs the line with any PASS line masked and drops it. Write errors
    /// are reported through ErrorOccurred instead of being thrown. LineSent fires in finally, so it
    /// is raised whether or not the write succeeded.
    /// </summary>
    public async Task SendAsync(string line)
    {
        if (!IsConnected)
        {
            var shown = MaskSecret(line);
            Log.Error("Writing to " + ChannelName + " failed, not connected: " + shown, shown);
            return;
        }

        // Lines starting with ".mods" or PASS, in any case, are kept out of the verbose log.
        if (!line.StartsWith(".mods", StringComparison.OrdinalIgnoreCase) && !IsSecret(line))
        {
            Log.Verbose("Writing to " + ChannelName + ": " + line);
        }

        // writeLock lets only one WriteLineAsync run at a time, so concurrent senders cannot
        // interleave partial lines.
        await writeLock.WaitAsync();
        try
        {
            await writer.WriteLineAsync(line);
        }
        catch (Exception ex)
        {
            Log.Debug("Failed to write to " + ChannelName + ": " + ex.Message);
            ErrorOccurred?.Invoke(this, ex);
        }
        finally
        {
            LineSent?.Invoke(this, line);
            writeLock.Release();
        }
    }

    /// <summary>
    /// Follows the same path as SendAsync, including masking, the shared writeLock and LineSent in
    /// finally. ProcessMessageAsync uses it to answer PING.
    /// </summary>
    public async Task ProcessLineAsync(string line)
    {
        if (!IsConnected)
        {
            var shown = MaskSecret(line);
            Log.Error("Sending to " + ChannelName + " failed, not connected: " + shown, shown);
            return;
        }

        if (!line.StartsWith(".mods", StringComparison.OrdinalIgnoreCase) && !IsSecret(line))
        {
            Log.Verbose("Sending to " + ChannelName + ": " + line);
        }

        await writeLock.WaitAsync();
        try
        {
            await writer.WriteLineAsync(line);
        }
        catch (Exception ex)
        {
            Log.Debug("Failed to send to " + ChannelName + ": " + ex.Message);
            ErrorOccurred?.Invoke(this, ex);
        }
        finally
        {
            LineSent?.Invoke(this, line);
            writeLock.Release();
        }
    }

    /// <summary>
    /// A case-insensitive prefix test, so "pass" and "PASSWORD" lines both match. A null line is
    /// not secret.
    /// </summary>
    private static bool IsSecret(string line)
        => line != null && line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase);

    private static string MaskSecret(string line)
        => IsSecret(line) ? "PASS ***" : line;

    /// <summary>
    /// A null from ReadLineAsync means the stream ended and stops the loop. lastReceived is updated
    /// before the cancellation check, so the monitor sees activity even for a line that is then
    /// dropped.
    /// </summary>
    private async Task ReceiveLoopAsync()
    {
        var token = connectionCts.Token;
        try
        {
            while (!token.IsCancellationRequested && socket != null && socket.Connected)
            {
                var line = await reader.ReadLineAsync();
                if (line == null)
                {
                    break;
                }

                lastReceived = Clock._5nLqvgUt7r5Zqt3b3RnctiFHzSL();
                if (token.IsCancellationRequested)
                {
                    break;
                }

                lineChannel.Writer.TryWrite(new ReceivedLine(line));
            }
        }
        catch (IOException ex)
        {
            Log.Verbose("IOException reading " + ChannelName + ": " + ex.Message);
            ErrorOccurred?.Invoke(this, ex);
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "Error reading {Channel}", ChannelName);
            throw;
        }
        finally
        {
            // Runs on every exit path, including the rethrow.
            Disconnect();

            // Completing the writer lets DispatchLoopAsync drain what is queued and then exit.
            // After this, EnqueueLine's TryWrite returns false and the line is dropped.
            lineChannel.Writer.Complete();
            Log.Debug("Done Reading " + ChannelName + " Loop");
            OnDisconnected();
        }
    }

    /// <summary>
    /// Injects a line into the same queue as network input, stamped when called.
    /// </summary>
    public void EnqueueLine(string line)
        => lineChannel.Writer.TryWrite(new ReceivedLine(line));

    /// <summary>
    /// The only reader of the channel, matching SingleReader = true. Lines are handled one at a
    /// time in arrival order, and the loop ends once the writer is completed and the queue is
    /// empty.
    /// </summary>
    private async Task DispatchLoopAsync()
    {
        while (await lineChannel.Reader.WaitToReadAsync())
        {
            while (lineChannel.Reader.TryRead(out var line))
            {
                await ProcessMessageAsync(line);
            }
        }
    }

    private async Task ProcessMessageAsync(ReceivedLine line)
    {
        var stopwatch = Stopwatch.StartNew();
        // Builds the message from the current cheermote flag, parser list, cheermote map and badge
        // map, then feeds it the raw text.
        var message = new BadgeEmoteParser(CheermotesEnabled, parsers, CheermoteMap, badges);
        message.CreatedAt = line.Timestamp;
        message.NotSupported(line.Text);
        var parsedAt = Clock._5nLqvgUt7r5Zqt3b3RnctiFHzSL();

        var endTime = Clock._5nLqvgUt7r5Zqt3b3RnctiFHzSL();
        // Measures the time from when the line was stamped on receipt to now, which includes time
        // spent waiting in the queue.
        var totalTime = endTime - line.Timestamp;
        var timing = string.Format("Total time: {0}", totalTime.TotalMilliseconds);
        if (message.LastSeen != default(DateTime))
        {
            var readTime = line.Timestamp - message.LastSeen;
            var parseTime = parsedAt - message.LastSeen;
            var writeTime = endTime - message.LastSeen;
            timing = string.Format("{0} Raw Read time: {1} Parse time: {2} Write time: {3}",
                timing, readTime.TotalMilliseconds, parseTime.TotalMilliseconds, writeTime.TotalMilliseconds);
        }

        Log.Verbose(string.Format("Processing message {0}: Elapsed: {1} {2} {3}",
            ChannelName, stopwatch.Elapsed.TotalMilliseconds, timing, line.Text));

        OnRawLineReceived(line.Text);
        // The message's ChannelName value is used as the command selector for PING, PONG and
        // RECONNECT.
        var command = message.ChannelName;
        if (command == "PING")
        {
            await ProcessLineAsync("PONG :tmi.twitch.tv");
        }
        else if (command == "PONG")
        {
            if (pongSource != null)
            {
                // Completes the wait in PingAsync. A PONG with no pending ping is only logged.
                pongSource.SetResult(true);
            }
            else
            {
                Log.Debug("Unexpected PONG for " + ChannelName);
            }
        }
        else if (command == "RECONNECT")
        {
            // Only disconnects here. Any reconnecting is left to whatever handles ConnectionClosed
            // or calls ConnectAsync again.
            Disconnect();
        }
        else if (MessagesEnabled)
        {
            HandleMessage(message);
        }
    }

    /// <summary>
    /// Accepts only certificates with no policy errors. Returning false makes
    /// AuthenticateAsClientAsync throw AuthenticationException, which ConnectAsync catches.
    /// </summary>
    private bool ValidateCertificate(object sender,
        X509Certificate certificate,
        X509Chain chain,
        SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
        {
            return true;
        }

        Log.Warning("{0} mismatched certificate name. If you experience frequent reconnects try switching SSL off.", ChannelName);

        ErrorOccurred?.Invoke(this, null);

        return false;
    }

    public void OnConnected()
    {
        State = ConnectionState.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    private void OnRawLineReceived(string message) => RawLineReceived?.Invoke(this, message);

    /// <summary>
    /// Always reports NormalClosure, whatever caused the disconnect.
    /// </summary>
    protected void OnDisconnected()
    {
        IsRunning = false;
        State = ConnectionState.Disconnected;
        ConnectionClosed?.Invoke(this, WebSocketCloseStatus.NormalClosure);
    }

    protected abstract void HandleMessage(ChatViewer parsedMessage);

    /// <summary>
    /// The stamp is taken when the line is read or enqueued, not when it is dispatched, so
    /// ProcessMessageAsync can time the wait in the queue.
    /// </summary>
    internal struct ReceivedLine
    {
        public DateTime Timestamp;
        public string Text;

        public ReceivedLine(string text)
        {
            Timestamp = Clock._5nLqvgUt7r5Zqt3b3RnctiFHzSL();
            Text = text;
        }
    }
}
