using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

/// <summary>
/// Sub calls to the Twitch API
/// </summary>
public partial class TwitchApiClient
{
    /// <summary>
    /// Gets the subscription list for the channel.
    /// </summary>
    /// <param name="broadcasterId">The channel identifier.</param>
    /// <param name="filterType">Type of the filter.</param>
    /// <param name="filterValue">The filter value.</param>
    /// <param name="paginationToken">The pagination token.</param>
    /// <returns>The subscription list for the channel.</returns>
    public async Task<EventSubResponse> GetSubscriptionsList(
        string broadcasterId,
        string filterType,
        string filterValue,
        string paginationToken)
    {
        // https://dev.twitch.tv/docs/api/reference/#get-broadcaster-subscriptions
        var url = Module.s<string>(-1340153128) + '/' + Module.t<string>(-950161690) + "?broadcaster_id=" + broadcasterId;
        // These headers are built on every call, so the current OAuth token is read at request
        // time.
        var headers = new Dictionary<string, string>
        {
            { Module.u<string>(71137937), Module.v<string>(-1920931116) },
            { "Authorization", $"Bearer {this._oAuth}" }
        };

        // Null and empty tokens both mean the first page, so no "after" parameter is sent.
        if (!string.IsNullOrEmpty(paginationToken))
        {
            url += $"&after={paginationToken}";
        }

        if (!string.IsNullOrEmpty(filterType))
        {
            // The filter name and value are added as given without encoding; a filter type with an
            // empty value still adds "name=" to the query.
            url += $"&{filterType}={filterValue}";
        }

        var response = await this.Get<EventSubResponse>(url, headers).ConfigureAwait(false);
        return response;
    }
}
