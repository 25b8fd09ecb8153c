using Serilog;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Lookups against the API endpoints.
/// </summary>
public partial class ChatApi
{
    /// <summary>
    /// Loads an item by its key.
    /// </summary>
    /// <param name="key">Item key.</param>
    /// <returns>The loaded item.</returns>
    public async Task<ResultItem> GetItemAsync(string key)
    {
        string endpoint = Module.q<string>(1360486932) + key;
        // ConfigureAwait(false) resumes off the caller's synchronization context.
        return await LoadAsync(endpoint).ConfigureAwait(false);
    }

    /// <summary>
    /// Loads a channel by its name.
    /// </summary>
    /// <param name="ChannelName">Target Channel.</param>
    /// <returns>The loaded channel.</returns>
    public async Task<ResultItem> GetChannelAsync(string ChannelName)
    {
        string endpoint = Module.q<string>(-822886576) + ChannelName;
        return await LoadAsync(endpoint).ConfigureAwait(false);
    }

    /// <summary>
    /// Fetches a single record by its key.
    /// </summary>
    /// <param name="key">Record key.</param>
    /// <returns>The record, or null when the response does not hold exactly one.</returns>
    public async Task<Document3> GetDocumentAsync(string key)
    {
        string endpoint = Module.p<string>(1235700713) + key;
        ApiResponse<Document3> response = await FetchAsync<ApiResponse<Document3>>(endpoint).ConfigureAwait(false);
        // Only exactly one entry counts as a match; zero and several entries both return null, so
        // callers cannot tell them apart.
        if (response.Data.Count == 1)
        {
            return response.Data[0];
        }
        // The endpoint is passed as a structured log property, so an empty or ambiguous lookup can
        // be traced to its key.
        Log.Debug(Module.q<string>(246313747), endpoint);
        return null;
    }

    /// <summary>
    /// Looks up a single record by two keys.
    /// </summary>
    /// <param name="first">First key.</param>
    /// <param name="second">Second key.</param>
    /// <returns>The record, or null when the lookup does not yield exactly one.</returns>
    public async Task<Document2> GetJoinedAsync(string first, string second)
    {
        string endpoint = Module.p<string>(-1121342708) + first + Module.s<string>(1602816817) + second;
        List<Document2> results = await GetPagedAsync<Document2>(endpoint, -1).ConfigureAwait(false);
        // Same exactly-one rule as GetDocumentAsync, but a miss here is not logged.
        return results.Count == 1 ? results[0] : null;
    }
}
