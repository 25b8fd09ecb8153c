/*
 * Wraps GET requests made through GetAsync and reshapes their envelopes into lists. GetItemsAsync
 * splits the source names into groups of at most 25 and sends one comma-joined request per
 * non-empty group, gathering results in group order. GetChangesAsync only forwards its arguments
 * with a fixed fourth value.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

public partial class ApiClient
{
    public async Task<IEnumerable<string>> GetNamesAsync(string channel)
    {
        Envelope<EntryRecord> envelope = await GetAsync<Envelope<EntryRecord>>("/streams/" + channel)
            .ConfigureAwait(false);

        // An empty envelope yields an empty list rather than an empty projection.
        if (envelope.Items.Count <= 0)
        {
            return new List<string>();
        }

        return envelope.Items.Select(entry => entry.name).ToList();
    }

    public async Task<List<ItemRecord>> GetItemsAsync(List<string> sources)
    {
        List<ItemRecord> results = new List<ItemRecord>();

        // For example, 60 sources give groups of 25, 25 and 10, so three requests.
        IEnumerable<IEnumerable<string>> batches = BatchingHelper.Batch<string>(sources, 25);

        string baseUrl = "/streams";

        using (IEnumerator<IEnumerable<string>> enumerator = batches.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                IEnumerable<string> batch = enumerator.Current;

                if (batch.Any())
                {
                    // A group ["a","b"] builds "/streams?channel=a,b"; TrimStart only strips
                    // ampersands leading the joined string.
                    string url = baseUrl + "?channel="
                        + string.Join(",", batch).TrimStart('&');

                    Envelope<ItemRecord> envelope =
                        await GetAsync<Envelope<ItemRecord>>(url).ConfigureAwait(false);

                    // Groups with no matches add nothing, so results may be shorter than sources.
                    if (envelope.Items.Count > 0)
                    {
                        results.AddRange(envelope.Items);
                    }
                }
            }

        }

        return results;
    }

    public async Task<List<ChangeRecord>> GetChangesAsync(
        string firstPart, string secondPart, string thirdPart)
    {
        return await FetchChangesAsync(firstPart, secondPart, thirdPart,
            "grant_type").ConfigureAwait(false);
    }

    public async Task<ApiResponse> GetTopAsync()
    {
        return await GetAsync<ApiResponse>("/games/top").ConfigureAwait(false);
    }
}
