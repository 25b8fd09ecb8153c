// Stands in for Twitch's Helix API (/helix/...): the routes the built TwitchApiClient calls,
// answered from the store with the envelope Helix uses ({"data": [...]}).
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static partial class HelixRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        // Rate limit: a token whose record has "points" holds that many request points, and
        // earns them back at that many a second; a request with no whole point left gets 429.
        var buckets = new System.Collections.Generic.Dictionary<string, (double Points, System.DateTime At)>();
        app.Use(async (context, next) =>
        {
            var token = context.Request.Headers.Authorization.ToString().Split(' ').Last();
            int? points;
            lock (store.Lock)
                points = (int?)store.Where("tokens", "token", new[] { token }).FirstOrDefault()?["points"];
            if (points != null && context.Request.Path.StartsWithSegments("/helix"))
            {
                var now = System.DateTime.UtcNow;
                lock (buckets)
                {
                    var bucket = buckets.TryGetValue(token, out var b) ? b : (points.Value, now);
                    bucket.Points = System.Math.Min(points.Value, bucket.Points + (now - bucket.At).TotalSeconds * points.Value);
                    buckets[token] = bucket.Points < 1 ? (bucket.Points, now) : (bucket.Points - 1, now);
                    if (bucket.Points < 1)
                    {
                        context.Response.StatusCode = 429;
                        return;
                    }
                }
            }
            await next();
        });
        app.MapGet("/helix/users", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            lock (store.Lock)
            {
                var users = request.Query.ContainsKey("id") ? store.Where("users", "id", request.Query["id"])
                    : request.Query.ContainsKey("login") ? store.Where("users", "login", request.Query["login"].Select(l => l.ToLowerInvariant()))
                    : store.Where("users", "id", new[] { UserOfToken(request, store) });
                return Data(users.Select(u => u.DeepClone()));
            }
        });
        MapPart3(app, store);
        MapPart1(app, store);
        MapPart2(app, store);
        MapPart4(app, store);
    }

    /// <summary>A request carries a client id and a token that Data/tokens.json issued.</summary>
    public static bool Authorized(HttpRequest request, Store store) =>
        request.Headers.ContainsKey("Client-ID") && UserOfToken(request, store) != null;

    /// <summary>The user id the token names: tokens are issued as "token-USERID" in Data/tokens.json.</summary>
    public static string UserOfToken(HttpRequest request, Store store)
    {
        var token = request.Headers.Authorization.ToString().Split(' ').Last();
        lock (store.Lock)
            return (string)store.Where("tokens", "token", new[] { token }).FirstOrDefault()?["user_id"];
    }

    public static IResult Data(System.Collections.Generic.IEnumerable<JsonNode> items) =>
        Results.Text(new JsonObject { ["data"] = new JsonArray(items.ToArray()), ["pagination"] = new JsonObject() }.ToJsonString(), "application/json");

    /// <summary>A Helix error reply: {"error": the status's reason, "status", "message"}.</summary>
    public static IResult Error(int status, string message) =>
        Results.Text(new JsonObject { ["error"] = Microsoft.AspNetCore.WebUtilities.ReasonPhrases.GetReasonPhrase(status), ["status"] = status, ["message"] = message }.ToJsonString(), "application/json", statusCode: status);

    public static IResult Unauthorized() =>
        Results.Text("{\"error\":\"Unauthorized\",\"status\":401,\"message\":\"Invalid OAuth token\"}", "application/json", statusCode: 401);
}
