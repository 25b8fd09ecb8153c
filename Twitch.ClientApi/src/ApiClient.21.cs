/*
 * Fetches game records from the Helix games endpoint by id. Both overloads join the ids with
 * commas into a query URL for GetGameInfoAsync. The list overload sends one request per batch of
 * 100 ids and merges the results.
 */
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class ApiClient
{
    #region Game Info
    private async Task<IEnumerable<Viewer>> GetGameInfoAsync(string url)
    {
        var data = await GetData<DataResponse<BroadcasterProfile>>(url).ConfigureAwait(false);
        // An empty response gives null rather than an empty sequence, so callers must check for
        // null.
        if (data.Data.Count <= 0)
        {
            Log.Debug("Twitch API: Get Game Info By Ids {SearchQuery}", url);
            return null;
        }

        return data.Data;
    }

    /// <summary>
    /// Get Games
    /// </summary>
    public async Task<IEnumerable<Viewer>> GetGameInfoByIds(IEnumerable<string> gameIds)
    {
        string humanReadable = string.Join(",", gameIds);
        // Only leading '&' characters of the joined string are removed; for example "&12,34"
        // becomes "12,34".
        var userlessBlocked = humanReadable.TrimStart(new char[] { '&' });
        var url = "https://api.twitch.tv/helix/games?id=" + userlessBlocked;

        return await GetGameInfoAsync(url).ConfigureAwait(false);
    }

    /// <summary>
    /// Get Games
    /// </summary>
    public async Task<List<Viewer>> GetGameInfoByIds(List<string> gameIds)
    {
        var chunks = BatchHelper.Chunk(gameIds, 100);
        var games = new List<Viewer>();
        foreach (var i in chunks)
        {
            if (!i.Any())
            {
                continue;
            }

            string humanReadable = string.Join(",", i);
            var userlessBlocked = humanReadable.TrimStart(new char[] { '&' });
            var url = "https://api.twitch.tv/helix/games?id=" + userlessBlocked;

            var data = await GetGameInfoAsync(url).ConfigureAwait(false);
            // A batch that matched nothing is skipped, so this overload returns an empty list,
            // never null.
            if (data == null)
            {
                continue;
            }

            games.AddRange(data);
        }

        return games;
    }
    #endregion
}
