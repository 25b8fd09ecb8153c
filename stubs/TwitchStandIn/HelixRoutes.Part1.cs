// Stands in for Helix's channel, stream, video, game and search, follow, chatter, badge,
// cheermote and emote routes, and for the older badges host (/badges/v1/badges/...).
// The records live in the store's tables, seeded from Data/channels.json, streams.json,
// videos.json, games.json, follows.json, chatters.json, badges.json, cheermotes.json and
// emotes.json; lists are paged the way Helix pages them (first, after, pagination.cursor).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static partial class HelixRoutes
{
    static void MapPart1(WebApplication app, Store store)
    {
        // Channels: read by broadcaster_id; a PATCH by the channel's own token changes title, game
        // and language, which the next read returns.
        app.MapGet("/helix/channels", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
                return Data(store.Where("channels", "broadcaster_id", request.Query["broadcaster_id"]).Select(c => c.DeepClone()));
        });
        app.MapMethods("/helix/channels", new[] { "PATCH" }, async (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var id = (string)request.Query["broadcaster_id"];
            if (UserOfToken(request, store) != id) return Unauthorized();
            var body = await Body(request);
            lock (store.Lock)
            {
                var channel = store.Where("channels", "broadcaster_id", new[] { id }).FirstOrDefault();
                if (channel == null) return Error(400, "unknown broadcaster_id");
                if (body["game_id"] != null)
                {
                    var game = store.Where("games", "id", new[] { (string)body["game_id"] }).FirstOrDefault();
                    if (game == null && (string)body["game_id"] != "") return Error(400, "unknown game_id");
                    channel["game_id"] = (string)body["game_id"];
                    channel["game_name"] = (string)game?["name"] ?? "";
                }
                if (body["title"] != null) channel["title"] = (string)body["title"];
                if (body["broadcaster_language"] != null) channel["broadcaster_language"] = (string)body["broadcaster_language"];
                return Results.StatusCode(204);
            }
        });

        // Streams: only live streams are listed; filtered by user_login or user_id.
        app.MapGet("/helix/streams", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
            {
                var streams = request.Query.ContainsKey("user_login") ? store.Where("streams", "user_login", request.Query["user_login"])
                    : request.Query.ContainsKey("user_id") ? store.Where("streams", "user_id", request.Query["user_id"])
                    : store.Table("streams").OfType<JsonObject>().ToList();
                return Page1(request, streams, 100);
            }
        });
        app.MapGet("/helix/videos", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
            {
                var videos = request.Query.ContainsKey("id") ? store.Where("videos", "id", request.Query["id"])
                    : store.Where("videos", "user_id", request.Query["user_id"]);
                return Page1(request, videos, 100);
            }
        });

        // Games and search.
        app.MapGet("/helix/games/top", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock) return Page1(request, store.Table("games").OfType<JsonObject>().ToList(), 100);
        });
        app.MapGet("/helix/games", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
                return Data(store.Where("games", "id", request.Query["id"]).Concat(store.Where("games", "name", request.Query["name"])).Select(g => g.DeepClone()));
        });
        app.MapGet("/helix/search/categories", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var query = ((string)request.Query["query"] ?? "").ToLowerInvariant();
            lock (store.Lock)
                return Page1(request, store.Table("games").OfType<JsonObject>().Where(g => ((string)g["name"]).ToLowerInvariant().Contains(query)).ToList(), 100);
        });
        app.MapGet("/helix/search/channels", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var query = ((string)request.Query["query"] ?? "").ToLowerInvariant();
            lock (store.Lock)
            {
                // A hit carries the search record's fields: started_at is empty when the channel is not live.
                var found = store.Table("channels").OfType<JsonObject>().Where(c => ((string)c["broadcaster_login"]).Contains(query)).Select(c =>
                {
                    var id = (string)c["broadcaster_id"];
                    var stream = store.Where("streams", "user_id", new[] { id }).FirstOrDefault();
                    return new JsonObject
                    {
                        ["broadcaster_language"] = (string)c["broadcaster_language"], ["broadcaster_login"] = (string)c["broadcaster_login"],
                        ["display_name"] = (string)c["broadcaster_name"], ["game_id"] = (string)c["game_id"], ["game_name"] = (string)c["game_name"],
                        ["id"] = id, ["is_live"] = stream != null, ["tags"] = c["tags"]?.DeepClone(),
                        ["thumbnail_url"] = (string)store.Where("users", "id", new[] { id }).FirstOrDefault()?["profile_image_url"],
                        ["title"] = (string)c["title"], ["started_at"] = (string)stream?["started_at"] ?? ""
                    };
                }).ToList();
                return Page1(request, found, 100);
            }
        });

        // Follows: the older users/follows list (from_id and/or to_id) and the newer
        // channels/followers and channels/followed lists, all read from Data/follows.json.
        app.MapGet("/helix/users/follows", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
            {
                var follows = store.Table("follows").OfType<JsonObject>()
                    .Where(f => !request.Query.ContainsKey("from_id") || (string)f["from_id"] == (string)request.Query["from_id"])
                    .Where(f => !request.Query.ContainsKey("to_id") || (string)f["to_id"] == (string)request.Query["to_id"]).ToList();
                return Page1(request, follows, 100, true);
            }
        });
        app.MapGet("/helix/channels/followers", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
            {
                var follows = store.Where("follows", "to_id", request.Query["broadcaster_id"])
                    .Where(f => !request.Query.ContainsKey("user_id") || (string)f["from_id"] == (string)request.Query["user_id"])
                    .Select(f => new JsonObject { ["user_id"] = (string)f["from_id"], ["user_login"] = (string)f["from_login"], ["user_name"] = (string)f["from_name"], ["followed_at"] = (string)f["followed_at"] }).ToList();
                return Page1(request, follows, 100, true);
            }
        });
        app.MapGet("/helix/channels/followed", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
            {
                var follows = store.Where("follows", "from_id", request.Query["user_id"])
                    .Where(f => !request.Query.ContainsKey("broadcaster_id") || (string)f["to_id"] == (string)request.Query["broadcaster_id"])
                    .Select(f => new JsonObject { ["broadcaster_id"] = (string)f["to_id"], ["broadcaster_login"] = (string)f["to_login"], ["broadcaster_name"] = (string)f["to_name"], ["followed_at"] = (string)f["followed_at"] }).ToList();
                return Page1(request, follows, 100, true);
            }
        });

        // Chatters of a channel, up to 1000 a page, for the broadcaster or one of its moderators.
        app.MapGet("/helix/chat/chatters", (HttpRequest request) =>
        {
            if (!request.Query.ContainsKey("broadcaster_id") || !request.Query.ContainsKey("moderator_id")) return Error(400, "missing broadcaster_id or moderator_id");
            if (Moderating2(request, store) is IResult denied) return denied;
            lock (store.Lock)
                return Page1(request, store.Where("chatters", "broadcaster_id", request.Query["broadcaster_id"]), 1000, true);
        });

        // Badges: a record without broadcaster_id is global.
        app.MapGet("/helix/chat/badges/global", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
                return Data(store.Table("badges").OfType<JsonObject>().Where(b => b["broadcaster_id"] == null).Select(Strip1));
        });
        app.MapGet("/helix/chat/badges", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            if (!request.Query.ContainsKey("broadcaster_id")) return Error(400, "missing broadcaster_id");
            lock (store.Lock)
                return Data(store.Where("badges", "broadcaster_id", request.Query["broadcaster_id"]).Select(Strip1));
        });

        // The older badges host (/badges/v1/badges/...): the same records in its badge_sets shape,
        // {"badge_sets": {SET: {"versions": {VERSION: {image_url_1x, ...}}}}}; it asks for no token.
        app.MapGet("/badges/v1/badges/global/display", () =>
        {
            lock (store.Lock) return BadgeSets1(store.Table("badges").OfType<JsonObject>().Where(b => b["broadcaster_id"] == null));
        });
        app.MapGet("/badges/v1/badges/channels/{id}/display", (string id) =>
        {
            lock (store.Lock) return BadgeSets1(store.Where("badges", "broadcaster_id", new[] { id }));
        });

        // Cheermotes: the global ones plus the channel's own when broadcaster_id is given.
        app.MapGet("/helix/bits/cheermotes", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var channel = (string)request.Query["broadcaster_id"];
            lock (store.Lock)
                return Data(store.Table("cheermotes").OfType<JsonObject>()
                    .Where(c => c["broadcaster_id"] == null || (string)c["broadcaster_id"] == channel).Select(Strip1));
        });

        // Emotes: a channel's own (broadcaster_id required), by emote set, or the global set.
        app.MapGet("/helix/chat/emotes", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            if (!request.Query.ContainsKey("broadcaster_id")) return Error(400, "missing broadcaster_id");
            lock (store.Lock)
                return Data(store.Where("emotes", "owner_id", request.Query["broadcaster_id"]).Select(e => e.DeepClone()));
        });
        app.MapGet("/helix/chat/emotes/set", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
                return Data(store.Where("emotes", "emote_set_id", request.Query["emote_set_id"]).Select(e => e.DeepClone()));
        });
        app.MapGet("/helix/chat/emotes/global", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
                return Data(store.Where("emotes", "emote_set_id", new[] { "0" }).Select(e => e.DeepClone()));
        });
    }

    /// <summary>
    /// One Helix page of the records: "first" (capped at max, 20 when missing) from the offset in
    /// "after"; pagination.cursor names the next page's offset while records remain. Follows and
    /// chatters also carry the total, as Helix sends it there.
    /// </summary>
    static IResult Page1(HttpRequest request, List<JsonObject> records, int max, bool total = false)
    {
        var first = Math.Min(int.TryParse(request.Query["first"].LastOrDefault(), out var f) ? f : 20, max);
        var after = int.TryParse(request.Query["after"].LastOrDefault(), out var a) ? a : 0;
        var page = records.Skip(after).Take(first).Select(r => r.DeepClone()).ToArray();
        var pagination = new JsonObject();
        if (after + first < records.Count) pagination["cursor"] = (after + first).ToString();
        var reply = new JsonObject { ["data"] = new JsonArray(page), ["pagination"] = pagination };
        if (total) reply["total"] = records.Count;
        return Results.Text(reply.ToJsonString(), "application/json");
    }

    /// <summary>A record without the broadcaster_id the store keys it by.</summary>
    static JsonNode Strip1(JsonObject record)
    {
        var copy = (JsonObject)record.DeepClone();
        copy.Remove("broadcaster_id");
        return copy;
    }

    static IResult BadgeSets1(IEnumerable<JsonObject> badges)
    {
        var sets = new JsonObject();
        foreach (var badge in badges)
        {
            var versions = new JsonObject();
            foreach (var version in badge["versions"].AsArray().OfType<JsonObject>())
            {
                var copy = (JsonObject)version.DeepClone();
                copy.Remove("id");
                versions[(string)version["id"]] = copy;
            }
            sets[(string)badge["set_id"]] = new JsonObject { ["versions"] = versions };
        }
        return Results.Text(new JsonObject { ["badge_sets"] = sets }.ToJsonString(), "application/json");
    }

}
