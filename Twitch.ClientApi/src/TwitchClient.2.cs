using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class TwitchClient
{
    /// <summary>
    /// Sends one request naming two distinct keys; the result is whatever SendAsync reports.
    /// </summary>
    public async Task<bool> RequestPairAsync(string firstKey, string secondKey)
    {
        // Identical keys never reach the service; ordinal string equality, so two nulls also count
        // as equal.
        if (firstKey == secondKey)
        {
            return false;
        }

        var response = await SendAsync(Module.o<string>(-1454869764) + firstKey + Module.s<string>(1429618277) + secondKey).ConfigureAwait(false);
        return response;
    }

    public async Task<bool> RequestPairAlternateAsync(string firstKey, string secondKey)
    {
        if (firstKey == secondKey)
        {
            return false;
        }

        var response = await SendAsync(Module.q<string>(1817764383) + firstKey + Module.q<string>(453092051) + secondKey).ConfigureAwait(false);
        return response;
    }

    public async Task<bool> UpdateNamesAsync(string prefix, IEnumerable<string> names)
    {
        var data = new JObject();
        var jToken = new JArray();

        // Each name becomes a JSON string element in order, so duplicates and nulls are kept as
        // sent.
        foreach (var e in names)
        {
            var jToken1 = (JToken) e;
            jToken.Add(jToken1);
        }

        // An empty names sequence still posts an empty array.
        data[Module.r<string>(-1842104164)] = jToken;

        var response = await PostAsync<bool>(Module.r<string>(-224059976) + prefix, data).ConfigureAwait(false);
        return response;
    }

    public async Task<PageItem> SetFlagAsync(string endpoint, string name, bool value)
    {
        var data = new JObject();
        
        // Add rejects a duplicate property, which cannot occur on this fresh object.
        data.Add(Module.p<string>(-393881652), value);

        var response = await PostPageItemAsync(endpoint, name, data).ConfigureAwait(false);
        return response;
    }
}
