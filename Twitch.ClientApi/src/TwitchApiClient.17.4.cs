/*
 * Fetches a generic entity, a channel's stream data and a team's member list through the shared
 * GetData and GetListData helpers. List responses are either reduced to their first item or mapped
 * to TwitchUser objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public partial class TwitchApiClient
{
    public async Task<ApiEntity> GetEntityAsync(string path)
    {
        var url = "" + path + "";

        var response = await GetData<ApiEnvelope<List<ApiEntity>>>(url).ConfigureAwait(false);

        // Returns the first entity in the envelope's Items, or null when that list is empty.
        return response.Items.FirstOrDefault();
    }

    public async Task<StreamData> GetStreamData(string channelName)
    {
        var url = $"{TwitchApiUrl}/streams?user_login={channelName}";
        
        var response = await GetListData<StreamData>(url, -1).ConfigureAwait(false);
        
        // Only the first stream record is used; an empty result gives null rather than throwing.
        var streamData = response.Count == 0 ? null : response[0];
        
        return streamData;
    }

    public async Task<IEnumerable<TwitchUser>> GetTeamMembersAsync(string teamName)
    {
        var url = $"{TeamApiUrl}/{teamName}.json";
        
        var users = await GetListData<ApiUser>(url, -1).ConfigureAwait(false);

        var members = new List<TwitchUser>();

        foreach (var user in users)
        {
            // Only Id, Name and Display are copied from each fetched user, and every member is
            // given ViewerRole.User.
            members.Add(new TwitchUser
            {
                Id = user.Id,
                Name = user.Name,
                Display = user.Display,
                Role = ViewerRole.User
            });
        }

        return members;
    }
}
