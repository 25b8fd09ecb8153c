// Stands in for Helix's moderation, chat and channel routes of the API client's part 2:
// moderators and the banned list (Data/moderators.json, bans.json), shield mode, chat settings,
// announcements, chat messages, whispers, raids and charity campaigns (Data/charity.json).
// Shield mode and chat settings read back as last set; a raid stays pending until cancelled.
// Also (api4): bans and timeouts (POST/DELETE moderation/bans; a timeout leaves the banned list when it
// expires), moderators and VIPs added and removed (Data/vips.json), blocked terms (Data/blocked_terms.json; also the
// older GET /v5/blocked_terms),
// chat messages deleted one or all (moderation/chat, and the older POST /api/chat/{channel}), channel-point
// custom rewards and their redemptions (Data/custom_rewards.json, redemptions.json).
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
                var bans = store.Where("bans", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] }).Where(b => !Expired4(b)).ToList();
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
            var body = await Body(request);
            if (body["is_active"] == null) return Error(400, "is_active is required");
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
            var body = await Body(request);
            lock (store.Lock)
            {
                var settings = Settings2(store, request.Query["broadcaster_id"]);
                foreach (var field in body)
                {
                    if (settings[field.Key] == null && !settings.ContainsKey(field.Key)) return Error(400, "unknown setting " + field.Key);
                    settings[field.Key] = bool.TryParse(field.Value?.ToString(), out var on) ? JsonValue.Create(on) : field.Value?.DeepClone();
                }
                return Data(new[] { settings.DeepClone() });
            }
        });

        app.MapPost("/helix/chat/announcements", async (HttpRequest request) =>
        {
            var denied = Moderating2(request, store);
            if (denied != null) return denied;
            var body = await Body(request);
            if (string.IsNullOrEmpty((string)body["message"])) return Error(400, "message is required");
            lock (store.Lock)
                store.Table("announcements").Add(new JsonObject { ["broadcaster_id"] = (string)request.Query["broadcaster_id"], ["message"] = (string)body["message"], ["color"] = (string)body["color"] ?? "primary" });
            return Results.NoContent();
        });

        // Chat messages: the sender must be the token's user and the message at most 500 characters.
        app.MapPost("/helix/chat/messages", async (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var body = await Body(request);
            var message = (string)body["message"];
            if ((string)body["sender_id"] != UserOfToken(request, store)) return Error(401, "sender_id must match the token's user");
            if (string.IsNullOrEmpty(message) || message.Length > 500) return Error(400, "message must be 1 to 500 characters");
            var sent = new JsonObject { ["message_id"] = Guid.NewGuid().ToString(), ["broadcaster_id"] = (string)body["broadcaster_id"], ["sender_id"] = (string)body["sender_id"], ["message"] = message };
            lock (store.Lock) store.Table("chat_messages").Add(sent);
            return Data(new[] { new JsonObject { ["message_id"] = (string)sent["message_id"], ["is_sent"] = true } });
        });

        app.MapPost("/helix/whispers", async (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var from = (string)request.Query["from_user_id"];
            var to = (string)request.Query["to_user_id"];
            if (from != UserOfToken(request, store)) return Error(401, "from_user_id must match the token's user");
            var body = await Body(request);
            lock (store.Lock)
            {
                if (!store.Where("users", "id", new[] { to }).Any()) return Error(400, "unknown to_user_id");
                if (string.IsNullOrEmpty((string)body["message"])) return Error(400, "message is required");
                store.Table("whispers").Add(new JsonObject { ["from_user_id"] = from, ["to_user_id"] = to, ["message"] = (string)body["message"] });
            }
            return Results.NoContent();
        });

        // Raids: from_broadcaster_id, the token's user, raids to_broadcaster_id; one pending raid
        // at a time.
        app.MapPost("/helix/raids", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var from = (string)request.Query["from_broadcaster_id"];
            var to = (string)request.Query["to_broadcaster_id"];
            if (string.IsNullOrEmpty(from)) return Error(400, "Missing required parameter \"from_broadcaster_id\"");
            if (from != UserOfToken(request, store)) return Error(401, "from_broadcaster_id must match the token's user");
            lock (store.Lock)
            {
                if (from == to) return Error(400, "The broadcaster may not raid themselves.");
                if (!store.Where("users", "id", new[] { to }).Any()) return Error(400, "unknown to_broadcaster_id");
                if (store.Where("raids", "from_broadcaster_id", new[] { from }).Any()) return Error(409, "The broadcaster is already in the process of raiding another channel.");
                var raid = new JsonObject { ["from_broadcaster_id"] = from, ["to_broadcaster_id"] = to, ["created_at"] = DateTime.UtcNow.ToString("o"), ["is_mature"] = false };
                store.Table("raids").Add(raid);
                return Data(new[] { new JsonObject { ["created_at"] = (string)raid["created_at"], ["is_mature"] = false } });
            }
        });
        app.MapDelete("/helix/raids", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var from = (string)request.Query["broadcaster_id"];
            if (from != UserOfToken(request, store)) return Error(401, "broadcaster_id must match the token's user");
            lock (store.Lock)
            {
                var raid = store.Where("raids", "from_broadcaster_id", new[] { from }).FirstOrDefault();
                if (raid == null) return Error(404, "The broadcaster doesn't have a pending raid to cancel.");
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

        MapModeration4(app, store);
    }

    /// <summary>Null when the token's user is moderator_id and is the broadcaster or one of its moderators.</summary>
    static IResult Moderating2(HttpRequest request, Store store) =>
        Moderating4(request, store, request.Query["broadcaster_id"], request.Query["moderator_id"]);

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
    static async Task<JsonObject> Body(HttpRequest request)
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

}

