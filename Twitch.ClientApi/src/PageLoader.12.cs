/*
 * Builds request URLs by joining pooled string fragments with caller input, then hands them to
 * shared request helpers to get a page count, a list, a page or a single record.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class PageLoader
{
    public async Task<int> CountPagesAsync(string name)
    {
        string requestUrl = StringPool.TableOne<string>(1239806244) + name + StringPool.TableTwo<string>(-1658166018);
        var response = await GetJsonAsync<ApiResponse2<List<ListEntry>>>(requestUrl).ConfigureAwait(false);
        // Total is nullable, so a response without a total yields 0 instead of throwing.
        return response.Total.GetValueOrDefault();
    }

    public async Task<List<ListItem>> LoadFolderItemsAsync(string folder, string name, string suffix)
    {
        // Supplies a fixed fourth argument, so callers pass only the folder, name and suffix.
        return await LoadListAsync(folder, name, suffix, StringPool.TableThree<string>(-1517867783)).ConfigureAwait(false);
    }

    public async Task<PageResult> GetPageAsync(string key)
    {
        string requestUrl = StringPool.TableFour<string>(1007219041) + key;
        return await RequestPageAsync(requestUrl).ConfigureAwait(false);
    }

    public async Task<PageResult> GetPageByKeyAsync(string key)
    {
        string requestUrl = StringPool.TableFive<string>(-838738391) + key;
        return await RequestPageAsync(requestUrl).ConfigureAwait(false);
    }

    public async Task<RecordInfo> FindFirstAsync(string id)
    {
        // Wraps the one id in a list to reuse the batch lookup; a null or empty result gives null,
        // otherwise the first entry.
        var ids = new List<string> { id };
        var results = await FetchByIdsAsync(ids).ConfigureAwait(false);
        if (results == null || results.Count == 0)
        {
            return null;
        }

        return results[0];
    }
}
