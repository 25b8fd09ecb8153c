/*
 * Wraps three Twitch API calls: a game search sent as a paginated Helix request, a JSON body built
 * from optional flags and sent through the device-flow request path, and a revocation request
 * allowed only for a registered key.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<GameInfo>> GetGamesAsync(string query)
    {
        // Encoding stops spaces or ampersands in the query from splitting the query string.
        var dict = Module.r<string>(-1057402789) + WebUtility.UrlEncode(query);

        var stream = await GetHelixPaginatedAsync<GameInfo>(dict, -1).ConfigureAwait(false);
        return stream;
    }

    public async Task<ApiItem2> SendJsonRequestAsync(string endpoint, string method, bool? firstFlag, bool? secondFlag, bool? thirdFlag)
    {
        JObject j = new JObject();
        // A null flag leaves its key out of the body, while false still writes the key with value
        // false.
        if (firstFlag != null)
            j["client_secret"] = firstFlag == true;
        if (secondFlag != null)
            j["client_id"] = secondFlag == true;
        if (thirdFlag != null)
            j["grant_type"] = thirdFlag == true;
        var response = await PerformDeviceFlowAuthorisationRequest(endpoint, method, j);
        return response;
    }

    public async Task<bool> RevokeAuthorization(string username, int key)
    {
        // An unregistered key returns false without any network call.
        if (!_registeredKeys.Contains(key))
            return false;
        string url = Module.o<string>(634628791);
        var request = new JObject();
        request[Module.s<string>(946689347)] = username;
        request[Module.q<string>(-1417537231)] = key;
        var response = await PerformRevokationRequest<ApiResponse<object>>(url, request).ConfigureAwait(false);
        // Succeeds only when the response has exactly one data item.
        return response.Data.Count == 1;
    }
}
