using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Enums;

public partial class PageLoader
{
    /// <summary> Get the latest versions of all file downloads from the Twitch API. </summary>
    /// <returns> The latest versions of all file downloads from the Twitch API. </returns>
    public async Task<List<ResultItem>> GetLatestFileAnnouncements()
    {
        var url = "https://releases.twitch.tv/releases.json";
        var response = await GetDataAndHeaders<ApiResponse<ResultItem>>(url).ConfigureAwait(false);
        return response.Data.ToList();
    }

    /// <summary>
    /// Get the chatters of the provided channel together with their roles.
    /// </summary>
    /// <param name="channel">Channel</param>
    /// <returns>List with Chatters</returns>
    public async Task<List<BatchResponse>> GetChannelChatters(BatchResponse channel)
    {
        var url = string.Concat(new string[] { "https://tmi.twitch.tv/group/user/", channel.Login, "/", channel.Login, "/chatters" });
        // The moderator and VIP lists are fetched after the chatters; every chatter is matched
        // against them by login, with exact, case-sensitive string comparison.
        var imptData = await GetListAsync<RuleItem>(url, -1);
        var moderators = await GetModeratorsAsync(channel.Login).ConfigureAwait(false);
        var vips = await GetVipsAsync(channel.Login).ConfigureAwait(false);
        var convertedChatterList = new List<BatchResponse>();
        // Stays true until the broadcaster shows up among the chatters.
        var addChannel = true;

        if (imptData.Count > 0)
        {
            foreach (var chatter in imptData)
            {
                var viewer = new BatchResponse();
                viewer.Login = chatter.Login;
                viewer.DisplayName = chatter.DisplayName;
                viewer.Color = chatter.Color;

                // Role checks run in priority order, so a login that is broadcaster, moderator and
                // VIP at once gets only the first matching role.
                if (viewer.Login == channel.Login)
                {
                    viewer.Role = ViewerRole.Broadcaster;
                    addChannel = false;
                }
                else if (moderators.Any(m => m.Login == viewer.Login))
                {
                    viewer.Role = ViewerRole.Moderator;
                }
                else if (vips.Any(v => v.Login == viewer.Login))
                {
                    viewer.Role = ViewerRole.Vip;
                }
                else
                {
                    viewer.Role = ViewerRole.Viewer;
                }

                convertedChatterList.Add(viewer);
            }
        }

        // The owner is always listed: if the chatter data never matched the channel login
        // (including when it came back empty), the channel object is put first as passed in,
        // keeping whatever Role it already had.
        if (addChannel) convertedChatterList.Insert(0, channel);
        return convertedChatterList;
    }
}
