using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
using WebSocketSharp;

public partial class TwitchEventSubClient
{
    public async Task<bool> Connect()
    {
        if (IsSocketOpen)
        {
            return true;
        }

        if (isStopping || (socket != null && socket.ReadyState == WebSocketState.Connecting))
        {
            return false;
        }

        // The flag is raised while the socket is built, so a second Connect call in that window
        // returns false instead of creating another socket.
        isStopping = true;
        Logger.Debug("[Twitch][EventSub] Trying to connect to EventSub...");
        cancellation = new CancellationTokenSource();
        // Each connection gets a fresh channel and token source. The channel declares a single
        // reader, so only one consumer may read it.
        messageChannel = Channel.CreateUnbounded<ChannelMessage>(new() {SingleReader = true});
        socket = new WebSocket(EventSubUrl);

        // WebSocketSharp has no SslConfiguration on a ws:// address (the stand-in).
        if (EventSubUrl.StartsWith("wss"))
            socket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;

        socket.OnOpen += OnSocketOpened;
        socket.OnClose += OnSocketClosed;
        socket.OnError += OnSocketError;
        socket.OnMessage += OnMessageReceived;
        // ConnectAsync does not wait for the handshake, so the true returned below means the
        // attempt began, not that the socket is open.
        // WebSocketSharp's ConnectAsync uses delegate BeginInvoke, which .NET does not support; the
        // same connect runs on the thread pool instead.
        Task.Run(socket.Connect);
        Task.Factory.StartNew(ReadChannelAsync, TaskCreationOptions.LongRunning);
        isStopping = false;
        return true;
    }

    public async Task ProcessEventsAsync()
    {
        EventSubResponse response = null;
        try
        {
            response = await context.GetEventSubsAsync().ConfigureAwait(false);
        }
        catch (TwitchApiError)
        {
            Logger.Debug("[Twitch][EventSub] Couldn't get subscriptions");
            return;
        }

        Logger.Debug("[Twitch][EventSub] Checking subscriptions...");
        foreach (var el in response.Data)
        {
            // Enabled subscriptions and those on other transports are left alone; only the rest
            // are passed on.
            if (string.Equals(el.Status, "enabled", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            if (!string.Equals(el.Transport.Method, "websocket", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            try
            {
                await context.HasSubscriptionAsync(el.Id).ConfigureAwait(false);
            }
            catch (TwitchApiError)
            {
                Logger.Debug("[Twitch][EventSub] Couldn't process subscription " + el.Type + " v" + el.Version + ", stopping");
                // One failure ends the whole pass, so later entries in the list go unchecked.
                return;
            }
        }
    }
}
