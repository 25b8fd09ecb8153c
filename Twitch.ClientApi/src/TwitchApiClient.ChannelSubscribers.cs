using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class TwitchApiClient
{
    #region Channels
    /// <summary>
    /// Loads the items of a channel.
    /// </summary>
    /// <returns>List of items from Twitch</returns>
    public async Task<List<ApiItem2>> GetChannelSubscribersAsync(string channelNames, string requesterUsername, string broadcasterUsername)
    {
        // The channel name list and both usernames pass through unchanged; "subscriptions" selects
        // which item list the shared loader fetches.
        return await GetItemsAsync(channelNames, requesterUsername, broadcasterUsername, "subscriptions").ConfigureAwait(false);
    }


    #endregion
}
