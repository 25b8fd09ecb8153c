/*
 * Wraps HTTP calls made through the shared Globals.HttpClient. Some methods read badge data, user
 * ids, emote codes and ban lists from external web APIs, and others read and write chat rules,
 * moderation settings and warnings on a server at localhost on Globals.LocalServerPort. Most
 * methods build a URL from their arguments, send one request, log a non-success status through
 * Serilog, and then either deserialize the JSON body with Newtonsoft or return null, an empty list
 * or 0. No state is kept between calls apart from the globals, so the methods need no particular
 * call order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Twitch.ClientApi;
using Twitch.ClientApi.Models.Legacy;

public partial class ClientApiClient
{
    /// <summary>
    /// Requests each badge set id in turn, one request at a time. A non-success status stops the
    /// loop and returns the sets gathered so far. A body with success false, or any exception from
    /// the request, the cast or the parse, is logged, and the loop moves on to the next id. For
    /// example, ids [a, b, c] where b returns 404 give only a's set, because c is never requested.
    /// An empty input list yields an empty list.
    /// </summary>
    public async Task<List<Article>> LoadRecordsBatch(List<string> badgeSetIds)
    {
        List<Article> list = new List<Article>();
        foreach (string item in badgeSetIds)
        {
            string text = $"https://badges.twitch.tv/v1/badges/{item}/display?language=en";
            try
            {
                HttpResponseMessage httpResponseMessage = await Globals.HttpClient.GetAsync(text);
                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
                    break;
                }

                JToken jToken = JToken.Parse(await httpResponseMessage.Content.ReadAsStringAsync());
                // The body is cast to JObject before "success" is read, so a top-level array or
                // other non-object body throws InvalidCastException, which the catch below logs.
                if (!(bool)((JObject)jToken)["success"])
                {
                    Log.Error("{0}", jToken["error"]);
                }
                else
                {
                    // Only the badge_set subtree is deserialized. It is turned back into a JSON
                    // string and parsed again as an Article.
                    list.Add(JsonConvert.DeserializeObject<Article>(((JObject)jToken)["badge_set"].ToString()));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }
        }

        return list;
    }

    /// <summary>
    /// Returns null on a non-success status. There is no try block, so a body that cannot be
    /// deserialized into Document3 throws to the caller. The badge id is placed into the path as
    /// given.
    /// </summary>
    public async Task<Document3> FetchBadgeDocument(string badgeId)
    {
        string arg = "https://api.ivr.fi";
        string text = $"{arg}/badges/{badgeId}";

        HttpResponseMessage httpResponseMessage = await Globals.HttpClient.GetAsync(text);

        if (!httpResponseMessage.IsSuccessStatusCode)
        {
            Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
            return null;
        }

        string content = await httpResponseMessage.Content.ReadAsStringAsync();

        return JsonConvert.DeserializeObject<Document3>(content);
    }

    /// <summary>
    /// Handles results the same way as FetchBadgeDocument: null on a failed status, and
    /// deserialization errors propagate to the caller.
    /// </summary>
    public async Task<Document2> FetchSubBadges(string channelName)
    {
        string arg = "https://api.ivr.fi";
        string text = $"{arg}/v2/twitch/subbadges/{channelName}";

        HttpResponseMessage httpResponseMessage = await Globals.HttpClient.GetAsync(text);

        if (!httpResponseMessage.IsSuccessStatusCode)
        {
            Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
            return null;
        }

        string content = await httpResponseMessage.Content.ReadAsStringAsync();

        return JsonConvert.DeserializeObject<Document2>(content);
    }

    /// <summary>
    /// Sends the same request and handles its result exactly as FetchSubBadges does.
    /// </summary>
    public async Task<Document2> ReadItemWithPath(string channelName, string path)
    {
        string arg = "https://api.ivr.fi";
        string text = $"{arg}/v2/twitch/subbadges/{channelName}";
        HttpResponseMessage httpResponseMessage = await Globals.HttpClient.GetAsync(text);
        if (!httpResponseMessage.IsSuccessStatusCode)
        {
            Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
            return null;
        }

        string content = await httpResponseMessage.Content.ReadAsStringAsync();

        return JsonConvert.DeserializeObject<Document2>(content);
    }

    /// <summary>
    /// Returns 0 when the status is not a success. A successful body goes through int.Parse, so
    /// non-numeric text throws FormatException and a number outside the int range throws
    /// OverflowException.
    /// </summary>
    public async Task<int> FetchUserId(string userName)
    {
        string text = $"https://decapi.me/twitch/id/{userName}";
        HttpResponseMessage httpResponseMessage = await Globals.HttpClient.GetAsync(text);
        if (!httpResponseMessage.IsSuccessStatusCode)
        {
            Log.Error($"{text} returned {httpResponseMessage.StatusCode}");
            return 0;
        }

        string s = await httpResponseMessage.Content.ReadAsStringAsync();

        return int.Parse(s);
    }

    /// <summary>
    /// Expects a JSON array whose first element is an object holding a "data" array, and turns each
    /// entry's "rules" object into one RuleItem. A failed status returns null, while any parse or
    /// shape error returns an empty list, so callers can tell a failed request apart from
    /// unreadable data.
    /// </summary>
    public async Task<List<RuleItem>> ListResponses(string channelId, bool bypass = true)
    {
        string arg = $"http://localhost:{Globals.LocalServerPort}";

        string text = $"{arg}/chat/channels/{channelId}/rules";
        // The using block disposes the response on every return path, including the one from the
        // catch.
        using (HttpResponseMessage httpResponseMessage = await Globals.HttpClient.GetAsync(text))
        {
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
                return null;
            }

            try
            {
                JArray jArray = JArray.Parse(await httpResponseMessage.Content.ReadAsStringAsync());
                List<RuleItem> list = new List<RuleItem>();
                foreach (JToken item in (JArray)((JObject)jArray[0])["data"])
                {
                    list.Add(JsonConvert.DeserializeObject<RuleItem>(((JObject)item)["rules"].ToString()));
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message);
                return new List<RuleItem>();
            }
        }
    }

    public async Task<RuleItem> FindResponse(string ruleId, string channelId)
    {
        string arg = $"http://localhost:{Globals.LocalServerPort}";
        string text = $"{arg}/chat/channels/{channelId}/rules";

        JArray jArray;

        try
        {
            jArray = await Globals.GetDataJArrAsync(text);
        }
        catch (Exception ex)
        {
            // Failures whose message contains "NotFound" are logged only at debug level. Any other
            // failure also logs the URL as an error. Both cases return null.
            if (!ex.Message.Contains("NotFound"))
            {
                Log.Error(text);
            }
            Log.Debug(ex.Message);
            return null;
        }

        // Uses the same response shape as ListResponses. The query is lazy, so FirstOrDefault
        // deserializes entries only until the first one whose Id equals ruleId. Shape errors here
        // are not caught and reach the caller.
        IEnumerable<RuleItem> source = ((IEnumerable<JToken>)(JArray)((JObject)jArray[0])["data"]).Select(item => JsonConvert.DeserializeObject<RuleItem>(((JObject)item)["rules"].ToString())).Where(rule => rule.Id == ruleId);
        return source.FirstOrDefault() ?? null;
    }

    public async Task<List<string>> ListNames(string channelName)
    {
        string text = $"https://twitch.center/customapi/emotes?channel={channelName}";

        HttpResponseMessage httpResponseMessage = await Globals.HttpClient.GetAsync(text);

        // The body is read before the status check, so it is downloaded even when the request
        // fails.
        string content = await httpResponseMessage.Content.ReadAsStringAsync();

        if (!httpResponseMessage.IsSuccessStatusCode)
        {
            // A "Too many requests" reason phrase is logged at debug level and other failures at
            // error level. Both return an empty list rather than null.
            if (httpResponseMessage.ReasonPhrase == "Too many requests")
            {
                Log.Debug($"RateLimited on API endpoint: GetCustomRedeemableBlockedTerms");
                return new List<string>();
            }

            Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
            return new List<string>();
        }

        JToken jToken = JToken.Parse(content);

        // Only a top-level array is mapped. An element that is a JObject without "code" gives a
        // null token, and its ToString call throws NullReferenceException to the caller.
        if (jToken.Type != JTokenType.Array)
        {
            Log.Error("Not Array");
            return new List<string>();
        }

        JArray jArray = (JArray)jToken;

        return jArray.Select(x => x["code"].ToString()).ToList();
    }

    /// <summary>
    /// Serializes the whole rule as the POST body. On success it returns the same rule instance
    /// that was passed in, not anything read from the response. On failure it returns null.
    /// </summary>
    public async Task<RuleItem> SubmitRule(string channelId, RuleItem rule)
    {
        string arg = $"http://localhost:{Globals.LocalServerPort}";

        string text = $"{arg}/chat/channels/{channelId}/rules";
        string content = JsonConvert.SerializeObject(rule);
        StringContent arg2 = new StringContent(content, Encoding.UTF8, "application/json");
        using (HttpResponseMessage httpResponseMessage = await Globals.HttpClient.PostAsync(text, arg2))
        {
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
                return null;
            }

            return rule;
        }
    }

    public async Task<RuleItem> QueryResponse(string channelId, string ruleId, bool? enabled = null, bool? logVipActions = null, bool? logModeratorActions = null)
    {
        string arg = $"http://localhost:{Globals.LocalServerPort}";

        string text = $"{arg}/chat/channels/{channelId}/rules";
        bool? nullable = enabled;
        // When enabled is null, the method sends a POST with no body and returns null whatever the
        // status; only the logging differs.
        if (!nullable.HasValue)
        {
            using (HttpResponseMessage httpResponseMessage = await Globals.HttpClient.PostAsync(text, null))
            {
                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
                    return null;
                }

                return null;
            }
        }

        // NullValueHandling.Ignore leaves out null properties. For example, ruleId "r1", enabled
        // true, logVipActions null and logModeratorActions false serialize to
        // {"id":"r1","enabled":true,"log_moderator_actions":false}. enabled always has a value
        // here, because null took the branch above.
        string content = JsonConvert.SerializeObject(new
        {
            id = ruleId,
            enabled = nullable,
            log_vip_actions = logVipActions,
            log_moderator_actions = logModeratorActions
        }, Formatting.None, new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        });
        StringContent content2 = new StringContent(content, Encoding.UTF8, "application/json");
        using (HttpResponseMessage httpResponseMessage2 = await Globals.HttpClient.PutAsync(text, content2))
        {
            if (!httpResponseMessage2.IsSuccessStatusCode)
            {
                Log.Error("{0} returned {1}", text, httpResponseMessage2.StatusCode);
                return null;
            }

            return null;
        }
    }

    public async Task<RuleItem> UpdateAutomodConfig(string channelId, string configId, bool enabled)
    {
        string arg = $"http://localhost:{Globals.LocalServerPort}";

        string text = $"{arg}/automoderation/config/channels/{channelId}";
        // The body is built by hand. configId is inserted without quotes, so it must already be a
        // valid JSON value; for example, 5 and true give {"id": 5, "enabled": true}. bool.ToString
        // yields "True" or "False", which is lowercased to the JSON literal.
        string content = $"{{\"id\": {configId}, \"enabled\": {enabled.ToString().ToLower()}}}";
        StringContent arg2 = new StringContent(content, Encoding.UTF8, "application/json");
        // Returns null on both success and failure; the caller sees a difference only in the error
        // log.
        using (HttpResponseMessage httpResponseMessage = await Globals.HttpClient.PutAsync(text, arg2))
        {
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
                return null;
            }

            return null;
        }
    }

    /// <summary>
    /// Builds the same hand-made body and handles the result as UpdateAutomodConfig does, but sends
    /// it to the moderation config path.
    /// </summary>
    public async Task<RuleItem> FetchResponse(string channelId, string configId, bool enabled)
    {
        string arg = $"http://localhost:{Globals.LocalServerPort}";

        string text = $"{arg}/moderation/config/channels/{channelId}";
        string content = $"{{\"id\": {configId}, \"enabled\": {enabled.ToString().ToLower()}}}";
        StringContent arg2 = new StringContent(content, Encoding.UTF8, "application/json");
        using (HttpResponseMessage httpResponseMessage = await Globals.HttpClient.PutAsync(text, arg2))
        {
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
                return null;
            }

            return null;
        }
    }

    /// <summary>
    /// Posts the warning JObject, serialized as it is, to the warnings path for userId. Null is
    /// returned in both outcomes.
    /// </summary>
    public async Task<RuleItem> PostResponse(string channelId, string userId, JObject warning)
    {
        string arg = $"http://localhost:{Globals.LocalServerPort}";

        string text = $"{arg}/chat/channels/{channelId}/warnings/{userId}";
        string content = JsonConvert.SerializeObject(warning);
        StringContent arg2 = new StringContent(content, Encoding.UTF8, "application/json");
        using (HttpResponseMessage httpResponseMessage = await Globals.HttpClient.PostAsync(text, arg2))
        {
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                Log.Error("{0} returned {1}", text, httpResponseMessage.StatusCode);
                return null;
            }

            return null;
        }
    }

    /// <summary>
    /// Queries the Helix banned-users endpoint. userId and the after pagination cursor are appended
    /// only when they are non-empty. For example, broadcasterId "1" with after "abc" gives
    /// ...?broadcaster_id=1&amp;after=abc. Values are not URL-encoded, and a failed status returns
    /// null without logging.
    /// </summary>
    public async Task<BanList> UpdateSummary(string broadcasterId, string userId, string after)
    {
        string text = $"https://api.twitch.tv/helix/moderation/banned?broadcaster_id={broadcasterId}";
        if (!string.IsNullOrEmpty(userId))
        {
            text = $"{text}&user_id={userId}";
        }

        if (!string.IsNullOrEmpty(after))
        {
            text = $"{text}&after={after}";
        }

        HttpResponseMessage httpResponseMessage = await Globals.HttpClient.GetAsync(text);
        if (!httpResponseMessage.IsSuccessStatusCode)
        {
            return null;
        }

        return JsonConvert.DeserializeObject<BanList>(await httpResponseMessage.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Builds the query string in the same way as UpdateSummary but against the bans path. A failed
    /// status likewise returns null without logging.
    /// </summary>
    public async Task<BanList> MergeSummary(string broadcasterId, string userId, string after)
    {
        string text = $"https://api.twitch.tv/helix/moderation/bans?broadcaster_id={broadcasterId}";
        if (!string.IsNullOrEmpty(userId))
        {
            text = $"{text}&user_id={userId}";
        }

        if (!string.IsNullOrEmpty(after))
        {
            text = $"{text}&after={after}";
        }

        HttpResponseMessage httpResponseMessage = await Globals.HttpClient.GetAsync(text);
        if (!httpResponseMessage.IsSuccessStatusCode)
        {
            return null;
        }

        return JsonConvert.DeserializeObject<BanList>(await httpResponseMessage.Content.ReadAsStringAsync());
    }
}
