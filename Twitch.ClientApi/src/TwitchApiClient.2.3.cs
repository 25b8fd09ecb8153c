/*
 * Reports existence by calling SearchUsersAsync with ForceRefresh as RetryFlag and treating any
 * non-null result as found.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class TwitchApiClient
{
    public async Task<bool> ExistsAsync(string name, bool ForceRefresh)
    {
        var response = await SearchUsersAsync(name, RetryFlag: ForceRefresh).ConfigureAwait(false);
        return response != null;
    }
}
