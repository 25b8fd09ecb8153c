/*
 * Fetches a channel record and a user record by login name through the shared request helpers, and
 * turns a chatter listing into Viewer objects.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;
using System.Linq;
using Twitch.Common.Enums;

public partial class ClientAPI {
    internal async Task<ChannelViewer> GetChannelViewerAsync(string channelName) {
        var response = await GetAsync<ApiResponse2<List<ChannelViewer>>>("channels?broadcaster_login=" + channelName + "").ConfigureAwait(false);

        // An empty Data list gives the default value instead of an exception.
        return response.Data.FirstOrDefault();
    }

    internal async Task<ChannelUser> GetChannelUserAsync(string channelName) {
        var response = await GetPagedListAsync<ChannelUser>("users?login=" + channelName, -1).ConfigureAwait(false);

        // Only the first match is kept; an empty result gives null.
        return response.Count != 0 ? response[0] : null;
    }

    internal async Task<IEnumerable<Viewer>> GetViewerListAsync(string channelName) {
        // Unlike the other lookups, this passes a full URL rather than a relative path.
        var response = await GetPagedListAsync<PageItem>("https://tmi.twitch.tv/group/user/" + channelName + "/chatters", -1).ConfigureAwait(false);

        var users = new List<Viewer>();

        foreach (var item in response) {
            users.Add(new Viewer() {
                Name = item.Name,
                Login = item.Login,
                DisplayName = item.DisplayName,
                Role = ViewerRole.Viewer
            });
        }

        return users;
    }
}
