using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.RequestBodies;

public partial class TwitchApiClient
{
    /// <summary>
    /// channelName goes into the query string as is, without URL escaping.
    /// </summary>
    public async Task<List<Poll>> GetChannelPolls(string channelName)
    {
        var url = $"users?login={channelName}";
        return await GetListAsync<Poll>(url, -1).ConfigureAwait(false);
    }
}
