/*
 * Forwards the endpoint and JSON payload to RequestJsonAsync with two fixed string arguments and
 * returns its typed result unchanged.
 */
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using Module = M_4B3BGqYZprBJa8AsTzB95L7Jxss;

public partial class TwitchApiClient
{
    public async Task<T> QueryJsonAsync<T>(string endpoint, JObject payload)
    {
        T result = await RequestJsonAsync<T>(endpoint, Module.s<string>(-591787444), payload, Module.p<string>(593502104)).ConfigureAwait(false);
        return result;
    }
}
