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

/// <summary>
/// Base for a chat connection to one channel: one TLS socket per session, a receive loop that
/// timestamps each line into a single-reader channel, a dispatch loop that handles lines in order,
/// and a monitor that pings on silence.
/// </summary>
public abstract class ChatClientBase
{
    private const string _URL = "irc.chat.twitch.tv";
    private const int _PORT = 6697;

    protected TwitchApiClient Context;

    protected readonly string Channel;

    private bool _autoReconnect;

    public event EventHandler<string> LineReceived;
    public event EventHandler<string> LineSent;

    private Socket _socket;
    private StreamReader _receiver;
    private StreamWriter _sender;
    private Stream _stream;

    private System.Threading.Channels.Channel<TimestampedLine> _lineChannel;
    private CancellationTokenSource _cts;

    public event EventHandler Connected;
    public event EventHandler Ready;
    public event EventHandler<WebSocketCloseStatus> Disconnected;
    public event EventHandler<Exception> ErrorOccurred;

    /// <summary>
    /// Set by SendPingAsync before the PING goes out and completed by the PONG branch of
    /// ProcessLineAsync; null while no ping is outstanding.
    /// </summary>
    private TaskCompletionSource<bool> _handshakeCompletion;

    private DateTime _lastPing;
    private DateTime _lastReceiveTime;

    private CancellationTokenSource _sessionCts;

    protected abstract void ProcessMessage(IrcMessage message);

    protected static ILogger Log => Serilog.Log.ForContext("SourceContext",
                                                           "ChatClientBase",
                                                           false);

    public bool IsConnected => _socket?.Connected ?? false;

    public bool AutoReconnect
    {
        get => _autoReconnect;
        protected set => _autoReconnect = value;
    }

    public bool CheermotesEnabled
    {
        get => _cheermotesEnabled;
        set => _cheermotesEnabled = value;
    }

    public List<Cheermote> CheermoteList => CheermoteCache?.Values.ToList() ?? new List<Cheermote>();

    public bool BadgesEnabled
    {
        get => _badgesEnabled;
        set => _badgesEnabled = value;
    }

