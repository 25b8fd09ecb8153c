/*
 * Builds endpoint strings from TwitchApiUrls constants plus caller input, sends each through the
 * shared ExecuteRequest helper with the same second argument, and reshapes the returned list.
 * Shield mode collapses to one status or null, and both follower calls map page records to display
 * names or to user objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    ///     Gets the shield mode for a given channel.
    /// </summary>
    public async Task<ShieldModeStatus> GetShieldModeAsync(string baseUrl, string channelName)
    {
        var endpoint = TwitchApiUrls.ShieldMode + baseUrl + TwitchApiUrls.ShieldModeChannel + channelName;

        var response = await ExecuteRequest<ShieldModeStatus>(endpoint, -1).ConfigureAwait(false);
        // Zero or several results both yield null, so callers can't tell an empty reply from an
        // ambiguous one.
        if (response.Count != 1)
        {
            return null;
        }

        return response[0];
    }

    public async Task<List<ChannelItem>> GetUserPermissionsAsync(string endpoint)
    {
        var url = $"{TwitchApiUrls.GetChatters}{endpoint}";

        return await ExecuteRequest<ChannelItem>(url, -1).ConfigureAwait(false);
    }

    public async Task<List<string>> GetAllFollowersAsync(string channelName)
    {
        var endpoint = $"{TwitchApiUrls.GetFollowersV5}{channelName}/follows?limit=100";

        var response = await ExecuteRequest<PageRecord>(endpoint, -1).ConfigureAwait(false);

        // Distinct drops repeated display names, so two records both named "a" give one entry.
        return response.Select(x => x.Display_Name).Distinct().ToList();
    }

    public async Task<List<TwitchUser>> GetAllFollowersObjAsync(string channelName)
    {
        var endpoint = $"{TwitchApiUrls.GetFollowersV5}{channelName}/follows?limit=100";

        var response = await ExecuteRequest<PageRecord>(endpoint, -1).ConfigureAwait(false);

        // Username is filled from From_Id, not from a name field.
        return response.Select(x => new TwitchUser() {DisplayName = x.Display_Name, Id = x.Id, Username = x.From_Id}).Distinct().ToList();
    }
}
