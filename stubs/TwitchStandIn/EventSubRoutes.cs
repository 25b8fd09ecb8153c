// Stands in for Twitch EventSub over websocket: the Helix subscription routes
// (/helix/eventsub/subscriptions: POST create for a websocket session, GET list, DELETE ?id=; the
// list also answers at /api/v3/event_sub_subscriptions, the path TwitchApiClient.GetEventSubsAsync
// calls) on the store's "eventsub_subscriptions" table, and the EventSub websocket at /ws
// (eventsub.wss.twitch.tv/ws): session_welcome with the session id and keepalive_timeout_seconds
// (from ?keepalive_timeout_seconds=, default 10), a session_keepalive every that many seconds
// (none with the stand-in's own ?silent=1, to let a client's keepalive watchdog fire), and
// notifications for the subscriptions that the Helix route made for that session. When a session
// closes, its subscriptions turn "websocket_disconnected", as Twitch marks them.
// POST /trigger with {"type": ..., "event": {...}} sends that event to every connected session
// holding an enabled subscription of the type; with {"type": ..., "status": reason} instead, those
// subscriptions turn to that status and their sessions get a revocation message, as Twitch sends when
// it revokes one. POST /ws/reconnect[?session_id=] sends session_reconnect (keepalive_timeout_seconds
// null, as Twitch sends it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class EventSubRoutes
{
    private const string Table = "eventsub_subscriptions";

    private sealed class Session
    {
        public string Id;
        public string ConnectedAt = DateTime.UtcNow.ToString("o");
        public WebSocket Socket;
        public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1);
    }

    private static readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

    public static void Map(WebApplication app, Store store)
    {
        app.MapPost("/helix/eventsub/subscriptions", async (HttpRequest request) =>
        {
            if (!HelixRoutes.Authorized(request, store)) return HelixRoutes.Unauthorized();
            var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync())?.AsObject();
            var type = (string)body?["type"];
            var method = (string)body?["transport"]?["method"];
            var sessionId = (string)body?["transport"]?["session_id"];
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty((string)body["version"]) || method != "websocket")
                return HelixRoutes.Error(400, "type, version and a websocket transport are required");
            lock (sessions)
                if (!sessions.ContainsKey(sessionId ?? ""))
                    return HelixRoutes.Error(400, "websocket transport session does not exist or has already disconnected");
            var condition = body["condition"]?.DeepClone() ?? new JsonObject();
            lock (store.Lock)
            {
                var duplicate = store.Table(Table).OfType<JsonObject>().Any(s => (string)s["type"] == type
                    && (string)s["transport"]["session_id"] == sessionId && s["condition"].ToJsonString() == condition.ToJsonString());
                if (duplicate)
                    return HelixRoutes.Error(409, "subscription already exists");
                var subscription = new JsonObject
                {
                    ["id"] = Guid.NewGuid().ToString(),
                    ["status"] = "enabled",
                    ["type"] = type,
                    ["version"] = (string)body["version"],
                    ["condition"] = condition,
                    ["created_at"] = DateTime.UtcNow.ToString("o"),
                    ["transport"] = new JsonObject { ["method"] = "websocket", ["session_id"] = sessionId, ["connected_at"] = DateTime.UtcNow.ToString("o") },
                    ["cost"] = 0,
                };
                store.Table(Table).Add(subscription);
                return Results.Text(new JsonObject { ["data"] = new JsonArray(subscription.DeepClone()), ["total"] = store.Table(Table).Count, ["total_cost"] = 0, ["max_total_cost"] = 10 }.ToJsonString(), "application/json", statusCode: 202);
            }
        });

        IResult List(HttpRequest request)
        {
            if (!HelixRoutes.Authorized(request, store)) return HelixRoutes.Unauthorized();
            lock (store.Lock)
                return HelixRoutes.Data(store.Table(Table).OfType<JsonObject>()
                    .Where(s => !request.Query.ContainsKey("status") || (string)s["status"] == request.Query["status"])
                    .Where(s => !request.Query.ContainsKey("type") || (string)s["type"] == request.Query["type"])
                    .Select(s => s.DeepClone()).ToList());
        }
        app.MapGet("/helix/eventsub/subscriptions", List);
        app.MapGet("/api/v3/event_sub_subscriptions", List);

        app.MapDelete("/helix/eventsub/subscriptions", (HttpRequest request) =>
        {
            if (!HelixRoutes.Authorized(request, store)) return HelixRoutes.Unauthorized();
            lock (store.Lock)
            {
                var subscription = store.Table(Table).OfType<JsonObject>().FirstOrDefault(s => (string)s["id"] == request.Query["id"]);
                if (subscription == null)
                    return HelixRoutes.Error(404, "subscription not found");
                store.Table(Table).Remove(subscription);
                return Results.StatusCode(204);
            }
        });

        app.Map("/ws", async context =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            int.TryParse(context.Request.Query["keepalive_timeout_seconds"], out var keepalive);
            if (keepalive <= 0) keepalive = 10;
            var silent = context.Request.Query["silent"] == "1";
            var session = new Session { Id = Guid.NewGuid().ToString("N"), Socket = await context.WebSockets.AcceptWebSocketAsync() };
            lock (sessions) sessions[session.Id] = session;
            using var stop = new CancellationTokenSource();
            try
            {
                // The welcome goes out a moment after the upgrade, as over a network: WebSocketSharp
                // (netstandard 1.0.1) hands a message that arrives while its OnOpen runs to a delegate
                // BeginInvoke, which .NET does not support, and the message is lost.
                await Task.Delay(250);
                await SendAsync(session, "session_welcome", new JsonObject
                {
                    ["session"] = new JsonObject
                    {
                        ["id"] = session.Id,
                        ["status"] = "connected",
                        ["connected_at"] = session.ConnectedAt,
                        ["keepalive_timeout_seconds"] = keepalive,
                        ["reconnect_url"] = null,
                        ["recovery_url"] = null,
                    }
                });
                _ = Task.Run(async () =>
                {
                    while (!stop.IsCancellationRequested && !silent)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(keepalive), stop.Token).ContinueWith(_ => { });
                        if (!stop.IsCancellationRequested)
                            await SendAsync(session, "session_keepalive", new JsonObject());
                    }
                });
                var buffer = new byte[4096];
                while (session.Socket.State == WebSocketState.Open)
                {
                    var result = await session.Socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await session.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                stop.Cancel();
                lock (sessions) sessions.Remove(session.Id);
                lock (store.Lock)
                    foreach (var s in store.Table(Table).OfType<JsonObject>().Where(s => (string)s["transport"]["session_id"] == session.Id))
                        s["status"] = "websocket_disconnected";
            }
        });

        app.MapPost("/trigger", async (HttpRequest request) =>
        {
            var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
            var type = (string)body["type"];
            var revoked = (string)body["status"];
            List<JsonObject> targets;
            lock (store.Lock)
                targets = store.Table(Table).OfType<JsonObject>().Where(s => (string)s["type"] == type && (string)s["status"] == "enabled")
                    .Select(s => (JsonObject)s.DeepClone()).ToList();
            var sent = 0;
            foreach (var subscription in targets)
            {
                Session session;
                lock (sessions) sessions.TryGetValue((string)subscription["transport"]["session_id"], out session);
                if (session == null) continue;
                subscription["transport"].AsObject().Remove("connected_at"); // a message's transport has the method and session id only
                if (revoked != null)
                {
                    subscription["status"] = revoked;
                    lock (store.Lock)
                        store.Table(Table).OfType<JsonObject>().First(s => (string)s["id"] == (string)subscription["id"])["status"] = revoked;
                }
                var payload = new JsonObject { ["subscription"] = subscription };
                if (revoked == null) payload["event"] = body["event"]?.DeepClone() ?? new JsonObject();
                await SendAsync(session, revoked != null ? "revocation" : "notification", payload, (string)subscription["type"], (string)subscription["version"]);
                sent++;
            }
            return Results.Ok(new { sent });
        });

        app.MapPost("/ws/reconnect", async (HttpRequest request) =>
        {
            List<Session> targets;
            lock (sessions) targets = sessions.Values.Where(s => !request.Query.ContainsKey("session_id") || s.Id == request.Query["session_id"]).ToList();
            foreach (var session in targets)
                await SendAsync(session, "session_reconnect", new JsonObject
                {
                    ["session"] = new JsonObject
                    {
                        ["id"] = session.Id,
                        ["status"] = "reconnecting",
                        ["keepalive_timeout_seconds"] = null,
                        ["reconnect_url"] = $"ws://{request.Host}/ws",
                        ["recovery_url"] = null,
                        ["connected_at"] = session.ConnectedAt,
                    }
                });
            return Results.Ok(new { sent = targets.Count });
        });
    }

    private static async Task SendAsync(Session session, string messageType, JsonObject payload, string subscriptionType = null, string subscriptionVersion = null)
    {
        var metadata = new JsonObject { ["message_id"] = Guid.NewGuid().ToString(), ["message_type"] = messageType, ["message_timestamp"] = DateTime.UtcNow.ToString("o") };
        if (subscriptionType != null)
        {
            metadata["subscription_type"] = subscriptionType;
            metadata["subscription_version"] = subscriptionVersion;
        }
        var text = new JsonObject { ["metadata"] = metadata, ["payload"] = payload }.ToJsonString();
        await session.SendLock.WaitAsync();
        try
        {
            if (session.Socket.State == WebSocketState.Open)
                await session.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (WebSocketException)
        {
        }
        finally
        {
            session.SendLock.Release();
        }
    }
}
