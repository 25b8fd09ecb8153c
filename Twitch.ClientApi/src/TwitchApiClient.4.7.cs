/*
 * Wraps several Twitch endpoints (predictions, clips, games, stream markers and channel teams) in
 * calls to the class's shared CreateGet and CreatePost helpers. Each builds its URI from
 * API.BaseUri plus an endpoint path and unwraps the Data list of the response. The two
 * clip-listing methods follow the pagination cursor across repeated calls and gather every page
 * into one list. The other methods make a single call and return the only item, the first item or
 * the whole list.
 */
using Twitch.Common.Models.Api;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Twitch.Common.Api;
using Newtonsoft.Json;
using Twitch.Common.Models;
using System.Linq;
using Serilog;
using Twitch.Common;
using System.Globalization;

public partial class TwitchApiClient
{
    /// <summary>
    /// The token goes into the request body as OutcomeId. Single() throws unless Data holds exactly
    /// one prediction, so the caller gets an exception rather than null.
    /// </summary>
    public async Task<Prediction> CreatePredictionAsync(string ChannelId, Guid token, PredictionEndType predictionEndType, Guid? customAccessToken = null)
    {
        var result = await this.CreatePost<PredictionResponde>(new Uri(API.BaseUri + API.Prediction),
            null,
            new CreatePredictionRequestBodyModel()
            {
                OutcomeId = token,
                ChannelId = ChannelId,
                EndType = predictionEndType
            },
            customAccessToken
            );
        return result.Data.Single();
    }

    public async Task<List<ClipData>> GetClipsByBroadcaster(string UserID, int betaID = -1, DateTime startDateTime = default, DateTime endDateTime = default)
    {
        // "start" marks the first request: it is sent as a null "after" value. The loop ends once
        // the cursor becomes null.
        string nextpagetoken = "start";
        var result = new List<ClipData>();
        while (nextpagetoken != null)
        {
            // A default start or end date sends null for that key. Any other date is converted to
            // UTC and formatted with whole seconds and a trailing 'Z'. "first" asks for up to 100
            // clips per page.
            var res = await this.CreateGet<ResponseBase<List<ClipData>, Pagination>>(
                new Uri(API.BaseUri + API.Clips),
                new Dictionary<string, string>()
                {
                    { "broadcaster_id", UserID },
                    { "first", 100.ToString() },
                    { "started_at", startDateTime == default ? null : startDateTime.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture) },
                    { "ended_at", endDateTime == default ? null : endDateTime.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture) },
                    {"after", nextpagetoken == "start" ? null : nextpagetoken }
                });
            // An empty or missing page stops paging at once, even if a cursor came back.
            if (res.Data != null && res.Data.Count > 0)
            {
                result.AddRange(res.Data);
                Log.ForContext("Name", "Bot").Information("Loaded All Clips: {0}", result.Count);
            }
            else
            {
                Log.ForContext("Name", "Bot").Information("Loaded One More Clip: {0}", result.Count);
                break;
            }
            // The null-conditional means a response without Pagination also ends the loop.
            nextpagetoken = res.Pagination?.cursor;
        }
        return result;
    }
    /// <summary>
    /// Sends game_id alongside broadcaster_id and otherwise pages the same way as
    /// GetClipsByBroadcaster.
    /// </summary>
    public async Task<List<ClipData>> GetClipsByGame(string UserID, string GameID, int betaID = -1, DateTime startDateTime = default, DateTime endDateTime = default)
    {
        // Paging here stops when the response carries no cursor or an empty or missing page.
        string nextpagetoken = "start";
        var result = new List<ClipData>();
        while (nextpagetoken != null)
        {
            var res = await this.CreateGet<ResponseBase<List<ClipData>, Pagination>>(
                new Uri(API.BaseUri + API.Clips),
                new Dictionary<string, string>()
                {
                    { "broadcaster_id", UserID },
                    { "game_id", GameID },
                    { "first", 100.ToString() },
                    { "started_at", startDateTime == default ? null : startDateTime.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture) },
                    { "ended_at", endDateTime == default ? null : endDateTime.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture) },
                    {"after", nextpagetoken == "start" ? null : nextpagetoken }
                });
            if (res.Data == null || res.Data.Count == 0)
                break;
            result.AddRange(res.Data);
            nextpagetoken = res.Pagination?.cursor;
        }
        return result;
    }

    public async Task<GameInfo> GetGameInfo(string commandDataRaw, string accessToken)
    {
        // The name is URL-escaped and appended straight to the URI. The second dictionary carries
        // the bearer token and a Client-Id read from the key vault, and the third is empty.
        var result = await this.CreateGet<ResponseBase<List<GameInfo>, Pagination>>(new Uri(API.BaseUri + API.Games + "?name=" + commandDataRaw.UrlEscape_InvariantCulture()),
            new Dictionary<string, string>()
            {
                { "Authorization", "Bearer "+accessToken },
                { "Client-Id", Twitch.Common.KeyVault.KeyVault.GetSecretValue(Defines.KeyVaultSecretName_ClientId_Game) }
            },
            new Dictionary<string, string>()
            {
            }
        );
        // Returns null when no game matched the name.
        return result.Data.FirstOrDefault();
    }

    public async Task<ClipData> GetClip(string clipId)
    {
        // Fetches a single clip by id, and returns null if none is found.
        var res2 = await this.CreateGet<ResponseBase<List<ClipData>, Pagination>>(
                new Uri(API.BaseUri + API.Clips),
                new Dictionary<string, string>()
                {
                    { "id", clipId },
                });
        return res2.Data.FirstOrDefault();
    }

    public async Task<StreamMarker> GetStreamMarker(string broadcaster_user_id, string accessToken)
    {
        // Sends a POST with user_id in the body, using the caller's access token, and returns the
        // first marker or null.
        var result = await this.CreatePost<ResponseBase<List<StreamMarker>, Pagination>>(new Uri(API.BaseUri + API.Markers),
            new Dictionary<string, string>(),
            new Dictionary<string, string>(){
                {"user_id", broadcaster_user_id }
            },
            accessToken);

        return result.Data.FirstOrDefault();
    }

    public async Task<List<TeamInfo>> GetChannelTeams(string UserID)
    {
        var result = await this.CreateGet<ResponseBase<List<TeamInfo>, Pagination>>(
            new Uri(API.BaseUri + API.Teams+ "/channel"),
                new Dictionary<string, string>()
                {
                    { "broadcaster_id", UserID },
                    { "first", 100.ToString() },
                });
        // Returns Data as received, with at most 100 teams requested, and does not page further.
        return result.Data;
    }
}