    /// <summary>
    /// Serialises writes so SendRawAsync and SendCommandAsync never interleave lines on the same
    /// writer.
    /// </summary>
    private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1);

    public ConnectionState State = ConnectionState.Disconnected;

    private bool _cheermotesEnabled = true;

    protected Dictionary<string, Cheermote> CheermoteCache = new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase);

    protected readonly Dictionary<string, TwitchApiBadge> BadgeCache = new Dictionary<string, TwitchApiBadge>();

    private bool _badgesEnabled = true;

    /// <summary>
    /// Keeps concurrent ConnectAsync calls from building two sockets at once; released in the outer
    /// finally on every path.
    /// </summary>
    private readonly SemaphoreSlim _handshakeLock = new SemaphoreSlim(1);

    protected ChatClientBase(string channel)
    {
        Channel = channel;
    }

    /// <summary>
    /// Returns true when the PONG arrives within 5 seconds, and also when not connected, so an
    /// already closed link does not lead to a second close.
    /// </summary>
    private async Task<bool> SendPingAsync()
    {
        if (!IsConnected)
        {
            return true;
        }

        // Created before the PING is written so a fast PONG handled on the dispatch loop still
        // finds a pending completion.
        _handshakeCompletion = new TaskCompletionSource<bool>();

        await SendRawAsync("PING :tmi.twitch.tv");

        using (var cts = new CancellationTokenSource())
        {
            var handshake = _handshakeCompletion.Task;

            if (await Task.WhenAny(handshake, Task.Delay(5000, cts.Token)) == handshake)
            {
                Log.Verbose("Received PONG from " + Channel);

                cts.Cancel();

                _handshakeCompletion = null;

                return true;
            }

            Log.Debug("Timed out while waiting for PONG from " + Channel);

            return false;
        }
    }

    /// <summary>
    /// Polls every 5 seconds. Pings after 5 minutes since the last successful ping, or after 30
    /// seconds with no received line, and closes the connection when a ping goes unanswered.
    /// </summary>
    private async Task MonitorConnectionAsync()
    {
        var token = _cts.Token;

        while (_socket != null && _socket.Connected && !token.IsCancellationRequested)
        {
            if (Clock.UtcNow() > _lastPing.AddMinutes(5))
            {
                if (!await SendPingAsync())
                {
                    CloseConnection();

                    break;
                }

                _lastPing = Clock.UtcNow();
            }
            else if (Clock.UtcNow() > _lastReceiveTime.AddSeconds(30))
            {
                if (await SendPingAsync())
                {
                    _lastPing = Clock.UtcNow();
                }
                else
                {
                    CloseConnection();
                }
            }

            try
            {
                // Cancelled by CloseConnection through _cts, which ends the loop without waiting
                // out the delay.
                await Task.Delay(5000, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                break;
            }
        }
    }

    private async Task<bool> ConnectSocketAsync(CancellationToken token)
    {
        try
        {
            await _socket.ConnectAsync(_URL, _PORT);
        }
        catch (SocketException ex)
        {
            Log.Error(ex, "Fatal error while connecting to {Channel}. Will retry connection...", Channel);

            ErrorOccurred?.Invoke(this, ex);

            return false;
        }

        Log.Verbose("Socket connected for " + Channel);

        return true;
    }

    /// <summary>
    /// Returns true at once when already connected. On any timeout or handled failure it closes the
    /// socket, raises Disconnected and returns false; Ready is raised only after TLS succeeds and
    /// the loops are started.
    /// </summary>
    public async Task<bool> ConnectAsync()
    {
        await _handshakeLock.WaitAsync();

        try
        {
            try
            {
                if (IsConnected)
                {
                    return true;
                }

                State = ConnectionState.Connecting;

                Log.Debug("Connecting to " + Channel + "...");

                _sessionCts = new CancellationTokenSource();

                var options = new UnboundedChannelOptions { SingleReader = true };

                _lineChannel = System.Threading.Channels.Channel.CreateUnbounded<TimestampedLine>(options);

                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                var task1 = ConnectSocketAsync(_sessionCts.Token);
                // The TCP connect gets at most 5 seconds; _sessionCts is cancelled afterwards
                // either way so the unused delay does not keep running.
                var task2 = Task.Delay(5000, _sessionCts.Token);

                if (task2 == await Task.WhenAny(task1, task2).ConfigureAwait(false))
                {
                    Log.Debug("Connection to " + Channel + " timed out");

                    _sessionCts.Cancel();

                    _sessionCts.Dispose();

                    CloseConnection();

                    OnDisconnected();

                    return false;
                }

                var success = await task1.ConfigureAwait(false);

                _sessionCts.Cancel();

                _sessionCts.Dispose();

                if (!success)
                {
                    CloseConnection();

                    OnDisconnected();

                    return false;
                }

                // A fresh token per session; the receive and monitor loops read it at start, so
                // cancelling it stops only this session's loops.
                _cts = new CancellationTokenSource();

                _stream = new NetworkStream(_socket, true);

                // The SslStream leaves the inner stream open on disposal; the NetworkStream owns
                // the socket and closes it.
                var sslStream = new SslStream(_stream,
                                              true,
                                              ValidateServerCertificate);

                // The host name passed here must match the server certificate, since
                // ValidateServerCertificate rejects any policy error. Only TLS 1.2 is offered and
                // revocation is checked.
                await sslStream.AuthenticateAsClientAsync("irc.chat.twitch.tv",
                                                          null,
                                                          SslProtocols.Tls12,
                                                          true).ConfigureAwait(false);

                _stream = sslStream;

                _receiver = new StreamReader(_stream, Encoding.UTF8);
                _sender = new StreamWriter(_stream);
                // The chat protocol ends lines with CRLF; AutoFlush pushes each command out as
                // soon as it is written.
                _sender.NewLine = "\r\n";
                _sender.AutoFlush = true;

                Task.Factory.StartNew(ReceiveLoopAsync, TaskCreationOptions.LongRunning);
                Task.Factory.StartNew(DispatchLoopAsync, TaskCreationOptions.LongRunning);

                // Both timestamps start now, so the monitor's first ping comes after 30 seconds of
                // silence or after 5 minutes, not at once.
                _lastReceiveTime = Clock.UtcNow();

                _lastPing = Clock.UtcNow();

                Task.Factory.StartNew(MonitorConnectionAsync, TaskCreationOptions.LongRunning);

                Ready?.Invoke(this, EventArgs.Empty);

                return true;
            }
            catch (IOException ex)
            {
                Log.Error(ex, "Fatal error while connecting to {Channel}. Will retry connection...", Channel);

                ErrorOccurred?.Invoke(this, ex);

                CloseConnection();

                OnDisconnected();

                return false;
            }
            catch (SocketException ex)
            {
                Log.Error(ex, "Fatal error while connecting to {Channel}. Will retry connection...", Channel);

                ErrorOccurred?.Invoke(this, ex);

                CloseConnection();

                OnDisconnected();

                return false;
            }
            catch (AuthenticationException ex)
            {
                Log.Error(ex, "Fatal error while connecting to {Channel}. Will retry connection...", Channel);

                // Raised with a null exception, so ErrorOccurred handlers must accept null.
                ErrorOccurred?.Invoke(this, null);

                CloseConnection();

                OnDisconnected();

                return false;
            }
        }
        finally
        {
            _handshakeLock.Release();
        }
    }

    /// <summary>
    /// Does nothing when there is no socket. Otherwise it cancels the
    /// session token before closing so the loops see cancellation and do not keep reading.
    /// </summary>
    public void CloseConnection()
    {
        if (_socket == null)
        {
            return;
        }

        _cts?.Cancel();

        _socket?.Close();

        _socket = null;

        State = ConnectionState.Disconnected;
    }

    /// <summary>
    /// A line starting with PASS, in any case, is masked in logs as "PASS ***" so the credential is
    /// never written out.
    /// </summary>
    public async Task SendRawAsync(string line)
    {
        if (!IsConnected)
        {
            var logged = line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) ? "PASS ***" : line;

            Log.Error("Not connected to " + Channel + ", could not send: " + logged, logged);

            return;
        }

        if (!line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
        {
            Log.Verbose("Sending to " + Channel + ": " + line);
        }

        await _writeLock.WaitAsync();

        try
        {
            await _sender.WriteLineAsync(line);
        }
        catch (Exception e)
        {
            Log.Debug("Failed to send to " + Channel + ": " + e.Message);

            ErrorOccurred?.Invoke(this, e);
        }
        finally
        {
            // LineSent fires even when the write threw, so subscribers see attempted lines, not
            // only delivered ones.
            LineSent?.Invoke(this, line);

            _writeLock.Release();
        }
    }

    public async Task SendCommandAsync(string command)
    {
        if (!IsConnected)
        {
            var logged = command.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) ? "PASS ***" : command;

            Log.Error("Not connected to " + Channel + ", could not send command: " + logged, logged);

            return;
        }

        if (!command.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
        {
            Log.Verbose("Sending command to " + Channel + ": " + command);
        }

        await _writeLock.WaitAsync();

        try
        {
            await _sender.WriteLineAsync(command);
        }
        catch (Exception e)
        {
            Log.Debug("Failed to send command to " + Channel + ": " + e.Message);

            ErrorOccurred?.Invoke(this, e);
        }
        finally
        {
            LineSent?.Invoke(this, command);

            _writeLock.Release();
        }
    }

    /// <summary>
    /// Ends on end of stream, cancellation or an IOException. It then closes the socket, completes
    /// the channel so the dispatch loop drains what is left and stops, and raises Disconnected.
    /// </summary>
    private async Task ReceiveLoopAsync()
    {
        var token = _cts.Token;

        try
        {
            while (!token.IsCancellationRequested && _socket != null && _socket.Connected)
            {
                var line = await _receiver.ReadLineAsync();

                if (line == null)
                {
                    break;
                }

                _lastReceiveTime = Clock.UtcNow();

                // Checked again after the read so a line that arrives during shutdown is not
                // queued.
                if (token.IsCancellationRequested)
                {
                    break;
                }

                // The channel is unbounded, so TryWrite fails only once the writer has been
                // completed.
                _lineChannel.Writer.TryWrite(new TimestampedLine(line));
            }
        }
        catch (IOException ex)
        {
            Log.Verbose("Error occurred while reading data from " + Channel + ": " + ex.Message);

            ErrorOccurred?.Invoke(this, ex);
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "Connection to {Channel} was terminated; will reconnect...", Channel);

            CloseConnection();

            _lineChannel.Writer.TryComplete();

            OnDisconnected();

            throw;
        }
        finally
        {
            CloseConnection();
        }

        // Not reached when an exception other than IOException is rethrown; that catch completes
        // the channel itself.
        _lineChannel.Writer.Complete();

        Log.Debug("Stopped reading from " + Channel);

        OnDisconnected();
    }

    /// <summary>
    /// Throws if called before ConnectAsync has created the channel; after completion the line is
    /// dropped.
    /// </summary>
    public void EnqueueLine(string line)
    {
        _lineChannel.Writer.TryWrite(new TimestampedLine(line));
    }

    private async Task DispatchLoopAsync()
    {
        while (await _lineChannel.Reader.WaitToReadAsync())
        {
            if (_lineChannel.Reader.TryRead(out var line))
            {
                await ProcessLineAsync(line);
            }
        }
    }

    /// <summary>
    /// Parses one line and handles PING, PONG and RECONNECT here, passing every other command to
    /// ProcessMessage. The timing log is written only when BadgesEnabled is true.
    /// </summary>
    private async Task ProcessLineAsync(TimestampedLine line)
    {
        var sw = Stopwatch.StartNew();

        var startedAt = Clock.UtcNow();

        var message = new TwitchMessageParser(CheermotesEnabled, CheermoteCache, BadgeCache);

        message.Parse(line.Text);

        if (BadgesEnabled)
        {
            var finishedAt = Clock.UtcNow();

            var timing = string.Format("{0}ms", (finishedAt - line.Timestamp).TotalMilliseconds);

            if (message.SentAt != default(DateTime))
            {
                message.ReceivedAt = line.Timestamp;

                // Example: sent at 10:00:00.000, received at .040 and dequeued at .050 gives
                // transit 40ms and queued 50ms.
                var transit = line.Timestamp - message.SentAt;
                var queued = startedAt - message.SentAt;
                var total = finishedAt - message.SentAt;

                timing = string.Format("{0}, transit {1}ms, queued {2}ms, total {3}ms",
                                       timing,
                                       transit.TotalMilliseconds,
                                       queued.TotalMilliseconds,
                                       total.TotalMilliseconds);
            }

            Log.Verbose(string.Format("[{0}] handled in {1}ms ({2}): {3}",
                                      Channel,
                                      sw.Elapsed.TotalMilliseconds,
                                      timing,
                                      line.Text));
        }

        OnDataReceived(line.Text);

        var command = message.Command;

        if (command == "PING")
        {
            await SendCommandAsync("PONG :tmi.twitch.tv");
        }
        else if (command == "PONG")
        {
            if (_handshakeCompletion != null)
            {
                // SetResult throws if the same pending ping gets a second PONG.
                _handshakeCompletion.SetResult(true);
            }
            else
            {
                Log.Debug("Received unexpected PONG from " + Channel);
            }
        }
        else if (command == "RECONNECT")
        {
            CloseConnection();
        }
        else
        {
            ProcessMessage(message);
        }
    }

    public void MarkConnected()
    {
        State = ConnectionState.Connected;

        Connected?.Invoke(this, EventArgs.Empty);
    }

    private void OnDataReceived(string data)
    {
        if (LineReceived != null)
        {
            LineReceived(this, data);
        }
    }

    /// <summary>
    /// Clears AutoReconnect and always reports NormalClosure, whatever caused the disconnect.
    /// </summary>
    protected void OnDisconnected()
    {
        AutoReconnect = false;

        State = ConnectionState.Disconnected;

        Disconnected?.Invoke(this, WebSocketCloseStatus.NormalClosure);
    }

    private bool ValidateServerCertificate(object sender,
                                           X509Certificate certificate,
                                           X509Chain chain,
                                           SslPolicyErrors errors)
    {
        if (errors == SslPolicyErrors.None)
        {
            return true;
        }

        Log.Warning("One or more SSL policy errors occurred for {Channel}", Channel);

        // Raised with a null exception; the handshake then fails with an AuthenticationException.
        ErrorOccurred?.Invoke(this, null);

        return false;
    }

    internal struct TimestampedLine
    {
        public DateTime Timestamp;
        public string Text;

        public TimestampedLine(string text)
        {
            // Stamped with the time the line was read, before it waits in the queue, so transit
            // and queue times can be told apart.
            Timestamp = Clock.UtcNow();
            Text = text;
        }
    }
}
