/*
 * Requests a query's JSON data envelope and reduces it to a single result, or null when it holds
 * none.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using Newtonsoft.Json;

public partial class TwitchApiClient
{
    public async Task<ApiResult> GetAllStreamsAsync(string query)
    {
        DataResponse<ApiResult> response = await GetJsonAsync<DataResponse<ApiResult>>(query).ConfigureAwait(false);
        // Any entries after the first are discarded.
        if (response.Data.Count > 0)
            return response.Data[0];
        Log.Debug("Response was null: {Query}", query);
        return null;
    }
}
