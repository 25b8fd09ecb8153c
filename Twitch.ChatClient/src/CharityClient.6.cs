/*
 * Paces queued requests and turns incoming IRC messages into client events. EnqueueRequest adds an
 * item to pendingRequests and starts processing on the thread pool after a delay. That delay is
 * worked out from the time of the previous call, which LastRequestTime keeps in lastPollTime.
 * RaiseEvents and RaiseNotification check message tags and invoke the matching handler, and do
 * nothing when that handler is null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public partial class CharityClient : IrcClientBase
{
    public static readonly string ApiBaseAddress = Module.r<string>(-62119645);

    /// <summary>
    /// The time the last request was queued
    /// </summary>
    private DateTime LastRequestTime
    {
        get
        {
            // LastRequestTime is only a wrapper over lastPollTime, so writing either one changes
            // the same state.
            return lastPollTime;
        }
        set
        {
            lastPollTime = value;
        }
    }

    /// <summary>
    /// Marks the client as authenticated and informs listeners
    /// </summary>
    /// <param name="message"></param>
    private void MarkStopped(IrcMessage message)
    {
        // The flag is set before logging and OnConnected, so anything OnConnected triggers already
        // sees IsAuthenticated as true.
        IsAuthenticated = true;
        Logger.Information(Module.o<string>(-1979404613) + UserName + Module.p<string>(-1536349470));
        OnConnected();
    }

    /// <summary>
    /// Queues a request, keeping at least 50ms between requests
    /// </summary>
    /// <param name="item"></param>
    private void EnqueueRequest(CacheItem item)
    {
        // The previous source is cancelled before being replaced, so work holding its token sees
        // cancellation.
        cancelSource.Cancel();
        cancelSource = new CancellationTokenSource();

        int delay = 50;
        DateTime now = DateTime.UtcNow;
        TimeSpan elapsed = now.Subtract(LastRequestTime);

        // A call 20ms after the previous one waits 30ms, while a call 80ms later keeps the full
        // 50ms.
        if (elapsed.TotalMilliseconds < delay)
        {
            delay -= (int)elapsed.TotalMilliseconds;
        }

        pendingRequests.Add(item);
        // Processing is not awaited, so this method returns at once.
        Task.Run(() => ProcessPendingRequestsAsync(delay));

        // Stored after scheduling, so the next call measures from this call's time.
        LastRequestTime = now;
    }

    /// <summary>
    /// Raises the timeout, ban or clear events for a message
    /// </summary>
    /// <param name="message"></param>
    private void RaiseEvents(IrcMessage message)
    {
        // Messages without this tag raise onCompleted with empty arguments and stop here.
        if (!message.Tags.ContainsKey(Module.r<string>(-618984662)))
        {
            if (onCompleted != null)
            {
                onCompleted.Invoke(this, EventArgs.Empty);
            }
            return;
        }

        string userId = message.Tags[Module.s<string>(466145715)];

        if (message.Tags.ContainsKey(Module.o<string>(-1764107980)))
        {
            if (onMessage != null)
            {
                // int.Parse throws on a non-numeric tag value.
                int duration = int.Parse(message.Tags[Module.p<string>(993578016)]);
                string userName = message.Trailing;

                var notice = new TimedNotice()
                {
                    UserId = userId,
                    UserName = userName,
                    Duration = duration
                };

                onMessage.Invoke(this, notice);
            }
            return;
        }

        // Messages that have the first tag but not the second raise onStatus.
        if (onStatus != null)
        {
            string userName = message.Trailing;

            var status = new StatusEventArgs()
            {
                UserId = userId,
                UserName = userName
            };

            onStatus.Invoke(this, status);
        }
    }

    /// <summary>
    /// Raises the notification for a removed message
    /// </summary>
    /// <param name="message"></param>
    private void RaiseNotification(IrcMessage message)
    {
        string targetId;
        // Raised only when a handler is attached and this tag exists; the user name tag is then
        // read with no presence check.
        if (onNotification != null && message.Tags.TryGetValue(Module.o<string>(-1608197448), out targetId))
        {
            string userName = message.Tags[Module.p<string>(-1755322483)];

            var reply = new MessageReply()
            {
                UserName = userName,
                TargetMessageId = targetId,
                Message = message.Trailing
            };

            onNotification.Invoke(this, reply);
        }
    }
}
