/*
 * Four wrappers that send requests and return the result. Two build a path by joining two keys and
 * call RequestAsync. One posts a JSON array of strings, and one sends a boolean inside a JSON
 * object through SendJsonAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
    public async Task<bool> RequestWithKeysAsync(string firstKey, string secondKey)
    {
        // Equal keys return false without sending anything. Two null keys also count as equal.
        if (firstKey == secondKey)
        {
            return false;
        }

        var path = "" + firstKey + "" + secondKey;
        return await RequestAsync(path).ConfigureAwait(false);
    }

    public async Task<bool> RequestWithKeyPrefixAsync(string firstKey, string secondKey)
    {
        if (firstKey == secondKey)
        {
            return false;
        }

        // This uses the same guard and path as RequestWithKeysAsync, so keys "a" and "b" give the
        // path "ab".
        var path = "" + firstKey + "" + secondKey;
        return await RequestAsync(path).ConfigureAwait(false);
    }

    public async Task<bool> SendItemsAsync(string id, IEnumerable<string> items)
    {
        var path = "" + id;
        var body = new JObject();
        var array = new JArray();
        // Items are added in enumeration order, so an empty sequence posts an empty array.
        foreach (var item in items)
        {
            array.Add(item);
        }

        body[""] = array;
        return await PostJsonAsync<bool>(path, body).ConfigureAwait(false);
    }

    public async Task<ApiResponse3> SendFlagAsync(string firstKey, string secondKey, bool flag)
    {
        var body = new JObject
        {
            [""] = flag
        };

        // Both keys go to SendJsonAsync unchanged.
        return await SendJsonAsync(firstKey, secondKey, body).ConfigureAwait(false);
    }
}
