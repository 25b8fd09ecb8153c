/*
 * Builds request URLs for page and game lookups, fetches them through the FetchAsync and
 * FetchListAsync helpers, and returns typed results. Game search flags liveness in one of two
 * ways: it marks every result when the query asked only for live games, or it matches result ids
 * against GetLiveGameIdsAsync when the query is broadened.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class PageLoader
{
    protected async Task<Page> GetPageAsync(string key, string keySuffix)
    {
        string url = "<prefix>" + key + "<separator>" + keySuffix;
        return await FetchAsync<Page>(url).ConfigureAwait(false);
    }

    protected async Task<KrakenGame> Internal_GetKrakenGame(string pathPrefix, string pathSuffix)
    {
        string url = "https://api.twitch.tv/kraken/games?q=" + pathPrefix + "&type=suggest" + pathSuffix;
        List<KrakenGame> searchResult = await FetchListAsync<KrakenGame>(url, -1).ConfigureAwait(false);
        // A game comes back only when the search yields exactly one match; a null result, zero
        // matches or several matches all give null.
        if (searchResult != null && searchResult.Count == 1)
        {
            return searchResult[0];
        }

        return null;
    }

    protected async Task<List<KrakenGame>> Internal_GetGames(string query, bool useFallback = false)
    {
        // The live parameter is the negation of useFallback, so a broadened search includes games
        // that are not live.
        string url = string.Format("https://api.twitch.tv/kraken/search/games?query={0}&type=suggest&live={1}", query, !useFallback);
        List<KrakenGame> searchResponse = await FetchListAsync<KrakenGame>(url, -1).ConfigureAwait(false);

        if (searchResponse.Count <= 0)
        {
            return new List<KrakenGame>();
        }

        if (useFallback)
        {
            // Only games whose Id appears among the live ids are flagged; the others keep their
            // existing IsLive value.
            List<string> resultIds = await GetLiveGameIdsAsync(query);
            if (resultIds.Any())
            {
                foreach(var game in searchResponse)
                {
                    if(resultIds.Contains(game.Id))
                    {
                        game.IsLive = true;
                    }
                }
            }
            return searchResponse;
        }
        // Without fallback, the query was limited to live games, so every result is marked live.
        foreach (var game in searchResponse)
        {
            game.IsLive = true;
        }

        return searchResponse;
    }
}
