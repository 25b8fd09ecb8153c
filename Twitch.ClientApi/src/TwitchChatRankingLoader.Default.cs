/*
 * Looks up the users matching a channel name and returns their ids, fetches user records for a
 * list of ids in batches of 25, and reads a ranking result from a fixed address; every request
 * goes through GetData without resuming on the captured context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class ApiClient
{
    public async Task<IEnumerable<string>> Timeboards(string channelName)
    {
        var url = Module.p<string>(1847026410) + channelName;

        var parentUserResult = await GetData<DataResponse<UserSummary>>(url).ConfigureAwait(false);

        // An empty result gives an empty list, not null.
        if (parentUserResult.Data.Count > 0)
            return parentUserResult.Data.Select(o => o.Id).ToList();

        return new List<string>();
    }

    public async Task<List<Record2>> GetUsersByIdsAsync(List<string> ids)
    {
        var userFollows = new List<Record2>();
        var baseUrl = Module.r<string>(1481346989);

        var itemsIdsBatches = BatchHelper.Split<string>(ids, 25);

        foreach (var followChannelIdsBatch in itemsIdsBatches)
        {
            // Empty batches are skipped, so no request is sent for them.
            if (!followChannelIdsBatch.Any())
                continue;

            // A leading '&' is trimmed so the query does not begin with a separator.
            var query = string.Join(Module.p<string>(2013623028), followChannelIdsBatch)
                .TrimStart('&');
            var urlId = baseUrl + Module.q<string>(138579187) + query;

            var channelsNameResult = await GetData<DataResponse<Record2>>(urlId).ConfigureAwait(false);

            // Records from each batch are appended in batch order.
            if (channelsNameResult.Data.Count > 0)
                userFollows.AddRange(channelsNameResult.Data);
        }

        return userFollows;
    }

    public virtual async Task<ApiResult> GetBackOfficeChannelRanking()
    {
        var customUriAddress = Module.q<string>(1929572659);
        return await GetData<ApiResult>(customUriAddress).ConfigureAwait(false);
    }
}
