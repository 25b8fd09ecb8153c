/*
 * Keeps one TLS connection to the IRC server at IRCHostname and turns each received line into a
 * message for the subclass. ConnectAsync opens the socket under a five-second timeout, wraps it in
 * a TLS 1.2 stream and starts four long-running loops. TcpReadLoop reads lines into an inbound
 * channel, and ProcessLoop builds a ConfigLoader from each one, answers PING, resolves PONG waits
 * and queues the message on an outbound channel that ReceiveLoop hands to HandleMessage. PingLoop
 * checks liveness every five seconds. Both send methods share one semaphore, and when reading
 * stops both channels are completed, which ends the other loops.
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

public abstract class IrcClientBase2
{
    private const string IRCHostname = "irc.chat.twitch.tv";
    private const int IRCPort = 6697;

    protected PageStore parser;
    protected readonly string username;
    /// <summary>
    /// False whenever Sock is null, which Disconnect sets, so every connected check also covers a
    /// finished teardown.
    /// </summary>
    public bool IsSocketConnected => Sock?.Connected ?? false;

    protected static ILogger Log => Serilog.Log.ForContext("SourceContext", nameof(IrcClientBase2), false);
    public bool IsActive { get; protected set; }

    public event EventHandler<string> RawLineReceived;
    public event EventHandler<string> MessageSent;
    public event EventHandler Connected;
    public event EventHandler Reconnecting;
    public event EventHandler<WebSocketCloseStatus> Closed;
    public event EventHandler<Exception> ErrorOccurred;

    private Socket Sock;
    private StreamReader Reader;
    private StreamWriter Writer;
    private Stream NetStream;
    /// <summary>
    /// Raw lines stamped with their arrival time. TcpReadLoop and EnqueueLine write to it, and only
    /// ProcessLoop reads it, hence SingleReader.
    /// </summary>
    private Channel<TimestampedLine> InNetworkChannel;
    /// <summary>
    /// Built messages, read only by ReceiveLoop, so HandleMessage runs on one consumer in arrival
    /// order.
    /// </summary>
    private Channel<ConfigLoader> OutNetworkChannel;
    /// <summary>
    /// Serializes writer calls from SendRawAsync and SendLineAsync, including PONG replies sent
    /// from ProcessLine.
    /// </summary>
    private readonly SemaphoreSlim _sendSemaphore = new SemaphoreSlim(1);
    /// <summary>
    /// Stops concurrent ConnectAsync calls from creating two sockets or replacing the channels
    /// mid-setup.
    /// </summary>
    private readonly SemaphoreSlim _connectSemaphore = new SemaphoreSlim(1);
    /// <summary>
    /// Disconnect cancels this token to stop TcpReadLoop and PingLoop; each successful connect
    /// creates a new one.
    /// </summary>
    private CancellationTokenSource Cancellation;
    private CancellationTokenSource ConnectCancellation;

    /// <summary>
    /// PingServer creates this before sending PING, and ProcessLine completes it on PONG; it is
    /// null when no ping is waiting.
    /// </summary>
    private TaskCompletionSource<bool> _PongReceived;
    private DateTime _LastPingTime;
    private DateTime _LastReceivedTime;

    public bool AutoReconnect { get; set; } = true;
    public bool IsRegistered { get; set; } = true;

    public ConnectionState2 State = ConnectionState2.Disconnected;

    /// <summary>
    /// Case-insensitive lookup, so names differing only in case share one entry; each ConfigLoader
    /// receives this dictionary and userCache.
    /// </summary>
    protected Dictionary<string, ChannelInfo> channelsByName = new Dictionary<string, ChannelInfo>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Returns a new list, so callers can iterate it while the dictionary changes.
    /// </summary>
    public List<ChannelInfo> Channels => channelsByName?.Values.ToList() ?? new List<ChannelInfo>();
    protected readonly Dictionary<string, UserInfo> userCache = new Dictionary<string, UserInfo>();

    protected IrcClientBase2(string username)
    {
        this.username = username;
    }

    protected abstract void HandleMessage(ViewerProfile message);

    /// <summary>
    /// Returns true if already connected or once the TLS stream and loops are up. On timeout, a
    /// failed connect or an IO, socket or TLS error it calls Disconnect and HandleClosed and
    /// returns false; other exceptions propagate after the semaphore is released.
    /// </summary>
    public async Task<bool> ConnectAsync()
    {
        await _connectSemaphore.WaitAsync();
        try
        {
            if (IsSocketConnected)
            {
                Log.Debug("[" + username + "] Already connected to the IRC server.");
                return true;
            }
            // New channels on each attempt, because TcpReadLoop completes the previous ones when
            // it exits and a completed channel accepts no writes.
            InNetworkChannel = Channel.CreateUnbounded<TimestampedLine>(new UnboundedChannelOptions { SingleReader = true });
            OutNetworkChannel = Channel.CreateUnbounded<ConfigLoader>(new UnboundedChannelOptions { SingleReader = true });
            Sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            State                                = ConnectionState2.Connecting;
            ConnectCancellation = new CancellationTokenSource();
            var connectTask = ConnectSocket(ConnectCancellation.Token);
            // The delay shares the connect token, so cancelling it after a successful connect also
            // ends the delay. If the handshake would take 6 s, the 5000 ms delay wins, the connect
            // is cancelled and false is returned.
            var timeout = Task.Delay(5000, ConnectCancellation.Token);
            var finishedTask = await Task.WhenAny(connectTask, timeout).ConfigureAwait(false);
            if (finishedTask == timeout)
            {
                Log.Debug("[" + username + "] Connecting to the IRC server timed out.");
                ConnectCancellation.Cancel();
                ConnectCancellation.Dispose();
                Disconnect();
                HandleClosed();
                return false;
            }
            // connectTask has already finished, so this only reads its result, which is false when
            // ConnectSocket caught a SocketException.
            var connected = await connectTask.ConfigureAwait(false);
            ConnectCancellation.Cancel();
            ConnectCancellation.Dispose();
            if (!connected)
            {
                Disconnect();
                HandleClosed();
                return false;
            }
            Cancellation                         =  new CancellationTokenSource();
            // ownsSocket is true, so closing the stream also closes the socket.
            NetStream                            =  new NetworkStream(Sock, true);
            var sslStream = new SslStream(NetStream, true, _ValidateServerCertificate);
            // The certificate is checked against IRCHostname with revocation checking, and only
            // TLS 1.2 is offered. A rejection from _ValidateServerCertificate surfaces as the
            // AuthenticationException caught below.
            await sslStream.AuthenticateAsClientAsync(IRCHostname, null, SslProtocols.Tls12, true).ConfigureAwait(false);
            NetStream                            =  sslStream;
            Reader                               =  new StreamReader(NetStream, Encoding.UTF8);
            // IRC lines end in CRLF, and AutoFlush sends each line as soon as it is written.
            Writer                               =  new StreamWriter(NetStream) {NewLine = "\r\n", AutoFlush = true};
            // Loops start only after Reader, Writer and Cancellation are set, because TcpReadLoop
            // captures them when it begins. None are awaited.
            Task.Factory.StartNew(TcpReadLoop, TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(ProcessLoop, TaskCreationOptions.LongRunning);
            // Set before PingLoop starts, so the five-minute ping interval counts from this
            // connect.
            _LastPingTime = Clock.Now();
            Task.Factory.StartNew(PingLoop, TaskCreationOptions.LongRunning);
            Reconnecting?.Invoke(this, EventArgs.Empty);
            Task.Factory.StartNew(ReceiveLoop, TaskCreationOptions.LongRunning);
            _LastReceivedTime = Clock.Now();
            return true;
        }
        catch (IOException e)
        {
            Log.Error(e, "[{Username}] Unknown fatal error", username);
            ErrorOccurred?.Invoke(this, e);
            Disconnect();
            HandleClosed();
            return false;
        }
        catch (SocketException e)
        {
            Log.Error(e, "[{Username}] Socket error, client will likely not be able to connect to the IRC server.", username);
            ErrorOccurred?.Invoke(this, e);
            Disconnect();
            HandleClosed();
            return false;
        }
        catch (AuthenticationException e)
        {
            Log.Error(e, "[{Username}] Could not authenticate IRC server's certificate", username);
            ErrorOccurred?.Invoke(this, null);
            Disconnect();
            HandleClosed();
            return false;
        }
        finally
        {
            _connectSemaphore.Release();
        }
    }

    /// <summary>
    /// Turns a SocketException into false rather than throwing, so ConnectAsync handles a refused
    /// connection like any other failure.
    /// </summary>
    private async Task<bool> ConnectSocket(CancellationToken cancellationToken)
    {
        try
        {
            await Sock.ConnectAsync(IRCHostname, IRCPort, cancellationToken);
        }
        catch (SocketException e)
        {
            Log.Error(e, "[{Username}] Could not open a connection to the IRC server", username);
            ErrorOccurred?.Invoke(this, e);
            return false;
        }
        Log.Verbose("[" + username + "] Opened a connection to the IRC server.");
        return true;
    }

    /// <summary>
    /// Returns false only when no PONG arrives within 5 s. A closed socket counts as success, and
    /// the loop condition in PingLoop then ends the loop.
    /// </summary>
    private async Task<bool> PingServer()
    {
        if (!IsSocketConnected)
            return true;
        // Created before PING is sent, so a fast PONG handled by ProcessLine already finds it.
        _PongReceived = new TaskCompletionSource<bool>();
        await SendRawAsync("PING");
        var pingCancellation = new CancellationTokenSource();
        try
        {
            var pong = _PongReceived.Task;
            var finishedTask = await Task.WhenAny(pong, Task.Delay(5000, pingCancellation.Token));
            if (finishedTask != pong)
            {
                Log.Debug("[" + username + "] PING was not answered by a PONG, closing the IRC connection.");
                return false;
            }
            // Cancels the pending delay once the PONG has won the race.
            pingCancellation.Cancel();
            _PongReceived = null;
            Log.Verbose("[" + username + "] PING was answered by a PONG.");
        }
        finally
        {
            pingCancellation?.Dispose();
        }
        return true;
    }

    /// <summary>
    /// Every 5 s it sends a scheduled PING if five minutes have passed since _LastPingTime and
    /// resets that time. Otherwise it pings if nothing was read for 30 s. If the last line came at
    /// t, the first check after t+30 s sends PING, and no PONG by 5 s later calls Disconnect and
    /// ends the loop. A PONG updates _LastReceivedTime through TcpReadLoop.
    /// </summary>
    private async Task PingLoop()
    {
        var cancellationToken = Cancellation.Token;
        do
        {
            if (Clock.Now() > _LastPingTime.AddMinutes(5))
            {
                _LastPingTime = Clock.Now();
                if (!await PingServer())
                {
                    Disconnect();
                    return;
                }
            }
            else if (Clock.Now() > _LastReceivedTime.AddSeconds(30))
            {
                if (!await PingServer())
                {
                    Disconnect();
                    return;
                }
            }
            try
            {
                await Task.Delay(5000, cancellationToken).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                // Disconnect cancels the token, which ends the delay early.
                return;
            }
        } while (Sock != null && Sock.Connected && !cancellationToken.IsCancellationRequested);
    }

    /// <summary>
    /// Accepts only certificates with no policy errors; any chain or name error makes
    /// AuthenticateAsClientAsync throw AuthenticationException.
    /// </summary>
    private bool _ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;
        Log.Warning("Remote server {IrcHostname} does not seem to have a valid certificate, ignoring this error may compromise the security of the network connection.", username);
        ErrorOccurred?.Invoke(this, null);
        return false;
    }

    /// <summary>
    /// Resets IsActive and State and reports a normal closure whatever the cause.
    /// </summary>
    protected void HandleClosed()
    {
        IsActive = false;
        State           = ConnectionState2.Disconnected;
        Closed?.Invoke(this, WebSocketCloseStatus.NormalClosure);
    }

    /// <summary>
    /// ConnectAsync leaves State at Connecting; only this method moves it to Connected.
    /// </summary>
    public void RaiseConnected()
    {
        State = ConnectionState2.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseRawLineReceived(string line)
    {
        RawLineReceived?.Invoke(this, line);
    }

    /// <summary>
    /// Does nothing if Sock is null or already disconnected. Otherwise it cancels the loop token
    /// and closes the socket, which ends TcpReadLoop's pending read. The channels are completed and
    /// Closed is raised in TcpReadLoop's finally, not here.
    /// </summary>
    public void Disconnect()
    {
        if (Sock != null)
        {
            if (!IsSocketConnected)
                return;
            Cancellation?.Cancel();
            Sock?.Close();
            Sock              = null;
            State = ConnectionState2.Disconnected;
        }
    }

    /// <summary>
    /// Lines starting with PASS are masked or left out of logs. Write errors go to ErrorOccurred
    /// instead of being thrown. MessageSent is raised in finally, so it fires even after a failed
    /// write, but not when disconnected.
    /// </summary>
    public async Task SendRawAsync(string line)
    {
        if (!IsSocketConnected)
        {
            var loggedLine = line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) ? "PASS ***" : line;
            Log.Error("[" + username + "] Could not send a raw IRC message while disconnected: " + loggedLine, loggedLine);
            return;
        }
        if (!line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
            Log.Verbose("[" + username + "] [Sent raw] " + line);
        await _sendSemaphore.WaitAsync();
        try
        {
            try
            {
                await Writer.WriteLineAsync(line);
            }
            catch (Exception e)
            {
                Log.Debug("[" + username + "] An unhandled error occured while sending a IRC message: " + e.Message);
                ErrorOccurred?.Invoke(this, e);
            }
        }
        finally
        {
            MessageSent?.Invoke(this, line);
            _sendSemaphore.Release();
        }
    }

    /// <summary>
    /// Same steps as SendRawAsync apart from the log tag; both share _sendSemaphore, so their
    /// writes never overlap.
    /// </summary>
    public async Task SendLineAsync(string line)
    {
        if (!IsSocketConnected)
        {
            var loggedLine = line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) ? "PASS ***" : line;
            Log.Error("[" + username + "] Could not send an IRC message while disconnected: " + loggedLine, loggedLine);
            return;
        }
        if (!line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
            Log.Verbose("[" + username + "] [Sent] " + line);
        await _sendSemaphore.WaitAsync();
        try
        {
            try
            {
                await Writer.WriteLineAsync(line);
            }
            catch (Exception e)
            {
                Log.Debug("[" + username + "] An unhandled error occured while sending a IRC message: " + e.Message);
                ErrorOccurred?.Invoke(this, e);
            }
        }
        finally
        {
            MessageSent?.Invoke(this, line);
            _sendSemaphore.Release();
        }
    }

    /// <summary>
    /// Feeds a line in as if it came from the network, stamped now. It needs a prior ConnectAsync
    /// to create the channel, and once the connection ends the channel is completed and TryWrite
    /// drops the line.
    /// </summary>
    public void EnqueueLine(string line)
    {
        InNetworkChannel.Writer.TryWrite(new TimestampedLine(line));
    }

    /// <summary>
    /// Handles one line at a time in order, so a PING reply is sent before the next line. It ends
    /// once TcpReadLoop completes the channel and the queue is drained.
    /// </summary>
    async Task ProcessLoop()
    {
        while (await InNetworkChannel.Reader.WaitToReadAsync())
        {
            if (!InNetworkChannel.Reader.TryRead(out var line))
                continue;
            await ProcessLine(line);
        }
    }

    /// <summary>
    /// Builds a ConfigLoader with the current AutoReconnect, channel and user dictionaries. It logs
    /// timings when IsRegistered and raises RawLineReceived, then acts on PING, PONG or RECONNECT
    /// by Nickname. Every line is queued for ReceiveLoop, including these.
    /// </summary>
    private async Task ProcessLine(TimestampedLine line)
    {
        var stopwatch = Stopwatch.StartNew();
        var startedAt = Clock.Now();
        var message = new ConfigLoader(AutoReconnect, channelsByName, userCache);
        message.ProcessInput(line.Text);
        stopwatch.Stop();
        // Uses the arrival time, not the processing time.
        message.CreatedAt = line.Timestamp;
        if (IsRegistered)
        {
            var finishedAt = Clock.Now();
            // For a line read at T and finished 3 ms later, this reads "overall took 3ms".
            var debugText = string.Format(" and it overall took {0}ms", (finishedAt - line.Timestamp).TotalMilliseconds);
            // A default DateTime means ProcessInput found no server timestamp, so only the overall
            // time is logged. With server time S = 0, arrival 40 ms, start 45 ms and finish 48 ms,
            // this reports 40ms in transit, 45ms until processed and 48ms since sent.
            if (message.ServerTimestamp != default(DateTime))
            {
                var transmissionTime = line.Timestamp - message.ServerTimestamp;
                var waitingTime = startedAt - message.ServerTimestamp;
                var totalTime = finishedAt - message.ServerTimestamp;
                debugText = string.Format("{0} ({1}ms in transit, {2}ms until processed, {3}ms since it was sent)", debugText, transmissionTime.TotalMilliseconds, waitingTime.TotalMilliseconds, totalTime.TotalMilliseconds);
            }
            Log.Verbose(string.Format("[Received] [{0}] with an execution time of {1}ms{2}: {3}", username, stopwatch.Elapsed.TotalMilliseconds, debugText, line.Text));
        }
        RaiseRawLineReceived(line.Text);
        var command = message.Nickname;
        if (command == "PING")
        {
            await SendLineAsync("PONG :tmi.twitch.tv");
        }
        else if (command == "PONG")
        {
            if (_PongReceived == null)
                Log.Debug("[" + username + "] Received a PONG that was not waited for.");
            else
                _PongReceived.SetResult(true);
        }
        else if (command == "RECONNECT")
        {
            // Only closes the socket; TcpReadLoop then ends the connection and raises Closed.
            Disconnect();
        }
        message.LastSeenAt = Clock.Now();
        OutNetworkChannel.Writer.TryWrite(message);
    }

    /// <summary>
    /// The only reader of the outbound channel, so HandleMessage sees messages one after another in
    /// read order. It ends when TcpReadLoop completes the channel.
    /// </summary>
    async Task ReceiveLoop()
    {
        while (await OutNetworkChannel.Reader.WaitToReadAsync())
        {
            if(!OutNetworkChannel.Reader.TryRead(out var message))
                continue;

            HandleMessage(message);
        }
    }

    /// <summary>
    /// Captures the token and channel instances at start, so its finally completes this
    /// connection's channels even if a later ConnectAsync has replaced the fields.
    /// </summary>
    async Task TcpReadLoop()
    {
        var cancellationToken = Cancellation.Token;
        var inChannel = InNetworkChannel;
        var outChannel = OutNetworkChannel;
        try
        {
            try
            {
                while (Sock != null && Sock.Connected && !cancellationToken.IsCancellationRequested)
                {
                    var line = await Reader.ReadLineAsync();
                    // Null means the server closed the stream, which ends the connection like a
                    // cancellation would.
                    if(line == null) break;
                    _LastReceivedTime = Clock.Now();
                    InNetworkChannel.Writer.TryWrite(new TimestampedLine(line));
                }
            }
            catch (IOException e)
            {
                Log.Verbose("[" + username + "] The IRC connection was lost: " + e.Message);
                ErrorOccurred?.Invoke(this, e);
            }
            catch (Exception e)
            {
                Log.Debug(e, "[{Username}] Unexpected error while reading from the IRC connection", username);
                // Rethrown after logging; the finally below still tears down the connection.
                throw;
            }
        }
        finally
        {
            // Disconnect first, then completing both channels lets ProcessLoop and ReceiveLoop
            // drain what is queued and exit. HandleClosed then raises Closed.
            Disconnect();
            inChannel.Writer.Complete();
            outChannel.Writer.Complete();
            Log.Debug("[" + username + "] Stopped network channels for the IRC connection.");
            HandleClosed();
        }
    }

    /// <summary>
    /// Stamps the text when it is built, that is when it is read, so ProcessLine can measure how
    /// long it waited in the queue.
    /// </summary>
    internal struct TimestampedLine
    {
        public DateTime Timestamp;
        public string Text;

        public TimestampedLine(string text)
        {
            Timestamp = Clock.Now();
            Text = text;
        }
    }
}
