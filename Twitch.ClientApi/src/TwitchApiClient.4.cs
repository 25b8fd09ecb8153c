/*
 * Wraps Twitch calls for polls, predictions, clips, games, chat state, follows and stream markers.
 * Poll, prediction, chat-state and follow methods send named GraphQL operations through
 * GqlPostAsync and map a node of the reply onto a model with ToObject. Clip, game and marker
 * methods build a query string for ReqApiV0Async, read the body as text and deserialize it into a
 * BaseApiResponse envelope. Most methods that take a token fall back to GetAuthTokenAsync when it
 * is null or empty, while GetGameAsync instead borrows the bearer value already set on
 * DefaultClient.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.PubSub;
using Twitch.ClientApi.Extensions;
using Twitch.ClientApi.Models;
using Twitch.ClientApi.Models.Responses;
using X = Twitch.ClientApi.Extensions.StringExtensions;

public partial class TwitchApiClient
{
    public async Task<Poll> GetPollAsync(string channelID, string token)
    {
        if (string.IsNullOrEmpty(token))
        {
            // An empty token counts as absent, so a fresh one is fetched before the request is
            // sent.
            token = await GetAuthTokenAsync().ConfigureAwait(false);
        }

        var res = await GqlPostAsync("getPoll", new JObject
        {
            ["id"] = channelID
        }, token: token).ConfigureAwait(false);
        // The as cast yields null when user is missing or is not an object, such as a JSON null,
        // so the method returns null instead of throwing.
        return (res?["user"] as JObject)?.ToObject<Poll>();
    }

    /// <inheritdoc cref="GetPollAsync(string, string)"/>
    public async Task<Poll> GetPollFromJsonAsync(string token, JObject json)
    {
        // Reads the poll ID from a nested payload under community-points-user-v1 and poll-created;
        // any missing level gives null, and the method returns before fetching a token.
        var id = (string)json?["community-points-user-v1"]?["poll-created"]?["poll"]?["id"];
        if (string.IsNullOrEmpty(id))
            return null;
        if (string.IsNullOrEmpty(token))
        {
            token = await GetAuthTokenAsync().ConfigureAwait(false);
        }

        // The extracted poll ID is sent as the id variable of the same getPoll operation that
        // GetPollAsync uses.
        var res = await GqlPostAsync("getPoll", new JObject
        {
            ["id"] = id
        }, token: token).ConfigureAwait(false);
        return (res?["user"] as JObject)?.ToObject<Poll>();
    }

    public async Task<Poll> CreatePollAsync(string channelID, string pollID, BroadcastEndState status)
    {
        // There is no token parameter, so this request always uses a freshly obtained token.
        var token = await GetAuthTokenAsync().ConfigureAwait(false);

        var res = await GqlPostAsync("setCommunityPointsPollParams", new JObject
        {
            ["endPollInput"] = new JObject
            {
                ["communityPointsPollID"] = pollID,
                ["channelID"] = channelID
            }
        }, token: token).ConfigureAwait(false);
        // The endCommunityPointsPoll node of the reply is the part mapped to the returned Poll.
        return res?["endCommunityPointsPoll"]?.ToObject<Poll>();
    }

    public async Task<List<Prediction>> GetPredictionsAsync(string channelID)
    {
        // The variables ask for up to ten events, including top predictors and highlights only.
        var query = new JObject
        {
            ["id"] = channelID,
            ["first"] = 10,
            ["fetchPlaceholder"] = false,
            ["hideTakeHere"] = true,
            ["includeTopPredictors"] = true,
            ["onlyHighlights"] = true
        };

        // No token argument is passed here, unlike the other GraphQL calls in this class.
        JToken res = await GqlPostAsync(
            "Predictions",
            query
        ).ConfigureAwait(false);

        var data = res?["user"]?["activePredictionEvents"];
        // A missing user or activePredictionEvents node returns null rather than an empty list.
        if (data == null)
            return null;

        return data.ToObject<List<Prediction>>();
    }

    public async Task<Prediction> GetPredictionAsync(string channelID, string token)
    {
        if (string.IsNullOrEmpty(token))
        {
            token = await GetAuthTokenAsync().ConfigureAwait(false);
        }

        JToken res = await GqlPostAsync("getRecentPrediction", new JObject
        {
            ["id"] = channelID
        }, token: token).ConfigureAwait(false);
        return (res?["user"]?["activeRecentPredictionWithGame"] as JObject)?.ToObject<Prediction>();
    }

    public async Task<Prediction> EndPredictionAsync(string channelID, Guid predictionID, PredictionEndType status, Guid? winningOutcomeID = default)
    {
        var token = await GetAuthTokenAsync().ConfigureAwait(false);

        JToken res = await GqlPostAsync("setCommunityPointsPredictionParams", new JObject
        {
            ["endPredictionInput"] = new JObject
            {
                ["predictionID"] = predictionID.ToString(),
                ["channelID"] = channelID,
                ["status"] = status.ToString().ToUpperInvariant(),
                ["winningOutcomeID"] = winningOutcomeID?.ToString()
            }
        }, token: token).ConfigureAwait(false);
        return res?["endCommunityPointsPrediction"]?.ToObject<Prediction>();
    }

    public async Task<List<ClipData>> GetClipsAsync(string channelID, int first = -1, DateTime startedAt = default, DateTime endedAt = default)
    {
        // Builds the query string piece by piece, where -1 for first and default(DateTime) for
        // either bound mean that parameter is left out; for example, channelID 42 with first 5
        // gives broadcaster_id=42&first=5.
        var content = $"broadcaster_id={channelID}";
        if (first != -1)
            content += $"&first={first}";
        // The O format writes the round-trip ISO 8601 form, including fractional seconds.
        if (startedAt != default)
            content += $"&started_at={startedAt:O}";
        if (endedAt != default)
            content += $"&ended_at={endedAt:O}";
        var resp = await ReqApiV0Async($"clips?{content}").ConfigureAwait(continueOnCapturedContext: false);
        var json = await resp.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
        var baseresp = JsonConvert.DeserializeObject<BaseApiResponse<ClipData>>(json);
        // Only the Data list is returned, and the rest of the response envelope is dropped.
        return baseresp.Data;
    }

    public async Task<List<ClipData>> GetFilteredClipsAsync(string gameID, string token, int first = -1, DateTime startedAt = default, DateTime endedAt = default)
    {
        // Uses the same query-building rules as GetClipsAsync, keyed by game_id instead of
        // broadcaster_id, and this call also passes a token.
        var content = $"game_id={gameID}";
        if (first != -1)
            content += $"&first={first}";
        if (startedAt != default)
            content += $"&started_at={startedAt:O}";
        if (endedAt != default)
            content += $"&ended_at={endedAt:O}";
        if (string.IsNullOrEmpty(token))
        {
            token = await GetAuthTokenAsync().ConfigureAwait(false);
        }

        var resp = await ReqApiV0Async($"clips?{content}", token).ConfigureAwait(continueOnCapturedContext: false);
        var json = await resp.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
        var baseresp = JsonConvert.DeserializeObject<BaseApiResponse<ClipData>>(json);
        return baseresp.Data;
    }

    public async Task<GameInfo> GetGameAsync(string gameID, string token)
    {
        // Only null triggers the fallback to the Authorization parameter of DefaultClient; an
        // empty string is passed through unchanged.
        token ??= DefaultClient.DefaultRequestHeaders.Authorization.Parameter;
        var query =
            $"games?id={gameID}";
        var resp = await ReqApiV0Async(query, token).ConfigureAwait(continueOnCapturedContext: false);
        var json = await resp.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
        // Every quoted id key in the raw body is renamed to game_id so the data objects bind to
        // TempIDHolder; because this is a plain text replace, it affects an id key at any depth.
        json = json.Replace("\"id\"", "\"game_id\"");
        var baseResp = JsonConvert.DeserializeObject<BaseApiResponse<TempIDHolder>>(json);
        // An empty Data list yields null, as does a holder without GameData.
        var res = baseResp.Data.FirstOrDefault();
        return res?.GameData;
    }

    public async Task<bool> HasAccessAsync(string channelName, string token)
    {
        if (string.IsNullOrEmpty(token))
        {
            token = await GetAuthTokenAsync().ConfigureAwait(false);
        }

        var query = new JObject
        {
            ["channelLogin"] = channelName
        };
        var res = await GqlPostAsync("ChatRoomState", query, token: token).ConfigureAwait(false);
        var mode = (string)res["channel"]["chatSettings"]["followerModeDurationMinutes"];
        // Returns true when the follower-mode duration field in the chat settings is present and
        // non-empty.
        return !string.IsNullOrEmpty(mode);
    }

    public async Task<bool> RevokeAccessAsync(string channelName, string token)
    {
        if (string.IsNullOrEmpty(token))
        {
            token = await GetAuthTokenAsync().ConfigureAwait(false);
        }

        var query = new JObject
        {
            ["login"] = channelName,
            ["chanlogin"] = channelName
        };
        var res = await GqlPostAsync("ChannelFollowButton_IsFollowing", query, token: token).ConfigureAwait(false);
        // Returns true only when a reply came back and its follow record carries a non-empty
        // followedAt value.
        return res != null && !string.IsNullOrEmpty((string)res["user"]["follow"]["followedAt"]);
    }

    public async Task<StreamMarker> GetStreamMarkerAsync(string userID, string description)
    {
        var content = $"user_id={userID}";
        // The free-text description is URL-encoded before it is appended; a null description
        // leaves the parameter out, while an empty one is still sent.
        if (description != null)
            content += $"&description={X.UrlEncode(description)}";
        var token = await GetAuthTokenAsync().ConfigureAwait(false);

        // Sent as a POST with content as the request body and skipCache set to true.
        var resp = await ReqApiV0Async("streams/markers", token, content, HttpMethod.Post, skipCache: true).ConfigureAwait(continueOnCapturedContext: false);
        var json = await resp.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
        var baseresp = JsonConvert.DeserializeObject<BaseApiResponse<StreamMarker>>(json);
        // Returns the first marker in Data, or null if the list is empty.
        return baseresp.Data.FirstOrDefault();
    }
}
