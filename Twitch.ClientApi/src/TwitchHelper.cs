using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Common;

public partial class TwitchHelper
{
    /// <summary>
    /// Reads the entities matching the given filters, truncated to the maximum count.
    /// </summary>
    /// <returns>The entities.</returns>
    /// <param name="keyword">The first filter value.</param>
    /// <param name="category">The second filter value.</param>
    /// <param name="startedAt">Start of the time window.</param>
    /// <param name="endedAt">End of the time window.</param>
    /// <param name="maxClipsCount">Maximum number of entities, -1 for no limit.</param>
    public async Task<List<global::RecordItem>> GetClipsForEventAsync(string keyword, string category, DateTime startedAt, DateTime endedAt, int maxClipsCount = -1) {
        var clipsList = new List<global::RecordItem>();

        var request = new Dictionary<string, string>();
        request.Add(Module.r<string>(2021895667), keyword);
        request.Add(Module.s<string>(684084477), category);
        // Time filters are sent only when both bounds differ from default(DateTime), so giving
        // just one bound sends no time window.
        if (startedAt != default(DateTime)) {
            if (endedAt != default(DateTime)) {
                request.Add(Module.o<string>(-2135808398), startedAt.ToString(Module.q<string>(-2128467756)));
                request.Add(Module.o<string>(-1370010226), endedAt.ToString(Module.s<string>(-1759612654)));
            }
        }

        int first;
        // Page size asks for ten more than the requested count, capped at 100: 25 gives 35, while
        // 95 or any value of -1 or below gives 100.
        if (maxClipsCount <= -1) first = 100;
        else if (maxClipsCount < 90) first = maxClipsCount + 10;
        else first = 100;
        request.Add(Module.o<string>(-1020375161), first.ToString());

        var url = Module.r<string>(-1306842022) + ParameterEncoder.QueryString(request);

        List<global::RecordItem> clips;
        // Only exactly -1 is passed as the no-limit value; other negatives are passed through
        // unchanged.
        if (maxClipsCount == -1)
            clips = await ReadPage<global::RecordItem>(url, -1).ConfigureAwait(false);
        else
            clips = await ReadPage<global::RecordItem>(url, maxClipsCount).ConfigureAwait(false);

        // Zero is not truncated here, so a count of 0 requests a page of 10 and returns everything
        // read.
        if (maxClipsCount > 0) {
            // The extra items from the padded page size are dropped here, so at most maxClipsCount
            // items are returned.
            clips = clips.Take(maxClipsCount).ToList(); // Truncate
        }

        // An empty result is replaced by a fresh list, so callers never receive the list returned
        // by ReadPage when it holds no items.
        clipsList = clips.Count > 0 ? clips : new List<global::RecordItem>();

        return clipsList;
    }

    /// <summary>
    /// Fetches the data page at the given index.
    /// </summary>
    /// <returns>The data page.</returns>
    /// <param name="index">The page index.</param>
    public async Task<DataPageResponse> FetchRecordAsync(int index) {
        return await GetDataPageAsync(Module.o<string>(1666270836), index).ConfigureAwait(false);
    }

    /// <summary>
    /// Fetches the data page at the given offset.
    /// </summary>
    /// <returns>The data page.</returns>
    /// <param name="offset">The offset.</param>
    public async Task<DataPageResponse> FetchRecordByOffsetAsync(int offset) {
        return await GetDataPageAsync(Module.s<string>(-1241174955), offset).ConfigureAwait(false);
    }

    /// <summary>
    /// Fetches the detail response.
    /// </summary>
    /// <returns>The response.</returns>
    public async Task<ApiResponse> FetchItemDetailAsync() {
        var url = Module.o<string>(-2139207369);
        return await GetAsync<ApiResponse>(url).ConfigureAwait(false);
    }
}
