/*
 * Exposes a thread-safe MessageReceived event, raises connection, close, disconnect and error
 * notifications, and runs a keep-alive timer. Each ScheduleReconnect call cancels the pending
 * delay and starts a fresh one, and only a delay that runs out without being canceled leads to
 * Disconnect. ChannelMessage pairs a JSON payload with the time it was wrapped.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

public partial class TwitchEventSubClient
{
    public event EventHandler<GalleryOpenedArgs> MessageReceived
    {
        // Lock-free add: the handler is combined onto a snapshot and published with
        // CompareExchange. If another thread changed the field in the meantime, the loop retries
        // with the value CompareExchange returned, so no concurrent subscription is lost.
        add
        {
            EventHandler<GalleryOpenedArgs> current = messageReceivedHandler;
            EventHandler<GalleryOpenedArgs> original;
            do
            {
                original = current;
                var combined = (EventHandler<GalleryOpenedArgs>)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref messageReceivedHandler, combined, original);
            }
            while (!ReferenceEquals(current, original));
        }
        // This is the same retry loop as add, except that value is removed from the snapshot
        // instead of combined onto it.
        remove
        {
            EventHandler<GalleryOpenedArgs> current = messageReceivedHandler;
            EventHandler<GalleryOpenedArgs> original;
            do
            {
                original = current;
                var remaining = (EventHandler<GalleryOpenedArgs>)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref messageReceivedHandler, remaining, original);
            }
            while (!ReferenceEquals(current, original));
        }
    }

    private void ScheduleReconnect()
    {
        // Cancelling the previous delay makes its NotOnCanceled continuation skip, so only the
        // newest timer can call Disconnect.
        if (keepAliveTask != null)
        {
            cancellationSource.Cancel();
        }

        cancellationSource = new CancellationTokenSource();
        keepAliveTask = Task.Delay(keepAliveTimeout, cancellationSource.Token);
        keepAliveTask.ContinueWith(HandleReconnectDelay, TaskContinuationOptions.NotOnCanceled);
    }

    public void RaiseConnected()
    {
        connectedHandler?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseClosed(WebSocketCloseStatus arg)
    {
        closedHandler?.Invoke(this, arg);
    }

    public void RaiseDisconnected()
    {
        closed?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseError(Exception arg)
    {
        errorHandler?.Invoke(this, arg);
    }

    private void HandleReconnectDelay(Task t)
    {
        Disconnect();
    }

    internal struct ChannelMessage
    {
        public DateTime timestamp;
        public JObject payload;

        public ChannelMessage(JObject payload)
        {
            timestamp = Clock.Now();
            this.payload = payload;
        }
    }
}
