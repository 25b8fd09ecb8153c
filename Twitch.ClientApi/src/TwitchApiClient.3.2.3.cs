/*
 * Joins three path pieces into one URL and returns that query's only search hit.
 */
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    public async Task<SearchHit> GetSingleSearchHitAsync(string pathStart, string pathMiddle, string pathEnd)
    {
        var url = string.Concat(pathStart, pathMiddle, pathEnd);
        var hits = await GetListAsync<SearchHit>(url, -1).ConfigureAwait(false);
        // Zero hits or more than one both give null.
        return hits.Count == 1 ? hits[0] : null;
    }
}
