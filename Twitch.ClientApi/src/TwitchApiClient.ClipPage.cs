/*
 * Fetches one analytics page of top clips, limited by the given count.
 */
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    public async Task<AnalyticsPage> GetClipPageAsync(int limit)
    {
        return await GetAnalyticsPageAsync("twitch/clips/top", limit).ConfigureAwait(false);
    }
}
