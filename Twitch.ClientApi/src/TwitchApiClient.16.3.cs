/*
 * Builds Twitch API GET requests and shapes their results: the numeric-argument methods delegate
 * to GetWithLimitAsync, and the others call the generic GetAsync and either return the
 * deserialized response unchanged or reduce it to a list of user names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<ApiResult> GetClipResultAsync(int limit)
    {
        return await GetWithLimitAsync("UNREADABLE_1", limit).ConfigureAwait(false);
    }

    public async Task<ApiResult> GetPageAsync(int pageNumber)
    {
        // The page number goes into the same limit argument that GetClipResultAsync uses.
        return await GetWithLimitAsync("UNREADABLE_2", pageNumber).ConfigureAwait(false);
    }

    public async Task<EventSubResponse> GetEventSubSubscriptionsAsync()
    {
        var url = "UNREADABLE_3";
        var response = await GetAsync<EventSubResponse>(url).ConfigureAwait(false);
        return response;
    }

    public async Task<IEnumerable<string>> GetEmotesFromFollowedChannelsAsync(string query)
    {
        var url = "UNREADABLE_4" + query;
        var response = await GetAsync<ApiResponse<UserRecord>>(url).ConfigureAwait(false);

        // When Data is empty, a fresh empty list is returned; otherwise each record's Name is
        // collected in response order.
        if (response.Data.Count > 0)
        {
            return response.Data.Select(user => user.Name).ToList();
        }
        return new List<string>();
    }
}
