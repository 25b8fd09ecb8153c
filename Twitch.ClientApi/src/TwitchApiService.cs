using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Enums;

/// <summary>
/// Class that handles all Twitch API calls
/// </summary>
public partial class TwitchApiService
{
    /// <summary>
    /// Retrieves all viewers currently active in the broadcaster's chat, together with their roles
    /// </summary>
    /// <param name="broadcaster">The owner of the channel</param>
    /// <returns>The viewers in chat, the broadcaster always included</returns>
    public async Task<List<Viewer>> GetChatViewers(Viewer broadcaster)
    {
        var formatUrl = string.Concat(new string[]
        {
            Module.s<string>(2078690617),
            broadcaster.Login,
            Module.r<string>(1100737365),
            broadcaster.Login,
            Module.r<string>(1390649489)
        });
        List<PageRecord> chatters = await GetAllPagesAsync<PageRecord>(formatUrl, -1);

        // Moderators and VIPs are fetched once before the loop so each chatter is matched against
        // the same snapshot.
        IEnumerable<Viewer> moderators = await GetModeratorsAsync(broadcaster.Login).ConfigureAwait(false);
        IEnumerable<Viewer> vips = await GetVipsAsync(broadcaster.Login).ConfigureAwait(false);

        List<Viewer> viewers = new List<Viewer>();
        bool broadcasterMissing = true;

        // With no chatters the result holds only the broadcaster, placed first.
        if (chatters.Count > 0)
        {
            foreach (var chatter in chatters)
            {
                var viewer = new Viewer
                {
                    Login = chatter.Login,
                    DisplayName = chatter.DisplayName,
                    Status = chatter.Status
                };

                if (viewer.Login == broadcaster.Login)
                {
                    viewer.Role = ViewerRole.Broadcaster;
                    broadcasterMissing = false;
                }
                else if (moderators.Any(moderator => moderator.Login == viewer.Login))
                {
                    viewer.Role = ViewerRole.Mod;
                }
                else if (vips.Any(vip => vip.Login == viewer.Login))
                {
                    viewer.Role = ViewerRole.VIP;
                }
                else
                {
                    viewer.Role = ViewerRole.Viewer;
                }

                viewers.Add(viewer);
            }
        }

        if (broadcasterMissing)
        {
            // The broadcaster object is inserted as passed in, so its Role and Status are whatever
            // the caller set; it is not retagged as Broadcaster here.
            viewers.Insert(0, broadcaster);
        }

        return viewers;
    }

    /// <summary>
    /// Retrieves the list of viewer items from the API
    /// </summary>
    /// <returns>The items contained in the response</returns>
    public async Task<List<ViewerItem>> GetViewerItems()
    {
        var formatUrl = Module.s<string>(-528020198);
        ApiResponse<ViewerItem> response = await GetAsync<ApiResponse<ViewerItem>>(formatUrl).ConfigureAwait(false);

        // ToList copies Data into a new list the caller may change.
        return response.Data.ToList();
    }
}
