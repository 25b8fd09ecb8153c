using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Twitch.Common.Models.Api;
using Twitch.Api.Helpers;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    #region Polls and Predictions
    public async Task<Poll> CreatePollAsync(string channelID, string title, PollEndType endType)
    {
        ValidateParameters(channelID, title);

        var poll = new CreatePoll
        {
            BroadcasterID = channelID,
            Title = title
        };

        return await SetModifyPoll(poll, true);
    }

    /// <summary>
    /// Gets a list of the available predictions for a specific channel
    /// </summary>
    /// <param name="channelID"></param>
    /// <returns></returns>
    public async Task<List<Prediction>> GetPredictionsAsync(string channelID)
    {
        ValidateParameters(channelID);

        var data = await GetRequest($"/predictions?broadcaster_id={channelID}").ConfigureAwait(false);

        if (ApiHelper.CheckForError(data, string.Empty))
            return new List<Prediction>();

        var predictions = new List<Prediction>();
        foreach (var prediction in data["data"])
        {
            predictions.Add(prediction.ToObject<Prediction>());
        }

        return predictions;
    }

    public async Task<Prediction> GetPredictionAsync(string channelID, string PredictionID)
    {
        ValidateParameters(channelID, PredictionID);

        var data = await GetRequest($"/predictions?broadcaster_id={channelID}&id={PredictionID}").ConfigureAwait(false);

        if (data == null || ApiHelper.CheckForError(data, string.Empty))
            return new Prediction();

        return data["data"]?.FirstOrDefault()?.ToObject<Prediction>() ?? new Prediction();
    }

    public async Task<Prediction> EndPredictionAsync(string channelID, Guid predictionID, PredictionEndType endType, Guid? winningOutcomeID = null)
    {
        ValidateParameters(channelID);

        var content = $"{{\"broadcaster_id\": \"{channelID}\",\"id\": \"{predictionID}\",\"status\": \"{endType.ToString().ToUpperInvariant()}\"";
        if (winningOutcomeID.HasValue)
            content += $",\"winning_outcome_id\": \"{winningOutcomeID.Value}\"";
        content += "}";

        var data = await PatchAuthRequest($"{ClientAPI}/predictions", content);
        if (data == null || ApiHelper.CheckForError(data, string.Empty))
            return new Prediction();

        return data["data"][0].ToObject<Prediction>();
    }
    #endregion

    #region Get
    public async Task<List<ClipData>> GetClipsAsync(string BroadcasterID, int count = -1, DateTime startDate = default(DateTime), DateTime endDate = default(DateTime))
    {
        int maxCount = 100;
        string url = $"/clips?broadcaster_id={BroadcasterID}&first={maxCount}";

        if (startDate != default(DateTime))
        {
            url += $"&started_at={startDate.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture)}";
        }
        if(endDate != default(DateTime))
        {
            url += $"&ended_at={endDate.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture)}";
        }

        var clipResult = await GetRequest(url);
        if(clipResult == null)
        {
            return new List<ClipData>();
        }

        var totalRequests = maxCount;
        if (count != -1)
        {
            totalRequests = count / maxCount;
            totalRequests += count % maxCount != 0 ? 1 : 0;
            maxCount = count;
        }

        List<ClipData> clipList = new List<ClipData>();
        for (int i = 0; i < totalRequests; i++)
        {
            // get 100 or the remaining getting
            int amt = count == -1 ? 100 : Math.Min(maxCount, 100);
            int amtToGet = Math.Min(maxCount, amt);
            // Each page after the first starts at the cursor the previous page gave.
            var clips = await GetClipsInRangeAsync(BroadcasterID, i == 0 ? null : clipsCursor, amtToGet, startDate, endDate);
            if (clips == null || clips.Count == 0)
            {
                break;
            }

            for (int x = 0; x < amtToGet; x++)
            {
                if (x >= clips.Count)
                    break;

                var clip = clips[x];
                if (clipList.Any(c => c.Id == clip.Id))
                    break;
                clipList.Add(clip);
            }

            maxCount -= amt;
            if (maxCount == 0 || clipsCursor == null)
            {
                break;
            }
        }

        return clipList;
    }

    /// <summary>The next page's cursor from the last GetClipsInRangeAsync; null after the last page.</summary>
    private string clipsCursor;

    public async Task<List<ClipData>> GetClipsInRangeAsync(string BroadcasterID, string cursor, int count = -1, DateTime startDate = default(DateTime), DateTime endDate = default(DateTime))
    {
        ValidateParameters(BroadcasterID);

        string url = $"/clips?broadcaster_id={BroadcasterID}";
        if (count > 0)
        {
            url += $"&first={Math.Min(count, 100)}";
        }
        if (!string.IsNullOrEmpty(cursor))
        {
            url += $"&after={cursor}";
        }
        if (startDate != default(DateTime))
        {
            url += $"&started_at={startDate.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture)}";
        }
        if (endDate != default(DateTime))
        {
            url += $"&ended_at={endDate.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture)}";
        }

        var data = await GetRequest(url);
        clipsCursor = (string)data?["pagination"]?["cursor"];
        if (data == null || ApiHelper.CheckForError(data, string.Empty))
            return new List<ClipData>();

        var clips = new List<ClipData>();
        foreach (var clip in data["data"])
        {
            clips.Add(clip.ToObject<ClipData>());
        }

        return clips;
    }


    public async Task<List<TeamInfo>> GetTeamsAsync(string UserID)
    {
        ValidateParameters(UserID);

        var content = $"{{\"query\": \"query {{ user(login: \\\"{UserID}\\\") {{ ...UserTeams_user }} }} fragment UserTeams_user on User {{ id login primaryTeamMemberships(first: 1) {{ edges {{ node {{ team {{ logoURL name }} }} }} }} }}\"}}";
        var data = await PostAuthRequest(GqlUrl, content);
        if (data == null || ApiHelper.CheckForError(data, "No such team"))
            return new List<TeamInfo>();

        var result = new List<TeamInfo>();
        foreach (var listData in data["data"]["user"]["primaryTeamMemberships"]["edges"])
        {
            var team = listData["node"]["team"].ToObject<TeamInfo>();
            result.Add(team);
        }

        return result;
    }
    #endregion

    #region Things

    public async Task<GameInfo> GetGameInfoAsync(string userlogin, string gameTitle)
    {
        ValidateParameters(userlogin, gameTitle);

        var gameID = await GetGameInfo(gameTitle);

        var data = await GetRequest($"/streams?channel={userlogin}" + (gameID <= 0 ? string.Empty : "&game=" + gameID));
        if (data == null || ApiHelper.CheckForError(data, Text.MissingChannel))
            return null;

        if (data["streams"].HasValues)
        {
            // Online!
            return new GameInfo(data["streams"], true);
        }

        return new GameInfo(data["streams"], false);
    }

    public async Task<bool> UpdateStatusAsync(string channelID, string title)
    {
        ValidateParameters(channelID);

        var content = $"{{\"title\": {JsonConvert.ToString(title)}}}";
        var data = await PatchAuthRequest($"{ClientAPI}/channels?broadcaster_id={channelID}", content);

        return data == null || !ApiHelper.CheckForError(data, string.Empty);
    }

    public async Task<bool> DeleteVideoAsync(string videoID)
    {
        ValidateParameters(videoID);

        var data = await DeleteAuthRequest($"{ClientAPI}/videos?id={videoID}");

        return data == null || !ApiHelper.CheckForError(data, string.Empty);
    }

    public async Task<bool> AddBlockedTermsAsync(string channelID, List<string> terms)
    {
        ValidateParameters(channelID);

        if (terms == null)
            return false;

        foreach (var term in terms)
        {
            var content = $"{{\"text\": {JsonConvert.ToString(term)}}}";
            var data = await PostAuthRequest($"{ClientAPI}/moderation/blocked_terms?broadcaster_id={channelID}&moderator_id={channelID}", content);
            if (data != null && ApiHelper.CheckForError(data, string.Empty))
                return false;
        }

        return true;
    }

    public async Task<bool> SetSlowModeAsync(string channelID, int waitTime)
    {
        ValidateParameters(channelID);

        var content = waitTime > 0
            ? $"{{\"slow_mode\": true,\"slow_mode_wait_time\": {waitTime}}}"
            : "{\"slow_mode\": false}";
        var data = await PatchAuthRequest($"{ClientAPI}/chat/settings?broadcaster_id={channelID}&moderator_id={channelID}", content);

        return data == null || !ApiHelper.CheckForError(data, string.Empty);
    }

    public async Task<StreamMarker> GetStreamMarkerAsync(string UserId, string Description)
    {
        var content = $"{{\"user_id\": \"{UserId}\"";
        if(!string.IsNullOrEmpty(Description))
            content += $",\"description\": {JsonConvert.ToString(Description)}";
        content += "}";

        var data = await PostAuthRequest($"{ClientAPI}/streams/markers", content);
        if (data == null || ApiHelper.CheckForError(data, string.Empty))
            return new StreamMarker();

        return data["data"][0].ToObject<StreamMarker>();
    }
    #endregion

    #region Extensions

    public async Task<ClipData> GetClipAsync(string ClipID)
    {
        ValidateParameters(ClipID);

        var data = await GetRequest($"/clips?id={ClipID}");
        if (data == null || ApiHelper.CheckForError(data, string.Empty))
            return new ClipData();

        return data["data"]?.FirstOrDefault()?.ToObject<ClipData>() ?? new ClipData();
    }


    #endregion
}
