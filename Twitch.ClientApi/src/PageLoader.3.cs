/*
 * Builds JSON or query requests, sends them through the class's shared GetAsync and PostAsync
 * helpers, and returns the first element of the response's Data list. Continuations skip the
 * caller's context via ConfigureAwait(false).
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class PageLoader
{
    public async Task<Item> LoadFirstEntryAsync(string firstPart, string secondPart)
    {
        var response = await GetAsync<ApiResponse3<Item>>("" + firstPart + "" + secondPart).ConfigureAwait(false);

        // An empty Data list yields null instead of throwing.
        return response.Data.FirstOrDefault();
    }

    public async Task<DocumentEntry> SaveDocumentAsync(string key, JObject payload)
    {
        var request = new JObject { { "", key } };
        // Payload properties are merged into the request; under default settings, a payload
        // property of the same name replaces the key's value.
        request.Merge(payload);

        var response = await PostAsync<ApiResponse3<DocumentEntry>>("", request).ConfigureAwait(false);

        // Checking Count first makes an empty result return null rather than throwing an index
        // error.
        return response.Data.Count > 0 ? response.Data[0] : null;
    }

    public async Task<CacheItem> SaveListPayloadAsync(string firstValue, string secondValue, List<string> items, int total)
    {
        var request = new JObject();
        request[""] = firstValue;
        request[""] = secondValue;

        var entries = new JArray();
        // Each string becomes its own object in list order, and an empty list sends an empty
        // array.
        foreach (var item in items)
        {
            var entry = new JObject();
            entry[""] = item;
            entries.Add(entry);
        }

        request[""] = entries;
        request[""] = total;

        var response = await PostAsync<ApiResponse3<CacheItem>>("", request).ConfigureAwait(false);

        return response.Data.Count > 0 ? response.Data[0] : null;
    }
}
