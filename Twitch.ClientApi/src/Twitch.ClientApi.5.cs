/*
 * Private helpers on the API client that build request URLs from looked-up string parts plus
 * caller values, fetch JSON through the shared request methods, and reduce each response to
 * counts, names, teams or games, using zeros or empty lists when data is missing.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.Client;

public partial class TwitchApiClient
{

    /// <summary>
    /// The key sits between two looked-up URL parts; each missing count becomes 0.
    /// </summary>
    private async Task<System.Tuple<int, int>> GetCountPairAsync(string key)
    {
        var url = Module.r<string>(1137988736) + key + Module.r<string>(-1594432449);
        var response = await GetAsync<PagedResponse<List<UserRecord>>>(url).ConfigureAwait(false);
        return System.Tuple.Create(response.FirstCount ?? 0,
            response.SecondCount ?? 0);
    }

    /// <summary>
    /// True only when the list overload returns exactly one entry for this single id.
    /// </summary>
    private async Task<bool> CheckChannelsAsync(string channelName, int channelId)
    { return (await CheckChannelsAsync(channelName, new List<int> { channelId }).ConfigureAwait(false)).Count == 1;
    }

    /// <summary>
    /// Leading '&amp;' characters are trimmed from the joined ids; repeated display names across
    /// pages collapse to one.
    /// </summary>
    private async Task<List<string>> GetDistinctNamesAsync(IEnumerable<int> ids, string prefix)
    { string idList = string.Join<int>(Module.q<string>(1768537736), ids).TrimStart(new char[] { '&' }); var url = Module.q<string>(-1644314584) + prefix + Module.q<string>(587666451) + idList; var users = await GetAllPagesAsync<UserRecord>(url, -1).ConfigureAwait(false); return users.Select(user => user.DisplayName).Distinct().ToList(); }

    /// <summary>
    /// A null or empty team list yields a new empty list, so callers never get null.
    /// </summary>
    private async Task<List<TeamInfo>> GetTeamsAsync(string teamName)
    { var response = await GetAsync<ListResponse<TeamInfo>>(Module.r<string>(-644166935) + teamName).ConfigureAwait(false); if (response.Teams?.Count > 0) return response.Teams; return new List<TeamInfo>(); }

    /// <summary>
    /// When the fetch returns null, the log shows a blank count and an empty list is returned.
    /// </summary>
    private async Task<List<GameInfo>> GetGamesAsync(GameListKey key) { var games = await GetGameListAsync(GameListUrls.GetUrl(key), new Dictionary<string, string> { { Module.q<string>(1557655437), Module.p<string>(182494672) } }).ConfigureAwait(false); _logger.Debug($"There are {games?.Count} top games with key {key.ToString()}"); return games ?? new List<GameInfo>(); }
}
