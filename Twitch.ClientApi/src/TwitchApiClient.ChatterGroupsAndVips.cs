/*
 * Builds role-tagged user lists for a channel. One method expands the chatter listing into full
 * user records, fetched in batches, and gives each a role from the group its name appears in. The
 * other pages through the VIP listing and maps each entry to a user marked as VIP.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<List<TwitchUser>> GetGroupedUsersAsync(string channel)
    {
        Log.Debug("API::GetGroupedUsersAsync(" + channel + ")");
        var chatterResponse = await GetChattersAsync(channel).ConfigureAwait(false);
        var result = new List<TwitchUser>();
        if (chatterResponse == null)
            return result;

        Log.Debug(
            "Chat Client: Found user groups for #{Channel} with {Count} users", channel, chatterResponse.ChatterCount);
        if (chatterResponse.ChatterCount <= 0)
            return result;

        var chatterGroups = chatterResponse.Chatters;
        // Flattens every group into one sequence of names, and Distinct keeps a name listed in
        // several groups only once.
        var distinctUsers = chatterGroups.Values.SelectMany(x => x).Distinct();
        var chatters = new List<TwitchUser>();
        // Names are sent in batches of 100 as repeated login parameters, and a batch that returns
        // no data is skipped.
        foreach (var partitionedUsers in BatchExtensions.Batch(distinctUsers, 100))
        {
            var response = (await GetAsync<GetUsersResponse>("users?login=" + string.Join("&login=", partitionedUsers)).ConfigureAwait(false))?.Data;
            if (response == null)
                continue;
            chatters.AddRange(response);
        }

        // Users with a null Id are dropped because they cannot be dictionary keys.
        var userMap = chatters.Distinct().Where(u => u.Id != null).ToDictionary(u => u.Id, u => u);
        foreach (var user in userMap.Values)
        {
            // The first group whose list contains the user's name sets the role. For example,
            // "Moderators" gives Moderator, while any other group or no group leaves Viewer.
            var nickname = chatterGroups.Where(x => x.Value.Contains(user.Name)).Select(x => x.Key).FirstOrDefault();
            var nickLower = nickname?.ToLowerInvariant();
            var viewerRole = ViewerRole.Viewer;
            if (nickLower == "broadcaster")
                viewerRole = ViewerRole.Broadcaster;
            else if (nickLower == "moderators")
                viewerRole = ViewerRole.Moderator;
            else if (nickLower == "vips")
                viewerRole = ViewerRole.Vip;
            user.Role = viewerRole;
        }

        result.AddRange(userMap.Values);
        return result;
    }

    public async Task<IEnumerable<TwitchUser>> GetVipsAsync(string login)
    {
        // The login value is sent as broadcaster_id, asking for 100 entries per page.
        var apiUsers = await GetAllPagesAsync<ApiUser>("channels/vips?broadcaster_id=" + login + "&first=100", -1)
            .ConfigureAwait(false);
        var users = new List<TwitchUser>();
        foreach (var apiUser in apiUsers)
        {
            var user = new TwitchUser
            {
                Id = apiUser.Id,
                Name = apiUser.Login,
                Display = apiUser.Display,
                Role = ViewerRole.Vip
            };
            users.Add(user);
        }

        return users;
    }
}
