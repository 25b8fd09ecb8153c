/*
 * Connects the client to a WebSocket event feed and restores its subscriptions through an API
 * client. ConnectAsync creates a cancellation source, a single-reader message channel and the
 * socket, wires the socket events to handlers, then starts a long-running reader. ResubscribeAsync
 * lists the existing subscriptions and subscribes again to each one that passes its status and
 * transport checks.
 */
using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using WebSocketSharp;

public partial class EventSubClient
{
    private async Task ResubscribeAsync()
    {
        SubscriptionListResponse subscriptions = null;
        try
        {
            // If this request fails the method returns here, so the subscription list is never
            // null inside the loop.
            subscriptions = await _apiClient.GetSubscriptionsAsync().ConfigureAwait(false);
        }
        catch (ApiRequestException)
        {
            Logger.Debug("");
            return;
        }

        Logger.Debug("");

        foreach (SubscriptionData subscription in subscriptions.Data)
        {
            if (string.Equals(subscription.Status, "", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            if (!string.Equals(subscription.Transport.Method, "", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            try
            {
                // Only the type is resent, and the first failure returns, so later entries are
                // left unsubscribed.
                await _apiClient.SubscribeAsync(subscription.Type).ConfigureAwait(false);
            }
            catch (ApiRequestException)
            {
                Logger.Debug(string.Concat(new string[] { "", subscription.Version, "", subscription.Condition, "" }));
                return;
            }
        }
    }

    public async Task<bool> ConnectAsync()
    {
        if (_connected)
        {
            return true;
        }

        // A second caller during a connect gets false at once instead of waiting.
        if (_connecting)
        {
            return false;
        }

        _connecting = true;

        Logger.Debug("");
        _cancellationTokenSource = new CancellationTokenSource();
        UnboundedChannelOptions options = new UnboundedChannelOptions();
        options.SingleReader = true;
        messageChannel = Channel.CreateUnbounded<JsonEnvelope>(options);

        _webSocket = new WebSocket("", Array.Empty<string>());
        _webSocket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
        _webSocket.OnOpen += OnSocketOpen;
        _webSocket.OnClose += OnSocketClose;
        _webSocket.OnError += OnSocketError;
        _webSocket.OnMessage += OnMessageReceived;
        // The handshake is not awaited, so the method returns true before the socket has opened.
        _webSocket.ConnectAsync();

        Task.Factory.StartNew<Task>(ProcessMessagesAsync, TaskCreationOptions.LongRunning);
        _connecting = false;

        return true;
    }
}
