/*
 * Looks up a game by name and sets it as the channel's game, posts a single chat message, or posts
 * a list of names after checking them. Each method turns a TwitchApiError into null or false
 * rather than throwing, so callers must check the return value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;
using Twitch.Common;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
    public async Task<GameInfo> GetGameInfo(string gameName, string channelKey)
    {
        try
        {
            var resource = $"games?name={WebUtility.UrlEncode(gameName)}";
            var games = await GetResultListAsync<GameInfo>(resource, -1).ConfigureAwait(false);

            if (games.Count <= 0)
            {
                Log.Warning("Not found: " + gameName);
                return null;
            }

            // When several games match, only the first one returned is used.
            var game = games.First();

            // The game is returned only if the channel update succeeds; a failed update gives
            // null, just as a missing game does.
            if (!await UpdateChannelGame(channelKey, game.Id).ConfigureAwait(false))
                return null;

            return game;
        }
        catch (TwitchApiError)
        {
            return null;
        }
    }

    public async Task<bool> SendMessageToChannel(string channel, string message)
    {
        try
        {
            var resource = $"chat?broadcaster_id={channel}";

            var jsonObject = new JObject();
            jsonObject.Add("message", message);

            return await PostCallAsync<bool>(resource, jsonObject).ConfigureAwait(false);
        }
        catch (TwitchApiError)
        {
            return false;
        }
    }

    public async Task<bool> SendNameList(List<string> names, string channel)
    {
        // More than ten names are rejected before validation or any network call; exactly ten is
        // allowed.
        if (names.Count > 10)
        {
            Log.Error(string.Format(Module.p<string>(-830797300), names.Count));
            return false;
        }

        // All invalid names are gathered so that one log entry can report their count and list
        // them.
        var invalidNames = names.Where(IsInvalidName).ToList();

        if (invalidNames.Count > 0)
        {
            Log.Error(string.Format(Module.s<string>(-829011872), invalidNames.Count, string.Join(Module.p<string>(-300342166), invalidNames)));
            return false;
        }

        var resource = $"chat?broadcaster_id={channel}";

        var jsonObject = new JObject();
        jsonObject.Add(Module.s<string>(1542670295), JArray.FromObject(names));

        try
        {
            return await PostCallAsync<bool>(resource, jsonObject).ConfigureAwait(false);
        }
        catch (TwitchApiError)
        {
            return false;
        }
    }
}
