/*
 * Two private helpers send actions through PerformGraphQLAction. One builds an escaped query
 * string from fixed fields plus every property of a JSON body and returns the success flag. The
 * other posts to a path-and-query URL and unwraps a single item from a paged response.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Performs an action and reports whether it succeeded.
    /// </summary>
    private async Task<bool> PerformIrcActionNoOutputAsync(string actionName, string integrityToken, string token,
        int version, JObject jsonBody)
    {
        // Null strings become empty values, so a null token yields "token=" instead of throwing.
        var queryStringData = $"action_name={Uri.EscapeDataString(actionName ?? string.Empty)}&integrity_token={Uri.EscapeDataString(integrityToken ?? string.Empty)}&token={Uri.EscapeDataString(token ?? string.Empty)}&version={version}";
        // Each value is written as its JSON text, then escaped.
        foreach (var property in jsonBody)
            queryStringData += $"&{property.Key}={Uri.EscapeDataString($"{property.Value}")}";
        return await PerformGraphQLAction(queryStringData, null).ConfigureAwait(false);
    }

    /// <summary>
    /// Performs a request and returns its single result item.
    /// </summary>
    private async Task<ApiResponse> PerformIrcActionWithOutputAsync(JObject arguments, string path, string query)
    {
        var url = "https://api.example/" + path + "?" + query;
        // Without arguments the post is sent, its response is ignored, and the method returns
        // null.
        if (arguments == null)
        {
            await HttpRequestHelper.SendAsync(_httpClient, url, arguments, "post").ConfigureAwait(false);
            return null;
        }
        var result = await PerformGraphQLAction<PagedResponse<List<ApiResponse>>>(url, arguments)
            .ConfigureAwait(false);
        // Returns an item only when Data holds exactly one; empty or multi-item results yield
        // null.
        return result.Data != null && result.Data.Count == 1
            ? result.Data[0]
            : null;
    }
}
