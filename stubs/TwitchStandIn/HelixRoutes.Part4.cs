// Stands in for the Helix routes of the user's block list
// (users/blocks, Data/blocks.json) and drops entitlements (entitlements/drops,
// Data/drops_entitlements.json).
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static partial class HelixRoutes
{
    static void MapPart4(WebApplication app, Store store)
    {
        // The block list of the token's own user; broadcaster_id is required and must be that user.
        app.MapGet("/helix/users/blocks", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            var id = (string)request.Query["broadcaster_id"];
            if (string.IsNullOrEmpty(id)) return Error(400, "Missing required parameter \"broadcaster_id\"");
            if (id != UserOfToken(request, store)) return Error(400, "The ID in broadcaster_id must match the user ID found in the request's OAuth token.");
            lock (store.Lock)
                return Page1(request, store.Where("blocks", "broadcaster_id", new[] { id }).Select(b => (JsonObject)Strip1(b)).ToList(), 100);
        });

        // A user token sees its own user's entitlements, narrowed by id (repeatable) and game_id.
        app.MapGet("/helix/entitlements/drops", (HttpRequest request) =>
        {
            if (!Authorized(request, store)) return Unauthorized();
            if (request.Query.ContainsKey("user_id")) return Error(400, "user_id can't be specified with a user access token");
            lock (store.Lock)
            {
                var drops = store.Where("drops_entitlements", "user_id", new[] { UserOfToken(request, store) })
                    .Where(d => !request.Query.ContainsKey("id") || request.Query["id"].Contains((string)d["id"]))
                    .Where(d => !request.Query.ContainsKey("game_id") || (string)d["game_id"] == (string)request.Query["game_id"]).ToList();
                return Page1(request, drops, 1000);
            }
        });
    }
}
