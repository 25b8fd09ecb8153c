/*
 * Tracks subscribers to StatusChanged without locks, runs a cancellable delay that ends in
 * Disconnect, raises connection events to optional handlers, and wraps JSON payloads with a UTC
 * creation time.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class AsyncTaskRunner
{
    public event EventHandler<SessionEventArgs> StatusChanged
    {
        add
        {
            EventHandler<SessionEventArgs> current = statusChangedHandler;
            EventHandler<SessionEventArgs> previous;
            // Retries the combine until no other thread has replaced the field between the read
            // and the swap, so concurrent subscriptions are not lost; CompareExchange returns the
            // value it found, which equals previous only when the swap succeeded.
            do
            {
                previous = current;
                var combined = (EventHandler<SessionEventArgs>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref statusChangedHandler, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler<SessionEventArgs> current = statusChangedHandler;
            EventHandler<SessionEventArgs> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<SessionEventArgs>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref statusChangedHandler, reduced, previous);
            }
            while (current != previous);
        }
    }

    private void RestartDelayTimer()
    {
        if (null != loopTask)
        {
            // Cancelling the previous delay keeps its continuation from running, because that
            // continuation is registered with NotOnCanceled; without this, each restart would
            // leave an earlier Disconnect pending.
            cancelSource.Cancel();
        }

        cancelSource = new CancellationTokenSource();

        loopTask = Task.Delay(reconnectDelay, cancelSource.Token);
        loopTask.ContinueWith(OnDelayElapsed, TaskContinuationOptions.NotOnCanceled);
    }

    public void RaiseOpened()
    {
        openedHandler?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseCloseStatus(WebSocketCloseStatus closeStatus)
    {
        closeStatusHandler?.Invoke(this, closeStatus);
    }

    public void RaiseClosed()
    {
        closedHandler?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseError(Exception ex)
    {
        errorHandler?.Invoke(this, ex);
    }

    private void OnDelayElapsed(Task previousTask)
    {
        Disconnect();
    }

    internal struct QueuedMessage
    {
        public DateTime Timestamp;

        public JObject Payload;

        public QueuedMessage(JObject payload)
        {
            // The time is stamped once, when the message is built, not when it is later handled.
            Timestamp = GetTimestamp();
            Payload = payload;
        }

        internal static DateTime GetTimestamp()
        {
            return Clock.GetUtcNow();
        }
    }
}
