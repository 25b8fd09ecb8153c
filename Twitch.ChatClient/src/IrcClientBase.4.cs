/*
 * Holds the shared state of a TLS chat connection: the socket with its reader and writer, two
 * channels that carry raw lines and then parsed messages between background loops, and the events
 * raised to subscribers. Outgoing lines pass through a one-slot semaphore, so concurrent senders
 * never interleave on the writer. Teardown closes the socket and cancels the read token, which
 * ends the read and keep-alive loops. RaiseDisconnected reports the loss as a separate step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;

public abstract partial class IrcClientBase
{
    private const string HOST = "irc.chat.twitch.tv";
    private const int SSL_PORT = 6697;

    protected static ILogger Logger => Log.ForContext(typeof(IrcClientBase));

    protected PageStore Configuration;
    protected readonly string UserName;

    /// <summary>
    /// Held around every write so that keep-alive pings, PONG replies and caller lines are each
    /// written whole and one at a time.
    /// </summary>
    private readonly SemaphoreSlim _writeSemaphore = new(1);
    /// <summary>
    /// Serializes ConnectAsync so two concurrent calls cannot both build a socket and channels.
    /// </summary>
    private readonly SemaphoreSlim _connectSemaphore = new(1);

    public event EventHandler<string> LineReceived;
    public event EventHandler<string> MessageSent;
    public event EventHandler ConnectionEstablished;
    public event EventHandler LoginCompleted;
    public event EventHandler<WebSocketCloseStatus> Disconnected;
    public event EventHandler<Exception> ErrorOccurred;

    private Socket _tcpSocket;
    private StreamReader _reader;
    private StreamWriter _writer;
    private Stream _stream;

    /// <summary>
    /// Raw lines with the time they were queued; written by the read loop and QueueMessage, drained
    /// by ProcessIncomingMessageTask, and recreated on each connect.
    /// </summary>
    private Channel<TimestampedMessage> _incomingLinesChannel;
    /// <summary>
    /// Parsed messages other than PING, PONG and RECONNECT, drained by DispatchMessagesTask into
    /// HandleMessage.
    /// </summary>
    private Channel<PageConfigLoader> _incomingMessagesChannel;

    /// <summary>
    /// Cancelled by Teardown; the read and keep-alive loops watch it to stop.
    /// </summary>
    private CancellationTokenSource _readCancellation;

    /// <summary>
    /// Set by PingAsync while one ping waits for its reply and completed when a PONG line is
    /// processed; null when no ping is waiting.
    /// </summary>
    private TaskCompletionSource<bool> _pingCompleteCompletionSource;
    /// <summary>
    /// Both timestamps drive KeepAliveTask and are reset on each successful connect.
    /// </summary>
    private DateTime _lastPingSent = DateTime.MinValue;
    private DateTime _lastReceive = DateTime.MinValue;

    /// <summary>
    /// Only cancels the five-second connect timeout delay in ConnectAsync.
    /// </summary>
    private CancellationTokenSource _disconnectCancellationToken;

    protected abstract void HandleMessage(CommandContext message);

    /// <summary>
    /// Reflects the socket state as of its last operation, so it can stay true briefly after the
    /// peer has gone.
    /// </summary>
    public bool IsConnected => _tcpSocket?.Connected == true;

    private bool _isActive;
    public bool IsActive
    {
        get => _isActive;
        protected set => _isActive = value;
    }

    public List<ChannelRecord> Channels
    {
        // Returns a copied snapshot; a null map gives an empty list.
        get => ChannelMap?.Values.ToList() ?? new();
    }

    /// <summary>
    /// This is the state of the chat client.
    /// </summary>
    public ConnectionState ConnectionState = ConnectionState.Disconnected;

    private bool _retryEnabled = true;
    public bool RetryEnabled { get => _retryEnabled; set => _retryEnabled = value; }

    /// <summary>
    /// Keys match regardless of case, so Foo and foo share one record; the map is passed to each
    /// PageConfigLoader during parsing.
    /// </summary>
    protected Dictionary<string, ChannelRecord> ChannelMap = new(StringComparer.OrdinalIgnoreCase);
    protected readonly Dictionary<string, ChannelInfo> UserMap = new();

    private bool _isAuthenticated = true;

    public bool IsAuthenticated { get => _isAuthenticated; set => _isAuthenticated = value; }

    protected IrcClientBase(string channel)
    {
        UserName = channel;
    }

    /// <summary>
    /// Does nothing once the socket has been released, so calling it from several tasks after
    /// the link drops is harmless.
    /// </summary>
    public void Teardown()
    {
        // Does not raise Disconnected itself; the read loop raises it when it exits, and other
        // callers call RaiseDisconnected directly.
        if (_tcpSocket != null)
        {
            _readCancellation?.Cancel();
            _tcpSocket?.Close();

            _tcpSocket = null;
            ConnectionState = ConnectionState.Disconnected;
        }
    }

    public async Task SendLineAsync(string line)
    {
        if (!IsConnected)
        {
            // Lines starting with PASS carry the credential, so only a masked form is logged.
            Logger.Error(UserName + " - not connected, unable to send: {Line}",
                line != null && line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) ? "PASS ***" : line);
            return;
        }

        if (!line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
            Logger.Verbose(UserName + " - SENDING: " + line);

        await _writeSemaphore.WaitAsync();

        try
        {
            try
            {
                await _writer.WriteLineAsync(line);
            }
            catch (Exception e)
            {
                Logger.Debug(UserName + " - unable to send: " + e.Message);
                ErrorOccurred?.Invoke(this, e);
            }
        }
        finally
        {
            // Raised in finally, so subscribers see the line even when the write failed and
            // ErrorOccurred was raised.
            MessageSent?.Invoke(this, line);
            _writeSemaphore.Release();
        }
    }

    public async Task SendCommandAsync(string line)
    {
        if (!IsConnected)
        {
            Logger.Error(UserName + " - not connected, unable to send: {Line}",
                line != null && line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase) ? "PASS ***" : line);
            return;
        }

        if (!line.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
            Logger.Verbose(UserName + " - SENDING: " + line);

        await _writeSemaphore.WaitAsync();

        try
        {
            try
            {
                await _writer.WriteLineAsync(line);
            }
            catch (Exception e)
            {
                Logger.Debug(UserName + " - unable to send: " + e.Message);
                ErrorOccurred?.Invoke(this, e);
            }
        }
        finally
        {
            MessageSent?.Invoke(this, line);
            _writeSemaphore.Release();
        }
    }

    public void QueueMessage(string line)
    {
        // Injects a line as if it had been read from the server; it needs the channel that
        // ConnectAsync creates, and once the read loop has completed that channel TryWrite returns
        // false and the line is dropped.
        _incomingLinesChannel.Writer.TryWrite(new TimestampedMessage(line));
    }

    public void OnConnectionEstablished()
    {
        ConnectionState = ConnectionState.Connected;
        ConnectionEstablished?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseLineReceived(string line)
    {
        LineReceived?.Invoke(this, line);
    }

    protected void RaiseDisconnected()
    {
        IsActive = false;
        ConnectionState = ConnectionState.Disconnected;
        Disconnected?.Invoke(this, WebSocketCloseStatus.NormalClosure);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool _SslOnServerValidation(object sender,
        X509Certificate certificate,
        X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
        {
            return true;
        }

        Logger.Warning("{0} - Invalid SSL/TLS certificate. Consider turning off certificate validation", UserName);
        ErrorOccurred?.Invoke(this, null);

        // Returning false makes AuthenticateAsClientAsync throw AuthenticationException, which
        // ConnectAsync catches; ErrorOccurred is raised here with a null exception.
        return false;
    }

    internal struct TimestampedMessage
    {
        public DateTime Timestamp;
        public string Text;

        /// <summary>
        /// The timestamp is taken when the line is queued, so any later processing delay shows up
        /// as queue time.
        /// </summary>
        public TimestampedMessage(string text)
        {
            Timestamp = SystemClock.UtcNow2();
            Text = text;
        }
    }
}
