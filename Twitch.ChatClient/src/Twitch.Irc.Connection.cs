/*
 * Connects a partial ShieldModeService to chat in two ways: a TCP path that connects under a new
 * principal, and a WebSocket path that opens an IRC socket to an endpoint chosen from settings.
 * The first public methods pass their arguments down a chain of wrappers, routing by ServerName.
 * Socket events update shared state (SocketAlive, IsOnline, ConnectionState) and report to
 * listeners through OnWebSocketCallback and EmitConnectionUpdated. IRC text is parsed against this
 * instance, while PING lines go to a PingController instead.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Serilog.Core;
using Twitch.ClientApi.Bootstrap;
using Twitch.ClientApi.Bootstrap.Models;
using Twitch.ClientApi.Bootstrap.Serialization;
using Twitch.Common.Channels;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.Irc;
using Twitch.Common.Models.Protobuf.Irc;
using Twitch.Common.Tcp;
using Twitch.Irc.Chatrooms;
using Twitch.Irc.Common.Callbacks;
using WebSocketSharp;

public partial class ShieldModeService : ChatClientBase
{
    /// <summary>
    /// Forwards to LoadContentResult with value fixed at 0, so on the Pubsub route
    /// ApplyShieldAction gets attempt 0.
    /// </summary>
    public async Task<bool> RequestChannelResult(string title, string category, string region,
        string locale = null)
    {
        return await LoadContentResult(title, category, region, 0, locale);
    }

    public async Task<bool> LoadContentResult(string title, string category, string region,
        int value, string locale = null)
    {
        // Only EServerName.Pubsub is routed: title and category become the login and channel of
        // ApplyShieldAction, and value becomes its attempt. Every other server name logs a warning
        // and yields false.
        switch (ServerName)
        {
            case EServerName.Pubsub:
                return await ApplyShieldAction(title, category, value);

            default:
                Logger.Warning($"Unknown socket endpoint type : {ServerName}");
                return false;
        }
    }

    public async Task<bool> ApplyShieldAction(string login, string channel, int attempt = 0,
        string id = null)
    {
        // The result depends only on whether ActiveConnection is set: null gives false, anything
        // else gives true.
        if (ActiveConnection == null)
        {
            Logger.Information("Connection failed");
            return false;
        }

        return true;
    }

    public async Task<bool> ConfirmShieldAction(string userName, string channelName)
    {
        return await CheckUserName(userName, channelName);
    }

    public async Task<bool> CheckUserName(string userName, string channelName)
    {
        // When TCP is already connected this returns false without replacing Principal, so a
        // second call does not switch identity.
        if (TcpConnection.IsConnected)
        {
            ConnectionLogger.Warning("Already connected...");
            return false;
        }

        ConnectionLogger.Information($"Connecting to server: {ServerName}");

        // Principal is replaced before connecting, so the new connection carries userName with
        // channelName.
        Principal = new TwitchPrincipal(new TwitchIdentity(userName, channelName), null);

        if (!TcpConnection.IsConnected)
            TcpConnection.Connect();

        // The result is read after Connect returns, so false means the TCP link did not come up.
        return TcpConnection.IsConnected;
    }

    public async Task<bool> SubmitShieldRequest(string channel, string roomId)
    {
        ChannelLogger.Information("Joined Channel {channel}", channel);

        var chatChannel = ChannelManager.GetChatChannel(channel);
        // The room id is stored on the ChannelManager channel before ResetShieldMode runs, so that
        // call can see it.
        chatChannel.RoomId = roomId;

        await ResetShieldMode(channel);

        return true;
    }

    public async Task<bool> ValidateShieldRequest(string userName, string channelName)
    {
        // The name is added before any socket exists, so it stays in PendingNames even if the
        // connect below fails.
        PendingNames.Add(userName);

        var endpoints = Settings.websocketEndpoints.Irc;
        var endpoint = endpoints.PickRandom(channelName);

        Connection = new WebSocket(endpoint.GetEndpoint());

        // Every line the WebSocket library logs, at any level, also triggers HandleError(this).
        Connection.Log.Output = (data, s) =>
        {
            SocketLogger.Information("Log: {state} {message}...", data.Level,
                data.Message);

            HandleError(this);
        };

        // With EmitOnPing set, protocol ping frames are also raised through OnMessage.
        Connection.EmitOnPing = true;
        Connection.WaitTime = TimeSpan.FromSeconds(10);
        Connection.Compression = CompressionMethod.Deflate;
        Connection.Origin = "https://www.twitch.tv";

        Connection.OnOpen += (o, args) =>
        {
            OpenLogger.Information("Connection opened IRC ({0})...", Connection.Url);
        };

        Connection.OnClose += (sender, args) =>
        {
            CloseLogger.Information("Connection closed IRC ({cloae})...", args);

            // SocketAlive is cleared before the Close callback runs, so listeners already see the
            // socket as dead.
            SocketAlive = false;
            var closeCallback = new WebSocketCallback
            {
                ECode = EErrorCode.None,
                EWebSocketCommand = EWebSocketCommand.Close
            };
            OnWebSocketCallback?.Invoke(this, closeCallback);
        };

        Connection.OnMessage += (o, t) =>
        {
            var json = t.Data;

            // A text frame that starts with "PING" is answered here and returns early, so it is
            // never parsed and raises no Message callback.
            if (json.StartsWith("PING", StringComparison.Ordinal))
            {
                MessageLogger.Debug("<IRC PING <<<");
                var pingController = new PingController();
                var pingRequest = new PingRequest {GroupNonce = GroupNonce};
                var ws = Connection;
                var callbackMemory = new CallbackMemory
                {
                    State = ECallbackState.Start,
                    WebSocket = ws,
                    ActualTarget = typeof(PingRequest),
                    TargetResponse = typeof(PingRequest),
                };
                pingController.Receive(pingRequest, GroupNonce,
                    callbackMemory);
                return;
            }

            MessageLogger.Information($"ENRTY-->{json}<--");
            var result = Irc
                .RootObject
                .Parse(json, ETwitchType.Ircv3, this);

            // Each entry in PendingMessages is parsed again on every incoming message. This
            // happens after the new frame is parsed and before the Message callback fires.
            foreach (var kv in PendingMessages) Irc.ParseResult(kv.Value.Message, this);

            var messageCallback = new WebSocketCallback
            {
                ECode = EErrorCode.None,
                EWebSocketCommand = EWebSocketCommand.Message
            };
            OnWebSocketCallback?.Invoke(this, messageCallback);
        };

        Connection.OnError += (o, args) =>
        {
            var ex = args.Exception;
            var msg = args.Message;

            // An error clears shield mode with the socket's message and marks the socket dead.
            // Unlike a close, it raises no WebSocketCallback.
            ClearShieldMode($"IRC[2]: Error>>{msg}<<");

            SocketAlive = false;
        };

        EmitConnectionUpdated();

        // Cancellation is checked after all handlers are attached and before the blocking connect
        // begins.
        Cancellation.CheckCanceled();

        // The connect is awaited so IsAlive reflects the handshake result; on failure false is
        // returned and ConnectionState is not set to Connected.
        await Task.Run(() => Connection.Connect());
        // IsAlive after the handshake sets both IsOnline and SocketAlive at once.
        IsOnline = SocketAlive =
            Connection.IsAlive;
        if (!SocketAlive)
            return false;

        // EmitConnectionUpdated fires a second time, now that ConnectionState has become
        // Connected.
        ConnectionState = EConnectionState.Connected;
        EmitConnectionUpdated();
        return true;
    }
}
