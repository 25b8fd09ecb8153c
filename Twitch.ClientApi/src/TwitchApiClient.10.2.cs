/*
 * Builds JSON request bodies for creating polls and predictions, posts them through the class's
 * authenticated POST helper, and returns the first item of the response's data list. It also lists
 * polls and fetches a leaderboard page through other shared authenticated helpers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<Poll> CreatePoll(ArchiveState endType, string channelId, string title)
    {
        // The default ArchiveState value is sent as "ended"; every other value is sent as
        // "archived".
        var endTypeString = endType == default(ArchiveState) ? "ended" : "archived";
        var json = new JObject
        {
            {"channel_id", channelId},
            {"title", title},
            {"end_type", endTypeString},
        };

        var pollData = await PostJsonWithAuth<PollResponse>("/polls", json).ConfigureAwait(false);

        // An empty data list returns null instead of throwing on index zero.
        return pollData.Data.Count > 0 ? pollData.Data[0] : null;
    }

    public async Task<Prediction> CreatePrediction(PredictionEndType endType, string broadcasterId, string title,
        string outcome1)
    {
        // The enum member's name is sent upper-cased, so its spelling must match what the endpoint
        // expects.
        var type = endType.ToString().ToUpperInvariant();
        var json = new JObject
        {
            {"broadcaster_id", broadcasterId},
            {"title", title},
            { "outcome1_end_type", type },
        };

        // The outcome1 field is only added for the default end type and a non-empty outcome1;
        // otherwise it is omitted.
        if (endType == default(PredictionEndType) && !string.IsNullOrEmpty(outcome1))
        {
            json["outcome1"] = outcome1;
        }

        var predictionData = await PostJsonWithAuth<PredictionResponse>("/predictions", json).ConfigureAwait(false);

        return predictionData.Data.Count > 0 ? predictionData.Data[0] : null;
    }

    public Task<List<ApiItem3>> GetPolls()
    {
        return GetAllWithAuth<ApiItem3>("/polls", -1);
    }

    public async Task<LeaderboardPage> GetLeaderboard(int count)
    {
        return await GetPageWithAuth("/leaderboard", count).ConfigureAwait(false);
    }
}
