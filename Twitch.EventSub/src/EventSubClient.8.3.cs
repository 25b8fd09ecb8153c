/*
 * Drains queued load requests and registers a batch of subscriptions with the API for the current
 * session. ReceiveLoop handles whatever requests are already buffered without awaiting, and waits
 * only when the reader is empty. Subscribe replaces the stored subscription list with the batch,
 * then subscribes each entry in order. The first API failure stops the batch, unsubscribes
 * everything and skips the completion callback.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;

public partial class EventSubClient
{
    private async Task ReceiveLoop()
    {
        for (; ; )
        {
            LoadRequest
                request
                ;
            // TryRead takes an already-buffered request without awaiting, and continue checks
            // again, so a backlog is handled in one pass.
            if (_requests
                .Reader
                .TryRead(out
                    request))
            {
                HandleRequest(
                    request
                    );
                continue;
            }

            // WaitToReadAsync returns false only once the channel is completed and empty, which is
            // the loop's only exit; true sends control back to TryRead.
            if (await _requests
                    .Reader
                    .WaitToReadAsync())
                continue;
            break;
        }
    }

    private async Task Subscribe(
        List<SubscriptionRequest> subscriptions)
    {
        Logger.Debug(string.Format(Module.s<string>(903841431), subscriptions.Count));

        // The session id is read once, so every request in this batch names the same session.
        var sessionId = _session.Id;

        _subscriptions.Clear();
        _subscriptions.AddRange(subscriptions);

        foreach (var currentSubscription in _subscriptions)
        {
            try
            {
                var response
                    = await _api
                        .SubscribeAsync(
                            currentSubscription.Type,
                            currentSubscription.Version,
                            currentSubscription.Condition,
                            sessionId);
            }
            catch (TwitchApiUnauthorized)
            {
                Logger.Debug(Module.s<string>(-1157394693) + currentSubscription.Type + Module.p<string>(1480226537) + currentSubscription.Version + Module.s<string>(1773391279));
                // An unauthorized response ends the whole batch, not just this entry, and the
                // earlier successful subscriptions are undone.
                UnsubscribeAll();
                // just stop as we can't use the api
                return;
            }
            catch (TwitchApiError)
            {
                Logger.Debug(Module.r<string>(578529443) + currentSubscription.Type + Module.s<string>(439138231) + currentSubscription.Version + Module.p<string>(1308411031));
                // Any other API error is handled in the same way, so the batch ends with either
                // all subscriptions or none.
                UnsubscribeAll();
                return;
            }
        }

        // This is reached only when every call succeeded, and right away when the list is empty.
        OnSubscriptionsCompleted();
    }
}
