/*
 * Runs the background loops of a live connection. The read loop puts each server line into the
 * lines channel. The parse loop turns lines into messages, answers PING, completes a pending ping
 * on PONG, drops the link on RECONNECT and passes everything else to the dispatch loop, which
 * calls HandleMessage one message at a time. The keep-alive loop pings on a timer and tears the
 * link down when a ping goes unanswered. Ending the read loop completes both channels, which lets
 * the other two loops finish after draining.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

public partial class IrcClientBase
{
    private async Task ProcessIncomingTask()
    {
        // The writers are captured here so the finally block completes this connection's channels
        // even if a later ConnectAsync has replaced the fields.
        CancellationToken cancellationToken = _readCancellation.Token;
        var linesWriter = _incomingLinesChannel.Writer;
        var messagesWriter = _incomingMessagesChannel.Writer;

        try
        {
            try
            {
                string line;
                // Stops on a closed socket, a cancelled token, or end of stream, where
                // ReadLineAsync returns null.
                while (_tcpSocket != null && _tcpSocket.Connected && !cancellationToken.IsCancellationRequested
                       && (line = await _reader.ReadLineAsync()) != null)
                {
                    // Any line counts as activity for the 30-second idle check in KeepAliveTask.
                    _lastReceive = SystemClock.UtcNow2();

                    if (cancellationToken.IsCancellationRequested)
                        break;

                    _incomingLinesChannel.Writer.TryWrite(new TimestampedMessage(line));
                }
            }
            catch (IOException e)
            {
                Logger.Verbose(UserName + " - read failed: " + e.Message);
                ErrorOccurred?.Invoke(this, e);
            }
            catch (Exception e)
            {
                Logger.Debug(e, "{0} - Unable to receive incoming task", UserName);
                // Rethrown after the finally block has torn the connection down.
                throw;
            }
        }
        finally
        {
            // Completing the writers lets the parse and dispatch loops leave their WaitToReadAsync
            // loops once they have drained.
            Teardown();

            linesWriter.Complete();
            messagesWriter.Complete();

            Logger.Debug(UserName + " - disconnected.");
            // If the field now holds another writer, a newer connection exists, and this old loop
            // must not report it as disconnected.
            if (ReferenceEquals(_incomingLinesChannel.Writer, linesWriter))
                RaiseDisconnected();
        }
    }

    private async Task KeepAliveTask()
    {
        CancellationToken cancellationToken = _readCancellation.Token;

        while (_tcpSocket != null && _tcpSocket.Connected && !cancellationToken.IsCancellationRequested)
        {
            // Example: with steady traffic since a ping at t=0, a ping is still sent at the first
            // check after t=5 min; with no traffic since t=0, the second branch pings at the first
            // check after t=30 s, and the PONG counts as traffic and resets the idle timer.
            if (SystemClock.UtcNow2() > _lastPingSent.AddMinutes(5))
            {
                if (!await PingAsync())
                {
                    // Teardown closes the socket, which ends the read loop, and that loop raises
                    // Disconnected.
                    Teardown();
                    return;
                }

                _lastPingSent = SystemClock.UtcNow2();
            }
            else if (SystemClock.UtcNow2() > _lastReceive.AddSeconds(30))
            {
                if (!await PingAsync())
                {
                    Teardown();
                    return;
                }
            }

            try
            {
                // Teardown cancels this delay, which lands in the catch below and ends the loop.
                await Task.Delay(5000, cancellationToken).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                return;
            }
        }
    }

    private async Task<bool> PingAsync()
    {
        // Counts as success so the caller does not tear down a link that is already closed; the
        // loop condition then ends the loop.
        if (!IsConnected)
            return true;

        // Created before sending, so a PONG that arrives quickly finds a source to complete.
        _pingCompleteCompletionSource = new TaskCompletionSource<bool>();

        await SendLineAsync("PING :tmi.twitch.tv");

        using (CancellationTokenSource pingCancel = new CancellationTokenSource())
        {
            Task<bool> pongTask = _pingCompleteCompletionSource.Task;
            Task completedTask = await Task.WhenAny(pongTask, Task.Delay(5000, pingCancel.Token));

            // Cleared before returning, so a PONG that arrives after the five-second wait is
            // logged as unexpected.
            _pingCompleteCompletionSource = null;

            if (completedTask != pongTask)
            {
                Logger.Debug(UserName + " - PING timed out.");
                return false;
            }

            Logger.Verbose(UserName + " - PONG received.");
            // Stops the timeout delay's timer once the PONG has arrived first.
            pingCancel.Cancel();
        }

        return true;
    }

    private async Task ProcessIncomingMessageTask()
    {
        while (await _incomingLinesChannel.Reader.WaitToReadAsync())
        {
            // Lines are processed one at a time in arrival order; awaiting each one means a PONG
            // reply is sent before the next line is parsed.
            while (_incomingLinesChannel.Reader.TryRead(out TimestampedMessage incomingMessage))
                await ProcessIncomingMessage(incomingMessage);
        }
    }

    private async Task DispatchMessagesTask()
    {
        while (await _incomingMessagesChannel.Reader.WaitToReadAsync())
        {
            // Runs on its own loop, so a slow handler delays only dispatch and not PING replies or
            // PONG handling.
            while (_incomingMessagesChannel.Reader.TryRead(out PageConfigLoader message))
                HandleMessage(message);
        }
    }

    private async Task ProcessIncomingMessage(TimestampedMessage pendingMessage)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        DateTime processingStarted = SystemClock.UtcNow2();

        PageConfigLoader message = new PageConfigLoader(RetryEnabled, ChannelMap, UserMap);
        message.ReceivedAt = pendingMessage.Timestamp;
        message.Load(pendingMessage.Text);

        stopwatch.Stop();
        DateTime processingFinished = SystemClock.UtcNow2();

        // Queue time runs from the moment the line was queued to the end of parsing. Example: a
        // server stamp 100 ms before the read, with parsing starting 2 ms and ending 5 ms after
        // the read, logs total 5ms, transit 100ms, start 102ms, end 105ms.
        TimeSpan queueTime = processingFinished - pendingMessage.Timestamp;
        string timings = string.Format("total {0}ms", queueTime.TotalMilliseconds);

        // Latencies against the server clock are logged only when the line carried a server
        // timestamp.
        if (message.ServerTimestamp != default(DateTime))
        {
            TimeSpan transitTime = pendingMessage.Timestamp - message.ServerTimestamp;
            TimeSpan startLatency = processingStarted - message.ServerTimestamp;
            TimeSpan finishLatency = processingFinished - message.ServerTimestamp;

            timings = string.Format("{0}, transit {1}ms, start {2}ms, end {3}ms",
                timings, transitTime.TotalMilliseconds, startLatency.TotalMilliseconds,
                finishLatency.TotalMilliseconds);
        }

        Logger.Verbose(string.Format("{0} - parsed in {1}ms ({2}): {3}",
            UserName, stopwatch.Elapsed.TotalMilliseconds, timings, pendingMessage.Text));

        // Raised for every line, including PING, PONG and RECONNECT, which are not dispatched.
        RaiseLineReceived(pendingMessage.Text);
        string command = message.Command;

        if (command == "PING")
        {
            await SendCommandAsync("PONG :tmi.twitch.tv");
        }
        else if (command == "PONG")
        {
            var pingSource = _pingCompleteCompletionSource;
            if (pingSource == null)
                Logger.Debug(UserName + " - unexpected PONG received.");
            else
                pingSource.TrySetResult(true);
        }
        else if (command == "RECONNECT")
        {
            // Closing the link ends the read loop, which raises Disconnected; reconnecting is left
            // to the caller.
            Teardown();
        }
        else
        {
            message.ProcessedAt = SystemClock.UtcNow2();
            _incomingMessagesChannel.Writer.TryWrite(message);
        }
    }
}
