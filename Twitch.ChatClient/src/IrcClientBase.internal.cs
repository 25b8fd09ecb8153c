/*
 * Opens the server connection in stages: a TCP connect raced against a five-second timeout, then a
 * TLS 1.2 handshake, then the reader, writer and background loops that run the session. Each
 * handled failure closes the socket, raises Disconnected and returns false. The connect semaphore
 * is released however the method exits.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

public partial class IrcClientBase
{
    public async Task<bool> ConnectAsync()
    {
        await _connectSemaphore.WaitAsync();

        try
        {
            // Returns early without touching the channels or loops of the live connection.
            if (IsConnected)
            {
                Logger.Debug(UserName + " - already connected.");
                return true;
            }

            Logger.Debug(UserName + " - connecting...");

            // A new token, new channels and a new socket are made for each attempt, so loops left
            // over from an earlier connection keep their own channels and can tell they were
            // replaced.
            _readCancellation = new CancellationTokenSource();

            _incomingLinesChannel = Channel.CreateUnbounded<TimestampedMessage>(
                new UnboundedChannelOptions { SingleReader = true });
            _incomingMessagesChannel = Channel.CreateUnbounded<PageConfigLoader>(
                new UnboundedChannelOptions { SingleReader = true });

            _tcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            _disconnectCancellationToken = new CancellationTokenSource();

            ConnectionState = ConnectionState.Connecting;

            Task<bool> connectTask = ConnectInternalAsync(_disconnectCancellationToken.Token);
            // Example: if the TCP connect is still pending after 5000 ms, the delay finishes first
            // and the attempt is abandoned.
            Task timeoutTask = Task.Delay(5000, _disconnectCancellationToken.Token);

            Task completedTask = await Task.WhenAny(connectTask, timeoutTask).ConfigureAwait(false);

            if (completedTask == timeoutTask)
            {
                _disconnectCancellationToken.Dispose();
                Teardown();
                RaiseDisconnected();
                return false;
            }

            bool connected = await connectTask.ConfigureAwait(false);

            // Cancelling stops the pending timeout delay so its timer does not linger.
            _disconnectCancellationToken.Cancel();
            _disconnectCancellationToken.Dispose();

            if (!connected)
            {
                Teardown();
                RaiseDisconnected();
                return false;
            }

            // The NetworkStream owns the socket, so closing the stream also closes the socket.
            _stream = new NetworkStream(_tcpSocket, true);

            SslStream sslStream = new SslStream(_stream, true, _SslOnServerValidation);
            // The certificate is checked by _SslOnServerValidation, and revocation checking is on.
            await sslStream.AuthenticateAsClientAsync(HOST, null,
                SslProtocols.Tls12, true).ConfigureAwait(false);
            _stream = sslStream;

            _reader = new StreamReader(_stream, Encoding.UTF8);
            // IRC lines end in CRLF, and AutoFlush sends each line as soon as it is written.
            _writer = new StreamWriter(_stream) { NewLine = "\r\n", AutoFlush = true };

            // StartNew with an async delegate returns an outer task that completes at the
            // delegate's first await, so these loops are not awaited and LongRunning covers only
            // their start.
            Task.Factory.StartNew<Task>(ProcessIncomingTask, TaskCreationOptions.LongRunning);
            Task.Factory.StartNew<Task>(ProcessIncomingMessageTask, TaskCreationOptions.LongRunning);
            Task.Factory.StartNew<Task>(DispatchMessagesTask, TaskCreationOptions.LongRunning);

            // Reset before the keep-alive loop starts; left at MinValue, the current time would
            // already exceed both limits and the loop would ping at once.
            _lastPingSent = SystemClock.UtcNow2();
            _lastReceive = SystemClock.UtcNow2();

            Task.Factory.StartNew<Task>(KeepAliveTask, TaskCreationOptions.LongRunning);

            // Raised once TLS is up; no login lines are sent here.
            LoginCompleted?.Invoke(this, EventArgs.Empty);

            return true;
        }
        catch (IOException e)
        {
            Logger.Error(e, "{0} - reconnect failed...", UserName);

            ErrorOccurred?.Invoke(this, e);
            Teardown();
            RaiseDisconnected();

            return false;
        }
        catch (SocketException e)
        {
            Logger.Error(e, "{0} - reconnect failed...", UserName);

            ErrorOccurred?.Invoke(this, e);
            Teardown();
            RaiseDisconnected();

            return false;
        }
        catch (AuthenticationException e)
        {
            Logger.Error(e, "{0} - reconnect failed...", UserName);

            ErrorOccurred?.Invoke(this, null);
            Teardown();
            RaiseDisconnected();
            return false;
        }
        finally
        {
            // Exception types other than the three caught above propagate to the caller after this
            // release, without teardown.
            _connectSemaphore.Release();
        }
    }

    private async Task<bool> ConnectInternalAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Failures other than SocketException propagate and surface when ConnectAsync awaits
            // this task.
            await _tcpSocket.ConnectAsync(HOST, SSL_PORT);
        }
        catch (SocketException e)
        {
            Logger.Error(e, "{0} - connection failed...", UserName);

            ErrorOccurred?.Invoke(this, e);
            return false;
        }

        Logger.Verbose(UserName + " - socket connected.");
        return true;
    }
}
