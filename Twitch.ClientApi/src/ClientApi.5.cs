/*
 * Builds request URLs from Module values and the caller's arguments, then hands them to
 * FetchAllAsync, RequestAsync or GetAsync and returns what comes back. The methods share no state
 * and need no call order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class ClientApi
{
    private async Task<List<ListEntry>> LoadListAsync(string key)
    {
        // The key appears twice in the URL, once after each Module value.
        string url = $"{Module.s<string>(340727739)}{key}{Module.s<string>(938712514)}{key}";
        var result = await FetchAllAsync<ListEntry>(url, -1).ConfigureAwait(false);
        return result;
    }

    private async Task<List<PageEntry>> LoadPageAsync(string first_part, string second_part, string third_part)
    {
        var result = await RequestAsync(first_part, second_part, third_part, Module.q<string>(1909063211))
            .ConfigureAwait(false);
        return result;
    }

    private async Task<List<PageRecord>> CollectPagesAsync(string key)
    {
        string url = $"{Module.p<string>(-1101137609)}{key}";
        var result = new List<PageRecord>();

        var response_object = await GetAsync<ApiResponse<PageRecord>>(url).ConfigureAwait(false);
        // When Data is empty, the method returns an empty list rather than null.
        if (response_object.Data.Count > 0)
        {
            result.AddRange(response_object.Data);
        }

        return result;
    }

    private async Task<ItemRecord> LoadSinglePageAsync(string login, string vod_id)
    {
        string url = $"{Module.r<string>(570052916)}{login}{Module.s<string>(-187761481)}{vod_id}";
        var result = await FetchAllAsync<ItemRecord>(url, -1).ConfigureAwait(false);
        // Returns null unless exactly one item came back, so zero matches and several matches both
        // give null.
        return result == null ? null : result.Count == 1 ? result[0] : null;
    }
}
