/*
 * Opens the EventSub WebSocket and starts a background receive loop, and deletes existing
 * subscriptions that are not enabled and use the matching transport method. ConnectAsync creates a
 * new cancellation source and message channel before it wires the socket's handlers.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
using Serilog;
using WebSocketSharp;

public partial class EventSubClient
{
    public async Task<bool> ConnectAsync()
    {
        // When already started, it returns without creating a second socket or loop.
        if (this.isStarted)
        {
            return true;
        }

        Logger.Debug("Connecting to EventSub ...");

        this.cancellationSource = new CancellationTokenSource();
        // SingleReader promises the channel only one consumer at a time.
        this.messageChannel = Channel.CreateUnbounded<PayloadEnvelope>(new UnboundedChannelOptions { SingleReader = true });

        this.socket = new WebSocket(Consts.EventSubUrl);
        this.socket.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
        this.socket.OnOpen += this.OnSocketOpen;
        this.socket.OnClose += this.OnSocketClose;
        this.socket.OnError += this.OnSocketError;
        this.socket.OnMessage += this.OnSocketMessage;

        // WebSocketSharp connects in the background; success or failure arrives through the
        // OnOpen, OnError and OnClose handlers.
        this.socket.ConnectAsync();

        // LongRunning hints that the loop should get its own thread; the returned task is
        // discarded.
        _ = Task.Factory.StartNew<Task>(this.RunReceiveLoop, TaskCreationOptions.LongRunning);

        return true;
    }

    public async Task VerifySubscriptionsAsync()
    {
        EventSubResponse subscriptions;
        try
        {
            subscriptions = await this.apiClient.GetExistingSubscriptionsAsync().ConfigureAwait(false);
        }
        catch (TwitchApiError)
        {
            Logger.Debug("Exception getting existing subscriptions");
            // If the list cannot be fetched, nothing is deleted.
            return;
        }

        Logger.Debug("Have existing subscriptions");

        foreach (var existingSubscription in subscriptions.Data)
        {
            // Enabled subscriptions are kept.
            if (string.Equals(existingSubscription.Status, "enabled", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            if (!string.Equals(existingSubscription.Transport.Method, "TRANSPORT_METHOD", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            try
            {
                await this.apiClient.DeleteExistingSubscriptionAsync(existingSubscription.Id).ConfigureAwait(false);
            }
            catch (TwitchApiError)
            {
                Logger.Debug($"Exception deleting subscription: {existingSubscription.Type} {existingSubscription.Version}");
                // The first failed delete stops the loop, so later subscriptions are left in
                // place.
                return;
            }
        }
    }
}
