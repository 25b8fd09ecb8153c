// Stands in for Helix's polls, predictions, clips and stream markers, the older (kraken) team
// list on the same host, and the GraphQL endpoint (/gql): the integrity token, Guest Star
// invite links and a user's primary team. Polls, predictions and markers live in the store's
// tables; clips, markers, teams (members in team_members.json) and Guest Star invites are seeded
// from Data/clips.json, markers.json, teams.json and guest_invites.json. Also the
// session host's cookie check and session refresh (/passport/sessions/...), from Data/sessions.json.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static partial class HelixRoutes
{
    static void MapPart3(WebApplication app, Store store)
    {
        // Polls: created ACTIVE; TERMINATED stays listed, ARCHIVED is no longer returned.
        app.MapPost("/helix/polls", async (HttpRequest request) =>
        {
            var body = await Body(request);
            if (!OwnsChannel3(request, store, (string)body["broadcaster_id"])) return Unauthorized();
            var choices = body["choices"] as JsonArray ?? new JsonArray();
            var poll = new JsonObject
            {
                ["id"] = Guid.NewGuid().ToString(),
                ["broadcaster_id"] = (string)body["broadcaster_id"],
                ["title"] = (string)body["title"],
                ["choices"] = new JsonArray(choices.Select(c => (JsonNode)new JsonObject { ["id"] = Guid.NewGuid().ToString(), ["title"] = (string)c["title"], ["votes"] = 0 }).ToArray()),
                ["duration"] = (int?)body["duration"] ?? 0,
                ["status"] = "ACTIVE",
                ["started_at"] = DateTime.UtcNow.ToString("o"),
            };
            if (string.IsNullOrEmpty((string)poll["title"]) || choices.Count < 2) return Error(400, "a poll needs a title and at least two choices");
            lock (store.Lock) store.Table("polls").Add(poll);
            return Data(new[] { poll.DeepClone() });
        });
        app.MapGet("/helix/polls", (HttpRequest request) => ListOwned3(request, store, "polls", "ARCHIVED"));
        app.MapMethods("/helix/polls", new[] { "PATCH" }, async (HttpRequest request) =>
        {
            var body = await Body(request);
            if (!OwnsChannel3(request, store, (string)body["broadcaster_id"])) return Unauthorized();
            var status = (string)body["status"];
            if (status != "TERMINATED" && status != "ARCHIVED") return Error(400, "status must be TERMINATED or ARCHIVED");
            lock (store.Lock)
            {
                var poll = store.Where("polls", "id", new[] { (string)body["id"] }).FirstOrDefault(p => (string)p["broadcaster_id"] == (string)body["broadcaster_id"]);
                if (poll == null) return Error(404, "poll not found");
                if ((string)poll["status"] != "ACTIVE") return Error(400, "the poll has already ended");
                poll["status"] = status;
                poll["ended_at"] = DateTime.UtcNow.ToString("o");
                return Data(new[] { poll.DeepClone() });
            }
        });

        // Predictions: ACTIVE can be LOCKED; ACTIVE or LOCKED can be RESOLVED (with one of its
        // outcomes as the winner) or CANCELED.
        app.MapPost("/helix/predictions", async (HttpRequest request) =>
        {
            var body = await Body(request);
            if (!OwnsChannel3(request, store, (string)body["broadcaster_id"])) return Unauthorized();
            var outcomes = body["outcomes"] as JsonArray ?? new JsonArray();
            if (string.IsNullOrEmpty((string)body["title"]) || outcomes.Count < 2) return Error(400, "a prediction needs a title and at least two outcomes");
            var prediction = new JsonObject
            {
                ["id"] = Guid.NewGuid().ToString(),
                ["broadcaster_id"] = (string)body["broadcaster_id"],
                ["title"] = (string)body["title"],
                ["winning_outcome_id"] = null,
                ["outcomes"] = new JsonArray(outcomes.Select(o => (JsonNode)new JsonObject { ["id"] = Guid.NewGuid().ToString(), ["title"] = (string)o["title"], ["users"] = 0, ["channel_points"] = 0 }).ToArray()),
                ["prediction_window"] = (int?)body["prediction_window"] ?? 0,
                ["status"] = "ACTIVE",
                ["created_at"] = DateTime.UtcNow.ToString("o"),
            };
            lock (store.Lock) store.Table("predictions").Add(prediction);
            return Data(new[] { prediction.DeepClone() });
        });
        app.MapGet("/helix/predictions", (HttpRequest request) => ListOwned3(request, store, "predictions", null));
        app.MapMethods("/helix/predictions", new[] { "PATCH" }, async (HttpRequest request) =>
        {
            var body = await Body(request);
            if (!OwnsChannel3(request, store, (string)body["broadcaster_id"])) return Unauthorized();
            var status = (string)body["status"];
            lock (store.Lock)
            {
                var prediction = store.Where("predictions", "id", new[] { (string)body["id"] }).FirstOrDefault(p => (string)p["broadcaster_id"] == (string)body["broadcaster_id"]);
                if (prediction == null) return Error(404, "prediction not found");
                var current = (string)prediction["status"];
                if (current == "RESOLVED" || current == "CANCELED") return Error(400, "the prediction has already ended");
                if (status == "LOCKED" && current != "ACTIVE") return Error(400, "only an active prediction can be locked");
                if (status == "RESOLVED")
                {
                    var winner = (string)body["winning_outcome_id"];
                    if (!prediction["outcomes"].AsArray().Any(o => (string)o["id"] == winner)) return Error(400, "winning_outcome_id is not an outcome of this prediction");
                    prediction["winning_outcome_id"] = winner;
                }
                else if (status != "LOCKED" && status != "CANCELED") return Error(400, "status must be RESOLVED, CANCELED or LOCKED");
                prediction["status"] = status;
                return Data(new[] { prediction.DeepClone() });
            }
        });

        // Clips: filtered by each of broadcaster_id, game_id and id that the request gives, and
        // by creation time between started_at and ended_at, which must be RFC3339; paged.
        app.MapGet("/helix/clips", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            DateTimeOffset from = DateTimeOffset.MinValue, to = DateTimeOffset.MaxValue;
            if ((request.Query.ContainsKey("started_at") && !Rfc3339(request.Query["started_at"], out from))
                || (request.Query.ContainsKey("ended_at") && !Rfc3339(request.Query["ended_at"], out to)))
                return Error(400, "started_at and ended_at must be RFC3339");
            lock (store.Lock)
            {
                var clips = store.Table("clips").OfType<JsonObject>().Where(c =>
                    new[] { "broadcaster_id", "game_id", "id" }.All(f => !request.Query.ContainsKey(f) || request.Query[f].Contains((string)c[f]))
                    && DateTimeOffset.Parse((string)c["created_at"], CultureInfo.InvariantCulture) is var created && created >= from && created <= to);
                return Page1(request, clips.ToList(), 100);
            }
        });

        // Stream markers: added for the token's own user, on the video of its live stream (the
        // stand-in keeps a stream's recording under the stream's id).
        app.MapPost("/helix/streams/markers", async (HttpRequest request) =>
        {
            var body = await Body(request);
            if (!OwnsChannel3(request, store, (string)body["user_id"])) return Unauthorized();
            var stream = store.Where("streams", "user_id", new[] { (string)body["user_id"] }).FirstOrDefault();
            if (stream == null) return Error(404, "the user is not live");
            var marker = new JsonObject
            {
                ["id"] = Guid.NewGuid().ToString(),
                ["user_id"] = (string)body["user_id"],
                ["video_id"] = (string)stream["id"],
                ["created_at"] = DateTime.UtcNow.ToString("o"),
                ["description"] = (string)body["description"] ?? "",
                ["position_seconds"] = 0,
            };
            lock (store.Lock) store.Table("markers").Add(marker);
            return Data(new[] { new JsonObject { ["id"] = (string)marker["id"], ["created_at"] = (string)marker["created_at"], ["position_seconds"] = 0, ["description"] = (string)marker["description"] } });
        });

        // The markers of one video (video_id) or of a user's latest video (user_id), newest first,
        // to the token of the user or of the video's owner.
        app.MapGet("/helix/streams/markers", (HttpRequest request) =>
        {
            string userId = request.Query["user_id"], videoId = request.Query["video_id"];
            if (string.IsNullOrEmpty(userId) == string.IsNullOrEmpty(videoId)) return Error(400, "the request must give user_id or video_id, not both");
            lock (store.Lock)
            {
                var owner = string.IsNullOrEmpty(videoId) ? userId : (string)store.Where("videos", "id", new[] { videoId }).Concat(store.Where("markers", "video_id", new[] { videoId })).FirstOrDefault()?["user_id"];
                if (owner == null) return Error(404, "video not found");
                if (!OwnsChannel3(request, store, owner)) return Unauthorized();
                var videos = store.Table("markers").OfType<JsonObject>()
                    .Where(m => (string.IsNullOrEmpty(userId) || (string)m["user_id"] == userId) && (string.IsNullOrEmpty(videoId) || (string)m["video_id"] == videoId))
                    .OrderByDescending(m => (string)m["created_at"]).GroupBy(m => (string)m["user_id"]).Select(user =>
                    {
                        var record = store.Where("users", "id", new[] { user.Key }).FirstOrDefault();
                        var latest = user.GroupBy(m => (string)m["video_id"]).Take(string.IsNullOrEmpty(videoId) ? 1 : int.MaxValue);
                        return (JsonNode)new JsonObject
                        {
                            ["user_id"] = user.Key, ["user_name"] = (string)record?["display_name"], ["user_login"] = (string)record?["login"],
                            ["videos"] = new JsonArray(latest.Select(v => (JsonNode)new JsonObject
                            {
                                ["video_id"] = v.Key,
                                ["markers"] = new JsonArray(v.Select(m => (JsonNode)new JsonObject { ["id"] = (string)m["id"], ["created_at"] = (string)m["created_at"], ["description"] = (string)m["description"], ["position_seconds"] = (int)m["position_seconds"], ["url"] = "http://127.0.0.1/videos/" + v.Key }).ToArray()),
                            }).ToArray()),
                        };
                    });
                return Data(videos.ToList());
            }
        });

        // The older API's team list on the same host.
        app.MapGet("/kraken/teams", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock) return Data(store.Table("teams").Select(t => t.DeepClone()).ToList());
        });

        app.MapPost("/gql", async (HttpRequest request) =>
        {
            if (!request.Headers.ContainsKey("Client-Id")) return Error(400, "missing Client-Id");
            var body = await Body(request);
            var query = (string)body["query"] ?? "";
            var variables = body["variables"] as JsonObject ?? new JsonObject();
            lock (store.Lock)
            {
                if (query.Contains("getTokenInvite"))
                {
                    // The channel's open invite links.
                    var invites = store.Where("guest_invites", "channel_id", new[] { (string)variables["channelID"] })
                        .Where(i => i["guest_token"] == null)
                        .Select(i => (JsonNode)new JsonObject { ["inviteID"] = (string)i["inviteID"], ["token"] = (string)i["token"] });
                    return Gql3(new JsonArray(invites.ToArray()));
                }
                if (query.Contains("RedeemGuestStarInviteToken"))
                {
                    // An invite link redeems once, for the token it was issued with.
                    var invite = store.Where("guest_invites", "inviteID", new[] { (string)variables["inviteID"] })
                        .FirstOrDefault(i => (string)i["token"] == (string)variables["token"] && i["guest_token"] == null);
                    if (invite == null) return Gql3(new JsonArray());
                    invite["guest_token"] = "guest-" + Guid.NewGuid();
                    return Gql3(new JsonArray(new JsonObject { ["guestToken"] = (string)invite["guest_token"] }));
                }
                if (query.Contains("ClientIntegrity"))
                {
                    // An integrity token is issued to a signed-in user only.
                    var user = UserOfToken(request, store);
                    if (user == null) return Unauthorized();
                    var token = new JsonObject { ["token"] = "integrity-" + Guid.NewGuid(), ["user_id"] = user, ["expiration"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeMilliseconds() };
                    store.Table("integrity_tokens").Add(token);
                    return Gql3(new JsonObject { ["integrity"] = new JsonObject { ["token"] = (string)token["token"], ["expiration"] = (long)token["expiration"] } });
                }
                if (query.Contains("UserTeams_user"))
                {
                    // The user named in the query and its first team (its primary membership).
                    var login = System.Text.RegularExpressions.Regex.Match(query, "user\\(login: \"([^\"]*)\"\\)").Groups[1].Value;
                    var user = store.Where("users", "login", new[] { login }).FirstOrDefault();
                    if (user == null) return Gql3(new JsonObject { ["user"] = null });
                    var teams = store.Where("team_members", "user_id", new[] { (string)user["id"] }).Take(1)
                        .SelectMany(m => store.Where("teams", "name", new[] { (string)m["team"] }))
                        .Select(t => (JsonNode)new JsonObject { ["node"] = new JsonObject { ["team"] = new JsonObject { ["logoURL"] = (string)t["logo"], ["name"] = (string)t["name"] } } });
                    return Gql3(new JsonObject { ["user"] = new JsonObject { ["id"] = (string)user["id"], ["login"] = login, ["primaryTeamMemberships"] = new JsonObject { ["edges"] = new JsonArray(teams.ToArray()) } } });
                }
                return Error(400, "unknown operation");
            }
        });

        // The session host (/passport/...): a session cookie of Data/sessions.json is current; its
        // session refreshes while the cookie and session token belong together.
        app.MapPost("/passport/sessions/current", (HttpRequest request) =>
        {
            var cookie = request.Headers.Authorization.ToString().Split(' ').Last();
            lock (store.Lock)
                return store.Where("sessions", "cookie", new[] { cookie }).Any() ? Results.Text("true", "application/json") : Results.Text("false", "application/json", statusCode: 401);
        });
        app.MapMethods("/passport/sessions/{session}/refresh", new[] { "PATCH" }, (HttpRequest request, string session) =>
        {
            var cookie = request.Headers.Authorization.ToString().Split(' ').Last();
            lock (store.Lock)
                return Results.Text(new JsonObject { ["status"] = store.Where("sessions", "cookie", new[] { cookie }).Any(s => (string)s["session"] == session) ? "SUCCESS" : "FAILED" }.ToJsonString(), "application/json");
        });
    }

    /// <summary>Authorized, with the token's user as the channel named.</summary>
    static bool OwnsChannel3(HttpRequest request, Store store, string channel) =>
        Authorized(request, store) && UserOfToken(request, store) == channel;

    /// <summary>The channel's records of a table (those with an "id" given, if any), leaving out a hidden status.</summary>
    static IResult ListOwned3(HttpRequest request, Store store, string table, string hiddenStatus)
    {
        var channel = (string)request.Query["broadcaster_id"];
        if (!OwnsChannel3(request, store, channel)) return Unauthorized();
        lock (store.Lock)
        {
            var records = store.Where(table, "broadcaster_id", new[] { channel })
                .Where(r => !request.Query.ContainsKey("id") || request.Query["id"].Contains((string)r["id"]))
                .Where(r => (string)r["status"] != hiddenStatus);
            return Data(records.Select(r => r.DeepClone()).ToList());
        }
    }

    static bool Rfc3339(string text, out DateTimeOffset at) =>
        DateTimeOffset.TryParseExact(text, "yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture, DateTimeStyles.None, out at);

    static IResult Gql3(JsonNode data) => Results.Text(new JsonObject { ["data"] = data }.ToJsonString(), "application/json");
}
