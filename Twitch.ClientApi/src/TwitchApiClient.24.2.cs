/*
 * Builds small Newtonsoft JSON bodies and hands them to the class's shared request helpers,
 * returning their result unchanged. One path puts a list of event types into an array and posts it
 * to the webhook subscription endpoint; the others wrap one value with a caller's URL and key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models.Responses;
using System.Diagnostics.CodeAnalysis;

public partial class TwitchApiClient
{
    private async Task<bool> SendSubscriptionRequest(string Path, IEnumerable<string> Items)
    {
        var apiPath = APIEndpoints.WEBHOOK_SUB_ENDPOINT + Path;

        var obj = new JObject();
        var jsonTypes = new JArray();
        // An empty Items still posts, with an empty array.
        foreach (var eventType in Items)
        {
            jsonTypes.Add(eventType);
        }
        obj.Add("hub.topic", jsonTypes);
        var addSubscription = await PostAsync<bool>(apiPath, obj).ConfigureAwait(false);

        return addSubscription;
    }

    private async Task<ApiResponse> SendBoolPayloadAsync(string Url, string Key, bool Flag)
    {
        var body = new JObject();
        body[""] = Flag;
        var response = await SendRequestAsync(Url, Key, body).ConfigureAwait(false);

        return response;
    }

    /// <summary>
    /// Same body and call as SendBoolPayloadAsync, so identical arguments give identical requests.
    /// </summary>
    private async Task<ApiResponse> SendFlagPayloadAsync(string Url, string Key, bool Flag)
    {
        var body = new JObject();
        body[""] = Flag;
        var response = await SendRequestAsync(Url, Key, body).ConfigureAwait(false);

        return response;
    }

    private async Task<ApiItem2> SendNamedPayloadAsync(string Endpoint, string Key, string Name)
    {
        var body = new JObject();
        body[""] = "";
        // Name goes as its own argument, not inside the body.
        var result = await SendItemRequestAsync(Endpoint, Key, Name, body).ConfigureAwait(false);

        return result;
    }
}
