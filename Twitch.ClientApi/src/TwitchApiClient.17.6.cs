/*
 * Fetches emote, EventSub and user records through GetResponseAsync. The emote lookup splits its
 * ID list with BatchHelper.Chunk at size 25, sends one request per non-empty chunk, and merges the
 * returned Data lists in chunk order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

// ReSharper disable once CheckNamespace

public partial class TwitchApiClient
{
    #region methods

    public async Task<List<TwitchApiEmote>> GetEmotesFromTagsCompleteAsync(List<string> emoteIds)
    {
        var emotesList = new List<TwitchApiEmote>();

        var emotesUrlPrefix = Module.s<string>(-219599053);

        var emotesQueryList = BatchHelper.Chunk(emoteIds, 25);

        foreach (var emoteTags in emotesQueryList)
        {
            // Empty chunks are skipped, so no request goes out without IDs.
            if (!emoteTags.Any())
                continue;

            var emoteTagsIdsListAsString =
                string.Join(Module.p<string>(1922753807), emoteTags).TrimStart('&');
            var emotesUrl = emotesUrlPrefix + Module.o<string>(-817754226) + emoteTagsIdsListAsString;

            var response = await GetResponseAsync<ApiResponse<TwitchApiEmote>>(emotesUrl)
                .ConfigureAwait(false);

            // Results accumulate across chunks, and only non-empty Data lists are appended.
            if (response.Data.Count > 0)
                emotesList.AddRange(response.Data);
        }

        return emotesList;
    }

    public async Task<EventSubResponse> GetEventSubs()
    {
        return await GetResponseAsync<EventSubResponse>(Module.r<string>(301810743))
            .ConfigureAwait(false);
    }

    public async Task<IEnumerable<string>> GetUserRoles(string requestedUser)
    {
        var data = Module.q<string>(123002419) + requestedUser;
        var response = await GetResponseAsync<ApiResponse<UserRecord>>(data)
            .ConfigureAwait(false);

        if (response.Data.Count > 0)
        {
            // Each returned UserRecord contributes its Id.
            return response.Data.Select(x => x.Id)
                .ToList();
        }

        // An empty Data list yields an empty list rather than null.
        return new List<string>();
    }

    public async Task<List<ChannelEmoteInfo>> GetChannelEmotesAsync(
        string clientId,
        string accessToken,
        string broadcasterName)
    {
        // Passes the credentials and broadcaster name through unchanged, with a fixed fourth
        // argument.
        return await GetChannelEmoteInfosAsync(clientId, accessToken, broadcasterName, Module.s<string>(-290279034))
            .ConfigureAwait(false);
    }

    #endregion
}
