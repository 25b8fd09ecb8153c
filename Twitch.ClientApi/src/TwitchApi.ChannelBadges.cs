using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Gets the list of channel badges.
    /// </summary>
    /// <param name="Url">The value appended to the badge request address.</param>
    public async Task<List<TwitchApiBadge>> GetChannelBadges(string Url)
    {
        var badges = new List<TwitchApiBadge>();
        var uri = $"https://badges.twitch.tv/v1/badges/channels/{Url}";
        var result = await GetAsync<ApiResponse<TwitchApiBadge>>(uri).ConfigureAwait(false);

        // An empty response still yields a new empty list rather than null, so callers can always
        // iterate the result.
        if (result.Data.Count > 0)
        {
            badges.AddRange(result.Data);
        }

        return badges;
    }
}
