/*
 * Wraps three Twitch API calls so that a TwitchApiError becomes false or null instead of being
 * thrown. A clip request posts a broadcaster_id JSON body. A category search takes the first match
 * and applies it through SetGameAsync. A tag update checks the list locally before sending it.
 * Only TwitchApiError is caught, so other exceptions still reach the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    private async Task<bool> SendBoolRequestAsync(string endpoint, string payload)
    {
        try
        {
            var query = $"clips/{endpoint}";
            var jsonBody = new JObject();
            // The payload argument becomes the broadcaster_id value in the body.
            jsonBody.Add("broadcaster_id", payload);
            return await SendJsonAsync<bool>(query, jsonBody).ConfigureAwait(false);
        }
        catch (Twitch.Common.Exceptions.TwitchApiError)
        {
            return false;
        }
    }

    private async Task<GameInfo> FetchGameInfoAsync(string searchText, string basePath)
    {
        try
        {
            // Encoding stops spaces or ampersands in the search text from breaking the query
            // string.
            var escapedText = WebUtility.UrlEncode(searchText);
            var query = $"search/categories?query={escapedText}";
            var response = await GetJsonAsync<GameInfo>(query, -1).ConfigureAwait(false);
            if (response.Count > 0)
            {
                var gameInfo = response.First();
                // The first match is returned only if setting its Id succeeds, so a failed set
                // gives null, as no match does.
                if (await SetGameAsync(basePath, gameInfo.Id).ConfigureAwait(false))
                {
                    return gameInfo;
                }
                return null;
            }
            else
            {
                Log.Warning($"Cannot find game info for {searchText}");
                return null;
            }
        }
        catch (Twitch.Common.Exceptions.TwitchApiError)
        {
            return null;
        }
    }

    private async Task<bool> UpdateTagsAsync(List<string> tags, string endpoint)
    {
        try
        {
            // Eleven tags fail here without any request, while exactly ten go on to validation.
            if (tags.Count > 10)
            {
                Log.Error($"Cannot update stream tags: too many tags {tags.Count}");
                return false;
            }
            else
            {
                // Every invalid tag is collected, so one log line names them all.
                var invalidTags = tags.Where(t => !IsTagValid(t)).ToList();
                if (invalidTags.Count > 0)
                {
                    Log.Error($"Cannot update stream tags: {invalidTags.Count} invalid tags: {string.Join(", ", invalidTags)}");
                    return false;
                }
                else
                {
                    var query = "streams/tags?broadcaster_id=" + endpoint;
                    var jsonBody = new JObject();
                    jsonBody.Add("tag_ids", JArray.FromObject(tags));
                    return await SendJsonAsync<bool>(query, jsonBody).ConfigureAwait(false);
                }
            }
        }
        catch (Twitch.Common.Exceptions.TwitchApiError)
        {
            return false;
        }
    }
}
