using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Http;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Results from all chunks are merged in chunk order.
    /// </summary>
    public async Task<List<TwitchApiEmote>> GetEmotesAsync(List<string> channelIds)
    {
        var emoteChunks = Batching.Chunk(channelIds, 25);
        var emotes = new List<TwitchApiEmote>();
        var baseUrl = UrlResolver.BaseLink;

        foreach (var chunk in emoteChunks)
        {
            // An empty chunk is skipped, so no request goes out without an id.
            if (!chunk.Any())
            {
                continue;
            }

            // The ids are emote sets (its callers pass emoteSetIds; Helix takes up to 25 a call):
            // each id after the first gets its own emote_set_id= key, so ids a, b, c become
            // "a&emote_set_id=b&emote_set_id=c" after the fixed "?emote_set_id=".
            var parameters = string.Join("&emote_set_id=", chunk).TrimStart('&');
            var url = baseUrl + "/chat/emotes/set?emote_set_id=" + parameters;

            var response = await GetResourceAsync<ApiResponse<TwitchApiEmote>>(url).ConfigureAwait(false);

            if (response.Data.Count > 0)
            {
                emotes.AddRange(response.Data);
            }
        }

        return emotes;
    }

    public async Task<int> GetEntryCountAsync(string queryPath)
    {
        var url = "" + queryPath + "";

        var result = await GetResourceAsync<ApiListResponse<List<ApiItem>>>(url).ConfigureAwait(false);

        // A missing total counts as zero.
        return result.Total.GetValueOrDefault();
    }

    public async Task<List<QueryRecord>> QueryRecordsAsync(string firstKey, string secondKey, string thirdKey)
    {
        var result = await QueryAsync(firstKey, secondKey, thirdKey, "").ConfigureAwait(false);

        return result;
    }
}
