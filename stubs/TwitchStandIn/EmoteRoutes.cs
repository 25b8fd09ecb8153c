// Stands in for the third-party emote APIs the built providers read: BTTV (/bttv/...), FFZ
// (/ffz/...) and 7TV (/7tv/...). Each provider's global and per-channel emotes come from its own
// table (Data/bttv_emotes.json, Data/ffz_emotes.json, Data/seventv_emotes.json): a record with no
// "channel" is global, one with "channel": "<user id>" belongs to that channel ("shared": true marks
// a BTTV shared emote). A channel is named by its user id or login (Data/users.json; BTTV by
// its Twitch user id only); an unknown channel answers 404 as the real APIs do.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class EmoteRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        // BTTV: the global emotes as a list, a channel as {id, channelEmotes, sharedEmotes}.
        app.MapGet("/bttv/emotes/global", () =>
        {
            lock (store.Lock)
                return Json(new JsonArray(Emotes(store, "bttv_emotes", null).Select(BttvEmote).ToArray()));
        });
        app.MapGet("/bttv/users/twitch/{id}", (string id) =>
        {
            lock (store.Lock)
            {
                var user = store.Where("users", "id", new[] { id }).FirstOrDefault();
                if (user == null) return NotFound();
                var emotes = Emotes(store, "bttv_emotes", (string)user["id"]);
                return Json(new JsonObject
                {
                    ["id"] = (string)user["id"],
                    ["channelEmotes"] = new JsonArray(emotes.Where(e => !Shared(e)).Select(BttvEmote).ToArray()),
                    ["sharedEmotes"] = new JsonArray(emotes.Where(Shared).Select(BttvEmote).ToArray())
                });
            }
        });

        // FFZ: the global sets as {default_sets, sets}, a room as {room: {id, twitch_id, set}, sets}.
        app.MapGet("/ffz/set/global", () =>
        {
            lock (store.Lock)
            {
                var emotes = Emotes(store, "ffz_emotes", null);
                var setIds = emotes.Select(e => (int)e["set"]).Distinct().ToList();
                return Json(new JsonObject
                {
                    ["default_sets"] = new JsonArray(setIds.Select(id => (JsonNode)id).ToArray()),
                    ["sets"] = FfzSets(emotes)
                });
            }
        });
        app.MapGet("/ffz/room/{channel}", (string channel) =>
        {
            lock (store.Lock)
            {
                var user = User(store, channel);
                var emotes = user == null ? null : Emotes(store, "ffz_emotes", (string)user["id"]);
                if (emotes == null || emotes.Count == 0) return NotFound();
                return Json(new JsonObject
                {
                    ["room"] = new JsonObject { ["id"] = (string)user["login"], ["twitch_id"] = (string)user["id"], ["set"] = (int)emotes[0]["set"] },
                    ["sets"] = FfzSets(emotes)
                });
            }
        });

        // 7TV: global and channel emotes as lists of {id, name, mime, width, height, urls}.
        app.MapGet("/7tv/emotes/global", () =>
        {
            lock (store.Lock)
                return Json(new JsonArray(Emotes(store, "seventv_emotes", null).Select(SevenTvEmote).ToArray()));
        });
        app.MapGet("/7tv/users/{channel}/emotes", (string channel) =>
        {
            lock (store.Lock)
            {
                var user = User(store, channel);
                if (user == null) return NotFound();
                return Json(new JsonArray(Emotes(store, "seventv_emotes", (string)user["id"]).Select(SevenTvEmote).ToArray()));
            }
        });
    }

    private static JsonObject User(Store store, string channel) =>
        store.Where("users", "id", new[] { channel }).Concat(store.Where("users", "login", new[] { channel })).FirstOrDefault();

    private static System.Collections.Generic.List<JsonObject> Emotes(Store store, string table, string channel) =>
        store.Table(table).OfType<JsonObject>().Where(e => (string)e["channel"] == channel).ToList();

    private static bool Shared(JsonObject emote) => (bool?)emote["shared"] == true;

    private static JsonNode BttvEmote(JsonObject e) =>
        new JsonObject { ["id"] = (string)e["id"], ["code"] = (string)e["code"], ["imageType"] = (string)e["imageType"] };

    private static JsonObject FfzSets(System.Collections.Generic.List<JsonObject> emotes)
    {
        var sets = new JsonObject();
        foreach (var group in emotes.GroupBy(e => (int)e["set"]))
            sets[group.Key.ToString()] = new JsonObject
            {
                ["id"] = group.Key,
                ["emoticons"] = new JsonArray(group.Select(e => (JsonNode)new JsonObject
                {
                    ["id"] = (int)e["id"], ["name"] = (string)e["name"], ["urls"] = e["urls"].DeepClone()
                }).ToArray())
            };
        return sets;
    }

    private static JsonNode SevenTvEmote(JsonObject e) => new JsonObject
    {
        ["id"] = (string)e["id"], ["name"] = (string)e["name"], ["mime"] = (string)e["mime"],
        ["width"] = e["width"].DeepClone(), ["height"] = e["height"].DeepClone(), ["urls"] = e["urls"].DeepClone()
    };

    private static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

    private static IResult NotFound() => Results.Text("{\"message\":\"Not found\"}", "application/json", statusCode: 404);
}
