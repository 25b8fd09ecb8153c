/*
 * Sends follow and notification settings for a channel and reports whether each change took
 * effect. SetFollow posts a body built by CreateRequestContent to the REST follows endpoint and
 * judges success by the status code alone. The other two methods send persisted GraphQL queries
 * through GqlRequest and read the JSON reply: one succeeds when its mutation's data field is
 * non-null, the other when the reply has no errors list.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using Twitch.Common.Constants;

public partial class TwitchApiClient
{
    public async Task<bool> SetFollow(string channelName, bool follow, int notificationType = 0)
    {
        var url = $"{Constants.Urls.BaseApi}/users/follows";

        var request = new HttpRequestMessage(HttpMethod.Post, url);
        request.Content = CreateRequestContent(new
        {
            channel_name = channelName,
            follow,
            notification_select = notificationType
        });

        var response = await SendHttpRequestAsync(request);

        // Only 204 No Content counts as success, so any other status, including 200 OK, gives
        // false, and the response body is never read.
        return response.StatusCode == HttpStatusCode.NoContent;
    }

    public async Task<bool> SetAllContentNotifications(string channelName, bool optIn)
    {
        var jObject = new
        {
            operationName = "UseNotificationModal",
            extensions = new { persistedQuery = new { version = 1, sha256Hash = "7063222e69b7bdbca2220ccb53926259fbd91c6a2c109c71adc067887a59c039" } },
            variables = new
            {
                input = new
                {
                    setAllContentNotifications = optIn,
                    targetLogin = channelName
                }
            }
        };
        var result = await GqlRequest(jObject);
        // A reply with no data object makes the indexing below throw a NullReferenceException
        // rather than return false, and nothing here catches it.
        var response = JObject.Parse(result);

        // A present but null field is held by JObject.Parse as a JValue token, not a C# null, so
        // the token type is checked as well.
        var token = response["data"]["enableAllContentNotifications"];
        return token != null && token.Type != JTokenType.Null;
    }

    public async Task<bool> SetAllowStrangerGifts(string userLogin, bool isOptedIn)
    {
        var block = new
        {
            operationName = "Unified_GiftTab_AllowStranger",
            extensions = new
            {
                persistedQuery = new { version = 1, sha256Hash = "ee51dc2d38880c64a7b7b037260d1295394dc4d8d6f25202d7e02a7366fde55a" }
            },
            variables = new
            {
                userLogin,
                action = isOptedIn ? "ALLOW" : "DENY"
            }
        };
        // A null reply gives false before any parsing is tried.
        var response = await GqlRequest(block);
        // A reply without GraphQL errors counts as success.
        return response != null && JObject.Parse(response)["errors"] == null;
    }
}
