/*
 * Fetches a page of top clips through the same analytics-page helper.
 */
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    public async Task<AnalyticsPage> GetClipPageRetryAsync(int limit)
    {
        return await GetAnalyticsPageAsync("twitch/clips/top", limit).ConfigureAwait(false);
    }
}
