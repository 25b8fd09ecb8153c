/*
 * Sends Twitch Helix requests through shared GET helpers: two leaderboard methods pass a fixed key
 * and a size to GetLeaderboard, a private lookup collects ids from the users endpoint, and a
 * subscription query returns the EventSub listing unchanged.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Twitch.Common.Models.Api;
using Serilog;
using Common;

public partial class TwitchApiClient
{
    public async Task<LeaderboardPage> GetPrimaryLeaderboard(int clipLimit)
    {
        var data = await GetLeaderboard("UNREADABLE_STRING_1", clipLimit).ConfigureAwait(false);
        return data;
    }

    public async Task<LeaderboardPage> GetSecondaryLeaderboard(int count)
    {
        var data = await GetLeaderboard("UNREADABLE_STRING_2", count).ConfigureAwait(false);
        return data;
    }

    private async Task<IEnumerable<string>> GetUserIds(string suffix)
    {
        // The suffix is appended unchanged, so the caller must pass a ready, encoded query string.
        var url = "https://api.twitch.tv/helix/users?" + suffix;

        var data = await Get<TwitchApiDataModel<IdentifiedRecord>>(url).ConfigureAwait(false);

        // An empty Data list falls through to a new empty list, so callers always get a
        // materialized list.
        if(data.Data.Count > 0)
        {
            return data.Data.Select(d => d.Id).ToList();
        }

        return new List<string>();
    }

    public async Task<EventSubResponse> GetSubs()
    {
        var url = "https://api.twitch.tv/helix/eventsub/subscriptions";
        var data = await Get<EventSubResponse>(url).ConfigureAwait(false);
        return data;
    }
}
