/*
 * Holds the event plumbing and connection timeout for the state machine. The three public events
 * store their handlers in backing fields and update them with a lock-free compare-and-swap, so
 * subscribing and unsubscribing from several threads loses no handler. The Raise methods invoke
 * the other handler fields only when someone is subscribed. ScheduleRetry starts or restarts a
 * delay whose completion calls Disconnect, so the connection stays up only while the delay keeps
 * being restarted before it runs out.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class EventStateMachine
{
    #region EventPublisher
    /// <summary>
    /// Occurs when the status changes
    /// </summary>
    public event EventHandler<StatusEventArgs> StatusChanged
    {
        add
        {
            // The field is read once into a local, and a combined delegate is built from that
            // snapshot; the field is never changed in place.
            EventHandler<StatusEventArgs> current = statusChangedHandler;
            EventHandler<StatusEventArgs> previous;
            do
            {
                previous = current;
                // CompareExchange stores the combined delegate only if the field still holds the
                // snapshot. If another thread changed it in between, the returned value differs,
                // the loop repeats with that newer value, and neither handler is lost.
                current = System.Threading.Interlocked.CompareExchange(ref statusChangedHandler, (EventHandler<StatusEventArgs>)Delegate.Combine(previous, value), previous);
            } while (current != previous);
        }
        remove
        {
            // Same retry loop as add, but it uses Delegate.Remove. Removing a handler that was
            // never added leaves the list as it is.
            EventHandler<StatusEventArgs> current = statusChangedHandler;
            EventHandler<StatusEventArgs> previous;
            do
            {
                previous = current;
                current = System.Threading.Interlocked.CompareExchange(ref statusChangedHandler, (EventHandler<StatusEventArgs>)Delegate.Remove(previous, value), previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Occurs when data is published
    /// </summary>
    public event EventHandler<DataEventArgs> ErrorOccurred
    {
        add
        {
            // These accessors read and write bitsHandler, so handlers given to ErrorOccurred are
            // stored there.
            EventHandler<DataEventArgs> current = bitsHandler;
            EventHandler<DataEventArgs> previous;
            do
            {
                previous = current;
                current = System.Threading.Interlocked.CompareExchange(ref bitsHandler, (EventHandler<DataEventArgs>)Delegate.Combine(previous, value), previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<DataEventArgs> current = bitsHandler;
            EventHandler<DataEventArgs> previous;
            do
            {
                previous = current;
                current = System.Threading.Interlocked.CompareExchange(ref bitsHandler, (EventHandler<DataEventArgs>)Delegate.Remove(previous, value), previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Indicates that the connection has been closed
    /// </summary>
    public event EventHandler<ClosedEventArgs> ConnectionClosed
    {
        add
        {
            // These accessors read and write clipHandler, so handlers given to ConnectionClosed
            // are stored there.
            EventHandler<ClosedEventArgs> current = clipHandler;
            EventHandler<ClosedEventArgs> previous;
            do
            {
                previous = current;
                current = System.Threading.Interlocked.CompareExchange(ref clipHandler, (EventHandler<ClosedEventArgs>)Delegate.Combine(previous, value), previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler<ClosedEventArgs> current = clipHandler;
            EventHandler<ClosedEventArgs> previous;
            do
            {
                previous = current;
                current = System.Threading.Interlocked.CompareExchange(ref clipHandler, (EventHandler<ClosedEventArgs>)Delegate.Remove(previous, value), previous);
            } while (current != previous);
        }
    }
    #endregion

    /// <summary>
    /// Restarts the timeout after which the connection is dropped
    /// </summary>
    private void ScheduleRetry()
    {
        // Cancelling the earlier token ends its delay as cancelled, so its NotOnCanceled
        // continuation never runs and the old timer cannot disconnect.
        if (delayTask != null)
        {
            /// Cancel the existing one
            delayCancellation.Cancel();
        }

        /// Restart the tracker
        delayCancellation = new CancellationTokenSource();
        // A fresh token source is needed because a cancelled one cannot be reused. The new delay
        // runs for the full reconnectDelay from this call.
        delayTask = Task.Delay(reconnectDelay, delayCancellation.Token);
        // OnDelayCompleted runs only if the delay runs to the end. It is skipped if a later
        // ScheduleRetry cancels the delay first.
        delayTask.ContinueWith(OnDelayCompleted, TaskContinuationOptions.NotOnCanceled);
    }

    /// <summary>
    /// Raises the connect event to indicate status
    /// </summary>
    public void RaiseOpened()
    {
        // With no subscribers the handler field is null, and the call does nothing.
        if (connectedHandler != null)
            connectedHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the disconnect event to indicate status
    /// </summary>
    private void RaiseClosing(WebSocketCloseStatus status)
    {
        // Passes the WebSocket close status straight to the subscribers.
        if (closedHandler2 != null)
            closedHandler2(this, status);
    }

    /// <summary>
    /// Raises the closed event to indicate status
    /// </summary>
    public void RaiseClosed()
    {
        if (closedHandler != null)
            closedHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the error event to notify objects about the error
    /// </summary>
    private void RaiseError(Exception exception)
    {
        // Subscribers receive the exception object itself. If nobody is subscribed, the exception
        // is not reported here.
        if (errorHandler != null)
            errorHandler(this, exception);
    }

    /// <summary>
    /// Called when the timeout has elapsed without being restarted
    /// </summary>
    /// <param name="task"></param>
    private void OnDelayCompleted(Task task)
    {
        // The delay task is ignored. Reaching this point only means the timeout ran out without
        // being restarted.
        Disconnect();
    }

    /// <summary>
    /// Pairs a parsed JSON payload with the time it was wrapped.
    /// </summary>
    internal struct JsonMessage
    {
        public DateTime Timestamp;
        public JObject Payload;

        public JsonMessage(JObject payload)
        {
            // The timestamp is taken at construction from TimeProvider, not from any time inside
            // the payload.
            Timestamp = TimeProvider.GetCurrentTime();
            Payload = payload;
        }
    }
}
