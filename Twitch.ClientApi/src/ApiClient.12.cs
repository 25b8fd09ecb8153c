/*
 * Builds a role-tagged list of a channel's chatters and also fetches a separate chatter list.
 * GetViewersRobber loads chatters, moderators and VIPs, gives each chatter one role, and makes
 * sure the channel itself appears in the result; GetChatters returns the Data of one response as a
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class ApiClient
{
    private async Task<List<Viewer>> GetViewersRobber(Viewer channel)
    {
        var channelViewersUrl = string.Concat("https://tmi.twitch.tv/group/user/", channel.Id, "/chatters", channel.Id, string.Empty);
        var chatters = await GetList<UserIdentity>(channelViewersUrl, -1);
        // Moderators and VIPs are fetched once, then scanned for each chatter.
        var moderators = await GetModerators(channel.Id).ConfigureAwait(false);
        var vips = await GetVips(channel.Id).ConfigureAwait(false);
        var retList = new List<Viewer>();
        // Stays true unless a chatter's Id equals the channel's Id.
        var channelMissing = true;
        if (chatters.Count > 0)
        {
            foreach (var chatter in chatters)
            {
                var robberViewer = new Viewer();
                robberViewer.HanhleOrDisplayName = chatter.DisplayName;
                robberViewer.Id = chatter.Id;
                robberViewer.Name = chatter.Name;

                // Precedence is Streamer, then Moderator, then Vip, so a user who is both a
                // moderator and a VIP gets Moderator.
                if (robberViewer.Id == channel.Id)
                {
                    robberViewer.Role = Twitch.Common.Enums.ViewerRole.Streamer;
                    channelMissing = false;
                }
                else if (moderators.Any(m => m.Id == robberViewer.Id))
                {
                    robberViewer.Role = Twitch.Common.Enums.ViewerRole.Moderator;
                }
                else if (vips.Any(m => m.Id == robberViewer.Id))
                {
                    robberViewer.Role = Twitch.Common.Enums.ViewerRole.Vip;
                }
                else
                {
                    robberViewer.Role = Twitch.Common.Enums.ViewerRole.Viewer;
                }
                retList.Add(robberViewer);
            }
        }

        if (channelMissing)
        {
            // The channel goes first with its Role left as passed in; with no chatters, the result
            // holds only the channel.
            retList.Insert(0, channel);
        }
        return retList;
    }

    public async Task<List<ChatterItem>> GetChatters()
    {
        var chattersUrl = "https://chatters.example/";
        var response = await GetData<DataResponse<ChatterItem>>(chattersUrl).ConfigureAwait(false);
        // ToList copies Data into a new list for the caller.
        return ((IEnumerable<ChatterItem>)response.Data).ToList();
    }
}
