/*
 * Ends polls and predictions by sending a JSON body with the broadcaster, item id and upper-case
 * status to a Helix endpoint, returning the first item in the response or null. It also reads team
 * data from kraken paths resolved relative to BaseUrl.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<Poll> EndPoll(string broadcasterid, string pollid, BroadcastEndState pollEndType = BroadcastEndState.Archived)
    {
        // Any value other than Terminated, including undefined enum values, maps to ARCHIVED.
        var status = pollEndType == BroadcastEndState.Terminated ? "TERMINATED" : "ARCHIVED";

        var response = await SendPayloadAsync<ApiResponse3<Poll>>(TwitchApiHelixUrl + "polls", new JObject
        {
            {"broadcaster_id", broadcasterid},
            {"id", pollid},
            {"status", status}
        }).ConfigureAwait(false);

        // An empty Data list yields null rather than an exception.
        if (response.Data.Count > 0)
            return response.Data[0];

        return null;
    }

    public async Task<Prediction> EndPrediction(string broadcasterid, Guid predictionid, PredictionEndType predictionEndType, Guid? winningOutcomeId = null)
    {
        // The status is the enum member name upper-cased, so Resolved is sent as RESOLVED.
        var status = predictionEndType.ToString().ToUpperInvariant();

        var jo = new JObject
        {
            {"broadcaster_id", broadcasterid},
            {"id", predictionid.ToString("D")},
            {"status", status}
        };

        // Only a resolved prediction carries a winning outcome, and Guid.Empty is sent when no id
        // is given.
        if (predictionEndType == PredictionEndType.Resolved)
            jo["winning_outcome_id"] = (winningOutcomeId ?? Guid.Empty).ToString("D");

        var response = await SendPayloadAsync<ApiResponse3<Prediction>>(TwitchApiHelixUrl + "predictions", jo).ConfigureAwait(false);

        if (response.Data.Count > 0)
            return response.Data[0];

        return null;
    }

    public async Task<List<PollSummary>> GetTeams()
    {
        // The ../ segment steps one level above BaseUrl before kraken/teams is appended.
        var list = await FetchItemsAsync<PollSummary>(BaseUrl + "../kraken/teams", -1).ConfigureAwait(false);
        return list;
    }

    public async Task<AnalyticsReport> GetTeamInfo(int count)
    {
        return await GetReportAsync(BaseUrl + "../kraken/teams/", count).ConfigureAwait(false);
    }
}
