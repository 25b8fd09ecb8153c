using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.RequestBodies;

public partial class TwitchApiClient
{
    /// <summary>
    /// The channel's id is looked up by its name, then its polls are listed.
    /// </summary>
    public async Task<List<Poll>> GetChannelPolls(string channelName)
    {
        var user = await GetUserByLoginAsync(channelName).ConfigureAwait(false);
        var url = $"polls?broadcaster_id={user?.Id}";
        return await GetListAsync<Poll>(url, -1).ConfigureAwait(false);
    }
}
