/*
 * Adds three async API calls built on shared request helpers: posting one value as a JSON body,
 * fetching game info and returning it only when a channel lookup confirms it, and checking an
 * access token. The last two turn a TwitchApiError into null or false instead of letting it
 * propagate.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<bool> PostValueAsync(string baseUrl, string id, string value)
    {
        string url = "" + baseUrl + "" + id;

        JObject payload = new JObject();
        payload[""] = value;

        return await PostJsonAsync(url, payload).ConfigureAwait(false);
    }

    public async Task<GameInfo> GetGameInfoAsync(string id, string channel)
    {
        string url = $"{ApiVersion.V5}{Endpoints.Games}?id={WebUtility.UrlEncode(id)}";

        try
        {
            List<GameInfo> games = await FetchItemsAsync<GameInfo>(url, -1).ConfigureAwait(false);

            if (games.Count > 0)
            {
                // Only the first result is checked; any further matches are ignored.
                GameInfo game = games.First();

                if (await LookupGameAsync(channel, game.Id).ConfigureAwait(false))
                    return game;
            }

            // Reached when no game came back or the lookup rejected it; execution then falls
            // through to return null.
            Log.Warning("" + id);
        }
        catch (Twitch.Common.Exceptions.TwitchApiError)
        {
            return null;
        }

        return null;
    }

    public async Task<bool> ValidateAccessTokenAsync(string channel, string accessToken)
    {
        string url = $"{ApiVersion.Token}?channel={channel}";

        JObject payload = new JObject();
        payload.Add("token", accessToken);

        try
        {
            // The response is read as a bool.
            return await SendJsonAsync<bool>(url, payload).ConfigureAwait(false);
        }
        catch (Twitch.Common.Exceptions.TwitchApiError)
        {
            return false;
        }
    }
}