public static partial class HelixRoutes
{
    static void MapModeration4(WebApplication app, Store store)
    {
        // Bans: a duration makes it a timeout. The ids come from the query, or from the body's top level
        // as the Exec helpers of Twitch/ClientApi/TwitchApiClient.ChannelsAndBans.cs send them.
        app.MapPost("/helix/moderation/bans", async (HttpRequest request) =>
        {
            var body = await Body(request);
            var broadcaster = (string)request.Query["broadcaster_id"] ?? (string)body["broadcaster_id"];
            var denied = Moderating4(request, store, broadcaster, (string)request.Query["moderator_id"] ?? (string)body["moderator_id"]);
            if (denied != null) return denied;
            var data = body["data"] as JsonObject;
            var user = (string)data?["user_id"];
            if (string.IsNullOrEmpty(user)) return Error(400, "data.user_id is required");
            if (user == broadcaster) return Error(400, "The broadcaster may not be banned");
            var duration = int.TryParse(data["duration"]?.ToString(), out var d) ? d : 0;
            if (data["duration"] != null && (duration < 1 || duration > 1209600)) return Error(400, "duration must be 1 to 1209600 seconds");
            lock (store.Lock)
            {
                var bans = store.Table("bans");
                var old = store.Where("bans", "broadcaster_id", new[] { broadcaster }).FirstOrDefault(b => (string)b["user_id"] == user);
                if (old != null && !Expired4(old)) return Error(400, "The user specified in the user_id field is already banned");
                if (old != null) bans.Remove(old);
                var now = DateTime.UtcNow;
                var ban = new JsonObject
                {
                    ["broadcaster_id"] = broadcaster, ["user_id"] = user, ["created_at"] = now.ToString("o"), ["reason"] = (string)data["reason"] ?? "",
                    ["expires_at"] = duration > 0 ? now.AddSeconds(duration).ToString("o") : "", ["moderator_id"] = UserOfToken(request, store),
                };
                bans.Add(ban);
                return Data(new[] { new JsonObject { ["broadcaster_id"] = broadcaster, ["moderator_id"] = (string)ban["moderator_id"], ["user_id"] = user, ["created_at"] = (string)ban["created_at"], ["end_time"] = duration > 0 ? (string)ban["expires_at"] : null } });
            }
        });
        app.MapDelete("/helix/moderation/bans", (HttpRequest request) =>
        {
            var denied = Moderating2(request, store);
            if (denied != null) return denied;
            lock (store.Lock)
            {
                var ban = store.Where("bans", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] }).FirstOrDefault(b => (string)b["user_id"] == request.Query["user_id"] && !Expired4(b));
                if (ban == null) return Error(400, "The user specified in the user_id field is not banned");
                store.Table("bans").Remove(ban);
            }
            return Results.NoContent();
        });

        // Moderators and VIPs: the broadcaster's own token adds or removes a known user.
        foreach (var (route, table) in new[] { ("/helix/moderation/moderators", "moderators"), ("/helix/channels/vips", "vips") })
        {
            app.MapMethods(route, new[] { "POST", "DELETE" }, (HttpRequest request) =>
            {
                if (!Authorized(request, store)) return Unauthorized();
                var broadcaster = (string)request.Query["broadcaster_id"];
                var user = (string)request.Query["user_id"];
                if (broadcaster != UserOfToken(request, store)) return Error(401, "broadcaster_id must match the token's user");
                lock (store.Lock)
                {
                    if (!store.Where("users", "id", new[] { user }).Any()) return Error(400, "unknown user_id");
                    var entry = store.Where(table, "broadcaster_id", new[] { broadcaster }).FirstOrDefault(m => (string)m["user_id"] == user);
                    if (request.Method == "POST")
                    {
                        if (entry != null) return Error(400, "The user is already in the " + table);
                        if (table == "vips" && store.Where("moderators", "broadcaster_id", new[] { broadcaster }).Any(m => (string)m["user_id"] == user))
                            return Error(422, "The user is a moderator; remove the moderator role first");
                        var u = store.Where("users", "id", new[] { user }).First();
                        store.Table(table).Add(new JsonObject { ["broadcaster_id"] = broadcaster, ["user_id"] = user, ["user_login"] = (string)u["login"], ["user_name"] = (string)u["display_name"] });
                    }
                    else
                    {
                        if (entry == null) return Error(400, "The user is not in the " + table);
                        store.Table(table).Remove(entry);
                    }
                }
                return Results.NoContent();
            });
        }
        app.MapGet("/helix/channels/vips", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
            {
                var vips = store.Where("vips", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] });
                if (request.Query.ContainsKey("user_id")) vips = vips.Where(v => request.Query["user_id"].Contains((string)v["user_id"])).ToList();
                return Data(vips.Select(v => v.DeepClone()));
            }
        });

        // Blocked terms: a moderator adds (2 to 500 characters; a known term comes back as it is), lists and removes.
        app.MapGet("/helix/moderation/blocked_terms", (HttpRequest request) =>
        {
            var denied = Moderating2(request, store);
            if (denied != null) return denied;
            lock (store.Lock) return Data(store.Where("blocked_terms", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] }).Select(t => t.DeepClone()));
        });
        app.MapPost("/helix/moderation/blocked_terms", async (HttpRequest request) =>
        {
            var denied = Moderating2(request, store);
            if (denied != null) return denied;
            var text = (string)(await Body(request))["text"];
            if (text == null || text.Length < 2 || text.Length > 500) return Error(400, "text must be 2 to 500 characters");
            var broadcaster = (string)request.Query["broadcaster_id"];
            lock (store.Lock)
            {
                var term = store.Where("blocked_terms", "broadcaster_id", new[] { broadcaster }).FirstOrDefault(t => string.Equals((string)t["text"], text, StringComparison.OrdinalIgnoreCase));
                var now = DateTime.UtcNow.ToString("o");
                if (term == null)
                    store.Table("blocked_terms").Add(term = new JsonObject { ["broadcaster_id"] = broadcaster, ["moderator_id"] = (string)request.Query["moderator_id"], ["id"] = Guid.NewGuid().ToString(), ["text"] = text, ["created_at"] = now, ["updated_at"] = now, ["expires_at"] = null });
                return Data(new[] { term.DeepClone() });
            }
        });
        app.MapDelete("/helix/moderation/blocked_terms", (HttpRequest request) =>
        {
            var denied = Moderating2(request, store);
            if (denied != null) return denied;
            lock (store.Lock)
            {
                var term = store.Where("blocked_terms", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] }).FirstOrDefault(t => (string)t["id"] == request.Query["id"]);
                if (term != null) store.Table("blocked_terms").Remove(term);
            }
            return Results.NoContent();
        });

        // The older list of blocked terms (TwitchApiClient.LegacyLookups): the token comes in the query; the token's own channel.
        app.MapGet("/v5/blocked_terms", (HttpRequest request) =>
        {
            lock (store.Lock)
            {
                var user = (string)store.Where("tokens", "token", new[] { (string)request.Query["oauth_token"] }).FirstOrDefault()?["user_id"];
                if (user == null) return Unauthorized();
                return Data(store.Where("blocked_terms", "broadcaster_id", new[] { user }).Select(t => t.DeepClone()));
            }
        });

        // Chat messages (those sent through chat/messages): one by message_id, or all of the channel's.
        app.MapDelete("/helix/moderation/chat", (HttpRequest request) =>
        {
            var denied = Moderating2(request, store);
            if (denied != null) return denied;
            lock (store.Lock)
            {
                var messages = store.Where("chat_messages", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] });
                if (request.Query.ContainsKey("message_id"))
                {
                    messages = messages.Where(m => (string)m["message_id"] == request.Query["message_id"]).ToList();
                    if (messages.Count == 0) return Error(404, "The message was not found");
                }
                foreach (var message in messages) store.Table("chat_messages").Remove(message);
            }
            return Results.NoContent();
        });
        // The older chat clear (TwitchApiClient.ChatModeration's ClearChatAsync): a moderator clears the channel's messages.
        app.MapPost("/api/chat/{channel}", (HttpRequest request, string channel) =>
        {
            var denied = Moderating4(request, store, channel, UserOfToken(request, store));
            if (denied != null) return denied;
            lock (store.Lock)
                foreach (var message in store.Where("chat_messages", "broadcaster_id", new[] { channel })) store.Table("chat_messages").Remove(message);
            return Results.Text("true", "application/json");
        });

        // Channel-point custom rewards: the broadcaster's own token; a cost of at least 1; titles unique in the channel.
        app.MapGet("/helix/channel_points/custom_rewards", (HttpRequest request) =>
        {
            var denied = Owner4(request, store);
            if (denied != null) return denied;
            lock (store.Lock)
            {
                var rewards = store.Where("custom_rewards", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] });
                if (request.Query.ContainsKey("id")) rewards = rewards.Where(r => request.Query["id"].Contains((string)r["id"])).ToList();
                return Data(rewards.Select(r => r.DeepClone()));
            }
        });
        app.MapMethods("/helix/channel_points/custom_rewards", new[] { "POST", "PATCH" }, async (HttpRequest request) =>
        {
            var denied = Owner4(request, store);
            if (denied != null) return denied;
            var body = await Body(request);
            var broadcaster = (string)request.Query["broadcaster_id"];
            lock (store.Lock)
            {
                var rewards = store.Where("custom_rewards", "broadcaster_id", new[] { broadcaster });
                var reward = request.Method == "POST" ? new JsonObject { ["broadcaster_id"] = broadcaster, ["id"] = Guid.NewGuid().ToString(), ["is_enabled"] = true, ["is_paused"] = false }
                    : rewards.FirstOrDefault(r => (string)r["id"] == request.Query["id"]);
                if (reward == null) return Error(404, "The custom reward was not found");
                var title = (string)body["title"] ?? (string)reward["title"];
                if (string.IsNullOrEmpty(title) || rewards.Any(r => r != reward && (string)r["title"] == title)) return Error(400, "title is required and must be unique in the channel");
                if (body["cost"] != null && (int)body["cost"] < 1 || request.Method == "POST" && body["cost"] == null) return Error(400, "cost must be at least 1");
                foreach (var field in body)
                {
                    var key = field.Key.StartsWith("is_max_per_stream") || field.Key == "max_per_stream" ? "max_per_stream_setting"
                        : field.Key.StartsWith("is_max_per_user") || field.Key == "max_per_user_per_stream" ? "max_per_user_per_stream_setting"
                        : field.Key.StartsWith("is_global_cooldown") || field.Key == "global_cooldown_seconds" ? "global_cooldown_setting" : null;
                    if (key == null) reward[field.Key] = field.Value?.DeepClone();
                    else (reward[key] ??= new JsonObject())[field.Key.StartsWith("is_") ? "is_enabled" : field.Key] = field.Value?.DeepClone();
                }
                if (request.Method == "POST") store.Table("custom_rewards").Add(reward);
                return Data(new[] { reward.DeepClone() });
            }
        });
        app.MapDelete("/helix/channel_points/custom_rewards", (HttpRequest request) =>
        {
            var denied = Owner4(request, store);
            if (denied != null) return denied;
            lock (store.Lock)
            {
                var reward = store.Where("custom_rewards", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] }).FirstOrDefault(r => (string)r["id"] == request.Query["id"]);
                if (reward == null) return Error(404, "The custom reward was not found");
                store.Table("custom_rewards").Remove(reward);
            }
            return Results.NoContent();
        });

        // Redemptions of a reward: listed (by status or id); an UNFULFILLED one is set FULFILLED or CANCELED once.
        app.MapMethods("/helix/channel_points/custom_rewards/redemptions", new[] { "GET", "PATCH" }, async (HttpRequest request) =>
        {
            var denied = Owner4(request, store);
            if (denied != null) return denied;
            var status = request.Method == "PATCH" ? (string)(await Body(request))["status"] : (string)request.Query["status"];
            if (request.Method == "PATCH" && status != "FULFILLED" && status != "CANCELED") return Error(400, "status must be FULFILLED or CANCELED");
            lock (store.Lock)
            {
                var found = store.Where("redemptions", "broadcaster_id", new[] { (string)request.Query["broadcaster_id"] })
                    .Where(r => (string)r["reward_id"] == request.Query["reward_id"] && (!request.Query.ContainsKey("id") || request.Query["id"].Contains((string)r["id"]))).ToList();
                if (request.Method == "GET")
                    return Data(found.Where(r => status == null || (string)r["status"] == status).Select(r => r.DeepClone()));
                if (found.Count == 0) return Error(404, "No redemption matches the ids");
                if (found.Any(r => (string)r["status"] != "UNFULFILLED")) return Error(400, "Only UNFULFILLED redemptions can be changed");
                foreach (var r in found) r["status"] = status;
                return Data(found.Select(r => r.DeepClone()));
            }
        });
    }

    /// <summary>Null when the token's user is the moderator and is the broadcaster or one of its moderators.</summary>
    static IResult Moderating4(HttpRequest request, Store store, string broadcaster, string moderator)
    {
        if (!Authorized(request, store)) return Unauthorized();
        if (moderator != UserOfToken(request, store)) return Error(401, "moderator_id must match the token's user");
        lock (store.Lock)
            if (moderator != broadcaster && !store.Where("moderators", "broadcaster_id", new[] { broadcaster }).Any(m => (string)m["user_id"] == moderator))
                return Error(403, "the user is not one of the broadcaster's moderators");
        return null;
    }

    /// <summary>Null when the token's user is broadcaster_id.</summary>
    static IResult Owner4(HttpRequest request, Store store)
    {
        if (!Authorized(request, store)) return Unauthorized();
        return (string)request.Query["broadcaster_id"] == UserOfToken(request, store) ? null : Error(403, "broadcaster_id must match the token's user");
    }

    /// <summary>A timeout whose expires_at has passed.</summary>
    static bool Expired4(JsonObject ban) =>
        DateTime.TryParse((string)ban["expires_at"], null, System.Globalization.DateTimeStyles.RoundtripKind, out var end) && end < DateTime.UtcNow;
}
