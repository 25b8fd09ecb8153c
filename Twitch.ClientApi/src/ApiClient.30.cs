/*
 * Builds request URLs from path pieces or format arguments and sends them through the class's Post
 * and Patch calls. Three helpers return a success flag and one returns a single updated item.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class ApiClient
{
    private async Task<bool> PostToPathAsync(string path, JObject query)
    {
        var url = "<unreadable>" + path + "<unreadable>" + path;
        return await Post<bool>(url, query).ConfigureAwait(false);
    }

    private async Task<bool> PatchFormattedAsync(string firstText, string secondText, string thirdText, int firstNumber, int secondNumber)
    {
        var url = string.Format("<unreadable>", firstText, secondText, thirdText, firstNumber, secondNumber);
        // No body is sent, so every value travels in the formatted URL.
        return await Patch<bool>(url, null).ConfigureAwait(false);
    }

    private async Task<bool> PatchWithQueryAsync(string firstText, string secondText, string thirdText, int number, JObject payload)
    {
        var url = string.Format("<unreadable>", firstText, secondText, thirdText, number);
        // Each payload pair is folded into the URL in turn, so the pairs appear in the payload's
        // property order.
        foreach (var pair in payload)
        {
            url = string.Format("<unreadable>", url, pair.Key, pair.Value);
        }

        return await Patch(url, null).ConfigureAwait(false);
    }

    private async Task<PageItem> PatchSingleItemAsync(JObject payload, string path, string suffix)
    {
        // A null payload makes no request and yields null.
        if (payload == null)
        {
            return null;
        }

        var url = "<unreadable>" + path + "<unreadable>" + suffix;
        var response = await Patch<PagedResponse<List<PageItem>>>(url, payload).ConfigureAwait(false);
        // Only a response holding exactly one item counts: with null Data, zero items or, say, two
        // items, the method returns null.
        if (response.Data?.Count == 1)
        {
            return response.Data[0];
        }

        return null;
    }
}
