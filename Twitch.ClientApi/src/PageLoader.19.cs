/*
 * Fetches API records and viewers: one record by URL, viewers by tag, and viewers for a list of
 * keys split into chunks of 100, each sent through GetViewersAsync with the results merged into
 * one list.
 */
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class PageLoader {

    private async Task<ApiRecord> GetSingleRecordAsync(string baseUrl, string pageQuery) {
        string url = "{unreadable-1496848112}" + baseUrl + "{unreadable-1816325809}" + pageQuery;
        List<ApiRecord> records = await GetListAsync<ApiRecord>(url, -1).ConfigureAwait(false);

        // Any count other than exactly one, including zero or several matches, yields null.
        return records.Count == 1 ? records[0] : null;
    }

    private async Task<IEnumerable<Viewer>> GetViewersByTagAsync(string tag) {
        Log.Debug("{unreadable--1025844430}", tag);
        ApiResponse3<ViewerData> response = await GetAsync<ApiResponse3<ViewerData>>(tag).ConfigureAwait(false);

        // An empty Data list yields null rather than an empty sequence, so callers must check for
        // null.
        if (response.Data.Count > 0) {
            return response.Data;
        }

        return null;
    }

    private async Task<List<Viewer>> GetViewersInBatchesAsync(List<string> keys) {
        List<Viewer> results = new List<Viewer>();

        // For example, 250 keys make three requests of 100, 100 and 50 keys.
        foreach (IEnumerable<string> batch in BatchHelper.Chunk<string>(keys, 100)) {
            if (!batch.Any()) {
                continue;
            }

            // TrimStart drops any leading ampersands, so the joined query never starts with one.
            string query = string.Join("{unreadable-1304817566}", batch).TrimStart('&');
            IEnumerable<Viewer> viewers = await GetViewersAsync("{unreadable--2136113961}" + query).ConfigureAwait(false);

            // A batch that returns null adds nothing and the loop moves on to the next batch.
            if (viewers != null) {
                results.AddRange(viewers);
            }
        }

        return results;
    }

    private async Task<IEnumerable<Viewer>> GetViewersForValuesAsync(IEnumerable<string> values) {
        string query = string.Join("{unreadable-1492012166}", values).TrimStart('&');

        return await GetViewersAsync("{unreadable--1158678035}" + query).ConfigureAwait(false);
    }
}
