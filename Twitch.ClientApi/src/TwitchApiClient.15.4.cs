/*
 * Queries the Twitch Helix API for a user's followed channel ids, emote details by id and the
 * EventSub subscription list. Each method builds a request path, awaits the shared SendGetRequest
 * helper without resuming on the captured context, and returns the parsed response or its Data
 * items.
 */
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.ExtensionProto;

public partial class TwitchApiClient
{
    public async Task<IEnumerable<string>> GetFollowedChannelIds(string username)
    {
        var requestUri = $"https://api.twitch.tv/helix/users/follows?from_id={username}";

        var response = await SendGetRequest<ApiResponse<ApiUser>>(requestUri).ConfigureAwait(false);
        // An empty Data yields an empty list rather than null.
        if (response.Data.Count > 0)
        {
            return response.Data.Select(x => x.Id).ToList();
        }

        return new List<string>();
    }

    public async Task<List<TwitchApiEmote>> GetEmoteList(List<string> emoteIds)
    {
        // Splits ids into groups of 25, so 60 ids cost three requests (25, 25, 10).
        IEnumerable<IEnumerable<string>> emoteChunks = emoteIds.Batch(25);

        var ret = new List<TwitchApiEmote>();
        foreach (IEnumerable<string> emoteChunk in emoteChunks)
        {
            if (!emoteChunk.Any())
            {
                continue;
            }

            // For ids a and b this yields "emotes?id=a&id=b".
            var emotesRequestPath = $"emotes?id={string.Join("&id=", emoteChunk).TrimStart('&')}";
            var response = await SendGetRequest<ApiResponse<TwitchApiEmote>>(emotesRequestPath).ConfigureAwait(false);
            // Results from every chunk accumulate in request order.
            if (response.Data.Count > 0)
            {
                ret.AddRange(response.Data);
            }
        }

        return ret;
    }

    public async Task<EventSubResponse> GetEventSubList()
    {
        return await SendGetRequest<EventSubResponse>("eventsub/subscriptions").ConfigureAwait(false);
    }
}
