/*
 * Fetches a channel's charity campaign, looks up one charity item by path, and builds a
 * role-tagged chatter list for a broadcaster. The chatter list uses three requests: the chatters
 * themselves, then the moderators and then the VIPs. Each chatter gets the first role that
 * matches, and the broadcaster is put at the front when not among the chatters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Twitch.Constants;

public partial class TwitchApiClient
{
    private async Task<CharityData> GetCharityCampaignAsync(string channelId)
    {
        var url = RequestUrls.CharityCampaign + channelId;

        var campaignList = await MakeRestRequestAsync<CharityData>(url, -1).ConfigureAwait(false);
        // A null or empty list gives null rather than throwing.
        var campaign = campaignList?.FirstOrDefault();

        return campaign;
    }

    private async Task<CharityItem> GetFirstCharityItemAsync(string path)
    {
        // The same path goes into the URL twice, once before and once after the separator.
        var url = RequestUrls.CharityItemPrefix + path + RequestUrls.CharityItemSeparator + path;

        var response = await MakeRequestAsync<ApiResponse<CharityItem>>(url).ConfigureAwait(false);

        // Only exactly one item counts as found; zero or several items both log a warning and
        // return null.
        if (response.Data.Count == 1)
            return response.Data.First();

        Log.Warning(LogMessages.CharityItemNotFound + path);
        return null;
    }

    private async Task<List<TwitchUser>> GetViewersAsync(TwitchUser user)
    {
        var url = string.Concat(new[]
        {
            RequestUrls.ChattersPrefix,
            user.Id,
            RequestUrls.ChattersModeratorParameter,
            user.Id,
            RequestUrls.ChattersSuffix
        });

        var entries = await MakeRestRequestAsync<ViewerEntry>(url, -1);
        var moderators = await GetModeratorsAsync(user.Id).ConfigureAwait(false);
        var vips = await GetVipsAsync(user.Id).ConfigureAwait(false);

        var viewers = new List<TwitchUser>();
        var isBroadcasterMissing = true;

        if (entries.Count > 0)
        {
            foreach (var entry in entries)
            {
                var viewer = new TwitchUser
                {
                    Name = entry.Login,
                    Id = entry.Id,
                    DisplayName = entry.Name
                };

                // Checks run in order, so a broadcaster also listed as moderator stays
                // Broadcaster, and a moderator who is also a VIP gets Moderator.
                if (viewer.Id == user.Id)
                {
                    viewer.ViewerRole = ViewerRole.Broadcaster;
                    isBroadcasterMissing = false;
                }
                else if (moderators.Any(x => x.Id == viewer.Id))
                {
                    viewer.ViewerRole = ViewerRole.Moderator;
                }
                else if (vips.Any(x => x.Id == viewer.Id))
                {
                    viewer.ViewerRole = ViewerRole.Vip;
                }
                else
                {
                    viewer.ViewerRole = ViewerRole.Viewer;
                }

                viewers.Add(viewer);
            }
        }

        // Inserts the passed user object unchanged at index 0, keeping whatever ViewerRole the
        // caller set; with no chatters the result is just this one user.
        if (isBroadcasterMissing)
            viewers.Insert(0, user);

        return viewers;
    }
}
