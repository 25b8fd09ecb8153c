/*
 * Wraps several Twitch API GET calls on the partial TwitchApiClient, each building a URL from
 * BaseUrl plus a path and awaiting GetAsync with the expected response type. GetEmotes splits ids
 * into batches, sends one request per batch and concatenates each batch's Data in order. The other
 * methods send a single request and return the deserialized response, or only its Total count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<TwitchApiEmote>> GetEmotes(List<string> emoteIds)
    {
        // With batches of 25, 60 ids would give requests of 25, 25 and 10 ids.
        const int emotesPerRequest = 25;

        var emoteList = new List<TwitchApiEmote>();

        // Twitch has a maximum number of emotes per request
        // Iterate emotes in batches (chunks) of 25
        foreach (var emoteChunk in ChunkHelper.Chunks(emoteIds, emotesPerRequest))
        {
            // Skips an empty chunk so no request is sent with no ids.
            if (!emoteChunk.Any()) continue;

            // Ids are joined with "&emote_set_id=", so each id in a chunk follows the parameter name.
            var payloadEmoteString = string.Join("&emote_set_id=", emoteChunk);
            var payloadEmote = payloadEmoteString.TrimStart('&');
            // Example: ids "a" and "b" join to "a&emote_set_id=b", and the prefix's own
            // "emote_set_id=" names the first id.
            var requestEmotes = $"{BaseUrl + "chat/emotes/set?emote_set_id="}{payloadEmote}";

            var apiEmoteSegment = await GetAsync<DataResponse<TwitchApiEmote>>(requestEmotes).ConfigureAwait(false);

            if (apiEmoteSegment.Data.Count <= 0) continue;

            emoteList.AddRange(apiEmoteSegment.Data);
        }

        return emoteList;
    }

    public async Task<EventSubResponse> Block()
    {
        var request = BaseUrl + "users/blocks";

        return await GetAsync<EventSubResponse>(request).ConfigureAwait(false);
    }

    public async Task<int> GetTotalCount(string endpoint)
    {
        var request = BaseUrl + endpoint + "";

        var response = await GetAsync<PagedResponse<List<ApiItem>>>(request).ConfigureAwait(false);

        // A response with no Total gives 0.
        return response.Total.GetValueOrDefault();
    }

    public async Task<ApiResult> GetDropsEntitlement(string id)
    {
        var parameter = $"id={id}";
        var request = $"{BaseUrl}{"entitlements/drops?"}{parameter}";

        var entitlement = await GetAsync<ApiResult>(request).ConfigureAwait(false);

        return entitlement;
    }

    public async Task<List<ApiItem2>> GetFollowers(string authToken, string broadcasterId, string clientId)
    {
        var request = BaseUrl + "users/follows?";

        var result = await GetAsyncChange(authToken, broadcasterId, clientId, request).ConfigureAwait(false);

        return result;
    }
}
