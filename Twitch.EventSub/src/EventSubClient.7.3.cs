/*
 * Opens the EventSub websocket and prunes subscriptions through the API. ConnectAsync returns
 * early if _isConnected is set. Otherwise it builds a fresh cancellation source and a
 * single-reader channel of LoadRequest, wires the socket handlers, starts the connect and launches
 * RunAsync. ValidateSubscriptions fetches the subscription list and unsubscribes each webhook
 * subscription that is not enabled.
 */
using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
using WebSocketSharp;
using Task = System.Threading.Tasks.Task;

/// <summary>
/// The EventSub client based on websocket. https://dev.twitch.tv/docs/eventsub
/// </summary>
public partial class EventSubClient
{
    /// <summary>
    /// Connect the websocket to server
    /// </summary>
    public async Task<bool> ConnectAsync()
    {
        if (_isConnected)
        {
            return true;
        }

        Log.Debug("already connected");

        Connection = new CancellationTokenSource();
        // SingleReader tells the channel it will have one consumer. The channel and token source
        // are replaced on every new connection.
        _channel = System.Threading.Channels.Channel.CreateUnbounded<LoadRequest>(
            new System.Threading.Channels.UnboundedChannelOptions { SingleReader = true }
        );

        WebSocketClient = new WebSocket("wss://eventsub-beta.wss.twitch.tv/ws", Array.Empty<string>());
        WebSocketClient.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
        // Handlers are attached before connecting so the open event and early messages reach them.
        WebSocketClient.OnOpen += WsClient_Opened;
        WebSocketClient.OnClose += WsClient_Closed;
        WebSocketClient.OnError += WsClient_ErrorReceived;
        WebSocketClient.OnMessage += WsClient_MessageReceived;

        // WebSocketSharp's ConnectAsync returns without waiting, so the true returned below means
        // the connect was started, not that it finished.
        WebSocketClient.ConnectAsync();

        // LongRunning hints the scheduler to give RunAsync its own thread instead of a pool
        // thread.
        _ = Task.Factory.StartNew(RunAsync, TaskCreationOptions.LongRunning);

        return true;
    }

    public async Task ValidateSubscriptions()
    {
        EventSubResponse obj;
        try
        {
            // If this throws TwitchApiError, nothing is unsubscribed and the method simply
            // returns.
            obj = await _TwitchApi.GetEventSubSubscriptionAsync().ConfigureAwait(false);
        }
        catch (TwitchApiError)
        {
            Log.Debug("Subscription Validation error");
            return;
        }

        Log.Debug("Subscription Validation Request Begin");

        foreach (var subscription in obj.Data)
        {
            // A websocket subscription or an enabled webhook is skipped, so only webhook entries
            // that are not enabled reach the unsubscribe call.
            if (!string.Equals(subscription.Transport.Method, "webhook", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            if (string.Equals(subscription.Status, "enabled", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            try
            {
                await _TwitchApi.UnsubscribeEventSubEvent(subscription.Id).ConfigureAwait(false);
            }
            catch (TwitchApiError)
            {
                Log.Debug($"Stale websocket association unsubscribed {subscription.Type}_{subscription.Version}");
                // A failed unsubscribe ends the whole loop, so later entries in obj.Data are not
                // processed.
                return;
            }
        }
    }
}
