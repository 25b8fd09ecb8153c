/*
 * Fetches Twitch data through shared JSON helpers: page summaries, users by login name, and
 * envelopes by id; the summary and user lookups return null when nothing usable comes back.
 */
using Serilog;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<PageSummary> GetPageSummaryAsync(string key, string value)
    {
        var endpoint = "" + key + "" + value;

        var items = await GetHelixListAsync<PageSummary>(endpoint, -1).ConfigureAwait(false);

        // Only an exact single match counts; zero or several items yield null.
        if (items.Count == 1)
        {
            return items[0];
        }

        return null;
    }

    public async Task<IEnumerable<TwitchUser>> GetUsersAsync(string url)
    {
        var response = await GetJsonAsync<ApiResponse<CachedPage>>(url).ConfigureAwait(false);

        // Empty data is logged at debug level and becomes null rather than an empty sequence.
        if (response.Data.Count > 0)
        {
            return response.Data;
        }

        Log.Debug("GetUsersByUsernames service unavailable {userNames}", url);

        return null;
    }

    public async Task<IEnumerable<TwitchUser>> GetUsersByUsernames(IEnumerable<string> userNames)
    {
        // Names a and b become a&login=b, so the URL repeats the login parameter once per name.
        var usernames = string.Join("&login=", userNames).TrimStart(new[] { '&' });
        var url = $"https://api.twitch.tv/helix/users?login={usernames}";

        return await GetUsersAsync(url).ConfigureAwait(false);
    }

    public async Task<ApiEnvelope> GetEnvelopeAsync(string id)
    {
        var url = "" + id + "";

        return await GetJsonAsync<ApiEnvelope>(url).ConfigureAwait(false);
    }
}
