/*
 * Reads emotes, clip details and stream details through GET requests, each awaited without
 * resuming on the captured context and reduced to a list or its first entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<TwitchApiEmote>> GetEmotes()
    {
        List<TwitchApiEmote> list = new List<TwitchApiEmote>();
        ApiResponse<TwitchApiEmote> result = await SendGetAsync<ApiResponse<TwitchApiEmote>>("chat/emotes").ConfigureAwait(continueOnCapturedContext: false);
        // When the response holds no items, the freshly created empty list is returned instead of
        // the response's own list.
        if (result.Items.Count > 0)
        {
            list = result.Items;
        }
        return list;
    }

    public async Task<ApiItem> GetClipInfo(string clipId)
    {
        string requestUri = "clips?id=" + clipId;
        ApiListResponse<List<ApiItem>> result = await SendGetAsync<ApiListResponse<List<ApiItem>>>(requestUri).ConfigureAwait(continueOnCapturedContext: false);
        // Yields the first clip in Data, or null when Data is empty.
        return result.Data.FirstOrDefault();
    }

    public async Task<ChannelEntry> GetStreamInfo(string channelName)
    {
        string requestUri = "streams?user_login=" + channelName;
        ApiListResponse<List<ChannelEntry>> result = await SendGetAsync<ApiListResponse<List<ChannelEntry>>>(requestUri).ConfigureAwait(continueOnCapturedContext: false);
        return result.Data.FirstOrDefault();
    }

    public async Task<StreamData> GetStreamData(string channelName)
    {
        // Unlike the other calls, this passes a full URL rather than a relative path.
        List<StreamData> list = await GetListAsync<StreamData>("https://tmi.twitch.tv/group/user/" + channelName, -1).ConfigureAwait(continueOnCapturedContext: false);
        // Only the first entry is returned; an empty list gives null.
        return list.Count == 0 ? null : list[0];
    }
}
