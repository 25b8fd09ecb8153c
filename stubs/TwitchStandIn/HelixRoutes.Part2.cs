// Stands in for Helix's moderation, chat and channel routes of the API client's part 2:
// moderators and the banned list (Data/moderators.json, bans.json), shield mode, chat settings,
// announcements, chat messages, whispers, raids and charity campaigns (Data/charity.json).
// Shield mode and chat settings read back as last set; a raid stays pending until cancelled.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static partial class HelixRoutes
{
    static void MapPart2(WebApplication app, Store store)
    {
        app.MapGet("/helix/moderation/moderators", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
            {
                var mods = store.Where("moderators", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] });
                if (request.Query.ContainsKey("user_id")) mods = mods.Where(m => request.Query["user_id"].Contains((string)m["user_id"])).ToList();
                return Data(mods.Select(m => m.DeepClone()));
            }
        });
        app.MapGet("/helix/moderation/banned", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
            {
                var bans = store.Where("bans", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] });
                if (request.Query.ContainsKey("user_id")) bans = bans.Where(b => request.Query["user_id"].Contains((string)b["user_id"])).ToList();
                return Data(bans.Select(b => b.DeepClone()));
            }
        });

        // Shield mode: off until a moderator of the channel sets it; reads back as last set.
        app.MapGet("/helix/moderation/shield_mode", (HttpRequest request) =>
        {
            var denied = Moderating2(request, store);
            if (denied != null) return denied;
            lock (store.Lock) return Data(new[] { Shield2(store, request.Query["broadcaster_id"]).DeepClone() });
        });
        app.MapPut("/helix/moderation/shield_mode", async (HttpRequest request) =>
        {
            var denied = Moderating2(request, store);
            if (denied != null) return denied;
            var body = await Body2(request);
            if (body["is_active"] == null) return Error2(400, "Bad Request", "is_active is required");
            lock (store.Lock)
            {
                var shield = Shield2(store, request.Query["broadcaster_id"]);
                shield["is_active"] = bool.Parse(body["is_active"].ToString());
                shield["moderator_id"] = (string)request.Query["moderator_id"];
                shield["last_activated_at"] = DateTime.UtcNow.ToString("o");
                return Data(new[] { shield.DeepClone() });
            }
        });

        // Chat settings: the fields sent (JSON or form-encoded) are kept; the rest keep their values.
        app.MapGet("/helix/chat/settings", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock) return Data(new[] { Settings2(store, request.Query["broadcaster_id"]).DeepClone() });
        });
        app.MapMethods("/helix/chat/settings", new[] { "PATCH" }, async (HttpRequest request) =>
        {
            var denied = Moderating2(request, store);
            if (denied != null) return denied;
            var body = await Body2(request);
            lock (store.Lock)
            {
                var settings = Settings2(store, request.Query["broadcaster_id"]);
                foreach (var field in body)
                {
                    if (settings[field.Key] == null && !settings.ContainsKey(field.Key)) return Error2(400, "Bad Request", "unknown setting " + field.Key);
                    settings[field.Key] = bool.TryParse(field.Value?.ToString(), out var on) ? JsonValue.Create(on) : field.Value?.DeepClone();
                }
                return Data(new[] { settings.DeepClone() });
            }
        });

        app.MapPost("/helix/chat/announcements", async (HttpRequest request) =>
        {
            var denied = Moderating2(request, store);
            if (denied != null) return denied;
            var body = await Body2(request);
            if (string.IsNullOrEmpty((string)body["message"])) return Error2(400, "Bad Request", "message is required");
            lock (store.Lock)
                store.Table("announcements").Add(new JsonObject { ["broadcaster_id"] = (string)request.Query["broadcaster_id"], ["message"] = (string)body["message"], ["color"] = (string)body["color"] ?? "primary" });
            return Results.NoContent();
        });

        // Chat messages: the sender must be the token's user and the message at most 500 characters.
        app.MapPost("/helix/chat/messages", async (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var body = await Body2(request);
            var message = (string)body["message"];
            if ((string)body["sender_id"] != UserOfToken(request, store)) return Error2(401, "Unauthorized", "sender_id must match the token's user");
            if (string.IsNullOrEmpty(message) || message.Length > 500) return Error2(400, "Bad Request", "message must be 1 to 500 characters");
            var sent = new JsonObject { ["message_id"] = Guid.NewGuid().ToString(), ["broadcaster_id"] = (string)body["broadcaster_id"], ["sender_id"] = (string)body["sender_id"], ["message"] = message };
            lock (store.Lock) store.Table("chat_messages").Add(sent);
            return Data(new[] { new JsonObject { ["message_id"] = (string)sent["message_id"], ["is_sent"] = true } });
        });

        app.MapPost("/helix/whispers", async (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var from = (string)request.Query["from_user_id"];
            var to = (string)request.Query["to_user_id"];
            if (from != UserOfToken(request, store)) return Error2(401, "Unauthorized", "from_user_id must match the token's user");
            var body = await Body2(request);
            lock (store.Lock)
            {
                if (!store.Where("users", "id", new[] { to }).Any()) return Error2(400, "Bad Request", "unknown to_user_id");
                if (string.IsNullOrEmpty((string)body["message"])) return Error2(400, "Bad Request", "message is required");
                store.Table("whispers").Add(new JsonObject { ["from_user_id"] = from, ["to_user_id"] = to, ["message"] = (string)body["message"] });
            }
            return Results.NoContent();
        });

        // Raids: the token's user raids to_broadcaster_id; one pending raid at a time.
        app.MapPost("/helix/raids", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var from = (string)request.Query["from_broadcaster_id"] ?? UserOfToken(request, store);
            var to = (string)request.Query["to_broadcaster_id"];
            lock (store.Lock)
            {
                if (from == to) return Error2(400, "Bad Request", "The broadcaster may not raid themselves.");
                if (!store.Where("users", "id", new[] { to }).Any()) return Error2(400, "Bad Request", "unknown to_broadcaster_id");
                if (store.Where("raids", "from_broadcaster_id", new[] { from }).Any()) return Error2(409, "Conflict", "The broadcaster is already in the process of raiding another channel.");
                var raid = new JsonObject { ["from_broadcaster_id"] = from, ["to_broadcaster_id"] = to, ["created_at"] = DateTime.UtcNow.ToString("o"), ["is_mature"] = false };
                store.Table("raids").Add(raid);
                return Data(new[] { new JsonObject { ["created_at"] = (string)raid["created_at"], ["is_mature"] = false } });
            }
        });
        app.MapDelete("/helix/raids", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var from = (string)request.Query["broadcaster_id"];
            if (from != UserOfToken(request, store)) return Error2(401, "Unauthorized", "broadcaster_id must match the token's user");
            lock (store.Lock)
            {
                var raid = store.Where("raids", "from_broadcaster_id", new[] { from }).FirstOrDefault();
                if (raid == null) return Error2(404, "Not Found", "The broadcaster doesn't have a pending raid to cancel.");
                store.Table("raids").Remove(raid);
            }
            return Results.NoContent();
        });

        app.MapGet("/helix/charity/campaigns", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
                return Data(store.Where("charity", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] }).Select(c => c.DeepClone()));
        });
    }

    /// <summary>Null when the token's user is moderator_id and is the broadcaster or one of its moderators.</summary>
    static IResult Moderating2(HttpRequest request, Store store)
    {
        if (!Authorized(request, store)) return Unauthorized();
        var broadcaster = (string)request.Query["broadcaster_id"];
        var moderator = (string)request.Query["moderator_id"];
        if (moderator != UserOfToken(request, store)) return Error2(401, "Unauthorized", "moderator_id must match the token's user");
        lock (store.Lock)
            if (moderator != broadcaster && !store.Where("moderators", "broadcaster_id", new[] { broadcaster }).Any(m => (string)m["user_id"] == moderator))
                return Error2(403, "Forbidden", "the user is not one of the broadcaster's moderators");
        return null;
    }

    static JsonObject Shield2(Store store, string broadcaster)
    {
        var shield = store.Where("shield_mode", "broadcaster_id", new[] { broadcaster }).FirstOrDefault();
        if (shield == null)
            store.Table("shield_mode").Add(shield = new JsonObject { ["broadcaster_id"] = broadcaster, ["is_active"] = false, ["moderator_id"] = "", ["last_activated_at"] = "" });
        return shield;
    }

    static JsonObject Settings2(Store store, string broadcaster)
    {
        var settings = store.Where("chat_settings", "broadcaster_id", new[] { broadcaster }).FirstOrDefault();
        if (settings == null)
            store.Table("chat_settings").Add(settings = new JsonObject
            {
                ["broadcaster_id"] = broadcaster, ["slow_mode"] = false, ["slow_mode_wait_time"] = null, ["follower_mode"] = false,
                ["follower_mode_duration"] = null, ["subscriber_mode"] = false, ["emote_mode"] = false, ["unique_chat_mode"] = false,
                ["non_moderator_chat_delay"] = false, ["non_moderator_chat_delay_duration"] = null,
            });
        return settings;
    }

    /// <summary>The request body as an object: JSON, or the fields of a form.</summary>
    static async Task<JsonObject> Body2(HttpRequest request)
    {
        if (request.HasFormContentType)
        {
            var form = await request.ReadFormAsync();
            var fields = new JsonObject();
            foreach (var field in form) fields[field.Key] = (string)field.Value;
            return fields;
        }
        var text = await new System.IO.StreamReader(request.Body).ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
    }

    static IResult Error2(int status, string error, string message) =>
        Results.Text(new JsonObject { ["error"] = error, ["status"] = status, ["message"] = message }.ToJsonString(), "application/json", statusCode: status);
}
