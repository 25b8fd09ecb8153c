using System.Threading.Tasks;
#region using directives

using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

#endregion

/// <summary>
/// Client for the Twitch API
/// </summary>
public partial class TwitchApiClient
{
    #region Poll
    /// <summary>
    /// Create a new poll. This operation requires poll:manage scope.
    /// </summary>
    /// <param name="title"> Title of the poll.</param>
    /// <param name="choices">The choices for this poll.</param>
    /// <param name="mode">The poll mode.</param>
    /// <returns></returns>
    public async Task<Poll> CreatePoll(string title, string choices, ArchiveState mode)
    {
        var request = CreatePostRequest($"polls");
        request.Content = SetContent(new
        {
            title = title,
            choices = choices,
            duration = (int) mode
        });

        // Item2 holds the parsed body and is returned as is. It is not checked here, so callers
        // should expect it to be null when the request fails.
        var response = await SendRequest<Poll>(request);
        return response.Item2;
    }
    #endregion

    #region Prediction
    /// <summary>
    /// Gets the predictions of a channel.
    /// </summary>
    /// <param name="channelId">The ID of the channel.</param>
    /// <returns></returns>
    public async Task<List<Prediction>> GetPredictions(string channelId)
    {
        var request = CreateGetRequest($"predictions");
        var parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("broadcaster_id", channelId));
        request.RequestUri = SetUriParameters(request.RequestUri, parameters);

        // The result is passed straight through, so a failed request returns whatever SendRequest
        // places in Item2 rather than an empty list.
        var response = await SendRequest<List<Prediction>>(request);
        return response.Item2;
    }

    /// <summary>
    /// Gets a single prediction of a channel.
    /// </summary>
    /// <param name="channelId">The ID of the channel.</param>
    /// <param name="predictionId">The ID of the prediction.</param>
    /// <returns></returns>
    public async Task<Prediction> GetPrediction(string channelId, string predictionId)
    {
        var request = CreateGetRequest($"predictions");
        var parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("broadcaster_id", channelId));
        parameters.Add(new KeyValuePair<string, string>("id", predictionId));
        request.RequestUri = SetUriParameters(request.RequestUri, parameters);

        // GetPrediction calls the same endpoint as GetPredictions but adds the id and parses the
        // body as a single Prediction.
        var response = await SendRequest<Prediction>(request);
        return response.Item2;
    }

    /// <summary>
    /// Creates a new prediction in the specified channel.
    /// </summary>
    /// <param name="channelId">The ID of the channel.</param>
    /// <param name="title">The title of the prediction.</param>
    /// <param name="outcomes">The possible outcomes.</param>
    /// <param name="predictionWindow">The time in seconds during which viewers can make predictions.</param>
    /// <returns></returns>
    public async Task<Prediction> CreatePrediction(string channelId, string title, List<string> outcomes, int predictionWindow)
    {
        var request = CreatePostRequest($"predictions");
        request.Content = SetContent(new
        {
            broadcaster_id = channelId,
            title = title,
            outcomes = outcomes.Select(outcome => new { title = outcome }).ToArray(),
            prediction_window = predictionWindow
        });

        var response = await SendRequest<Prediction>(request);
        return response.Item2;
    }

    /// <summary>
    /// Terminate an active prediction. This operation requires channel:manage:predictions scope.
    /// </summary>
    /// <param name="channelId">The ID of the channel that triggered the event.</param>
    /// <param name="predictionId">an ID that identifies the prediction to terminate.</param>
    /// <param name="predictionEndType">The type of update to make to the prediction.</param>
    /// <param name="winningOutcomeId">The ID of the winning outcome, if any.</param>
    /// <returns></returns>
    public async Task<Prediction> EndPrediction(string channelId, Guid predictionId, PredictionEndType predictionEndType, Guid? winningOutcomeId = null)
    {
        var request = CreatePatchRequest($"predictions");
        // The id is sent as the Guid's string form, and status is the enum member's name, so
        // renaming a PredictionEndType member changes the value sent.
        request.Content = SetContent(new
        {
            broadcaster_id = channelId,
            id = predictionId.ToString(), 
            status = $"{predictionEndType}",
            winning_outcome_id = (winningOutcomeId == null ? "" : winningOutcomeId.ToString())
        });

        // The response code in Item1 is ignored; only the parsed prediction is returned.
        var response = await SendRequest<Prediction>(request);
        return response.Item2;
    }
    #endregion

    #region Clips
    /// <summary>
    /// Gets a list of clips of a specified channel.
    /// </summary>
    /// <param name="channelId">The channel to retreive clips for</param>
    /// <param name="cursor">The maximum number of clips to return.</param>
    /// <param name="startDated">The start of the date range.</param>
    /// <param name="endDate">The end of the date range.</param>
    /// <returns></returns>
    public async Task<List<ClipData>> GetClips(string channelId, int cursor = -1, DateTime startDated = default, DateTime endDate = default)
    {
        var request = CreateGetRequest($"clips/featured");
        var parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("broadcaster_Id", channelId));

        // -1 is the marker for "not given" and leaves "first" out of the query; any other value,
        // including 0 or a negative number, is sent as it is.
        if (cursor != -1)
            parameters.Add(new KeyValuePair<string, string>("first", cursor.ToString()));

        // default(DateTime) equals DateTime.MinValue, so passing MinValue leaves the start date
        // out, the same as not passing it.
        if (startDated != default)
        {
            // The date is sent as a full UTC timestamp in invariant culture, so the text sent does
            // not depend on the machine's settings.
            var startDatesStr = startDated.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
            parameters.Add(new KeyValuePair<string, string>("startedAt", startDatesStr));
        }

        if (endDate != default)
        {
            var endDatesStr = endDate.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
            parameters.Add(new KeyValuePair<string, string>("endedAt", endDatesStr));
        }

        request.RequestUri = SetUriParameters(request.RequestUri, parameters);
        var response = await SendRequest<List<ClipData>>(request);
        return response.Item2;
    }

    /// <summary>
    /// Gets a list of clips of a specified channel and game.
    /// </summary>
    /// <param name="channelId">The channel to retreive clips for</param>
    /// <param name="gameId">The game to retreive clips for</param>
    /// <param name="cursor">The maximum number of clips to return.</param>
    /// <param name="startDated">The start of the date range.</param>
    /// <param name="endDate">The end of the date range.</param>
    /// <returns></returns>
    public async Task<List<ClipData>> GetClipsForGame(string channelId, string gameId, int cursor = -1, DateTime startDated = default, DateTime endDate = default)
    {
        var request = CreateGetRequest($"clips/featured");
        var parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("broadcaster_Id", channelId));
        parameters.Add(new KeyValuePair<string, string>("game_id", gameId));

        // Same sentinel rule as in GetClips: -1 leaves "first" out.
        if (cursor != -1)
            parameters.Add(new KeyValuePair<string, string>("first", cursor.ToString()));

        if (startDated != default)
        {
            var startDatesStr = startDated.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
            parameters.Add(new KeyValuePair<string, string>("startedAt", startDatesStr));
        }

        if (endDate != default)
        {
            var endDatesStr = endDate.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
            parameters.Add(new KeyValuePair<string, string>("endedAt", endDatesStr));
        }

        request.RequestUri = SetUriParameters(request.RequestUri, parameters);
        var response = await SendRequest<List<ClipData>>(request);
        return response.Item2;
    }
    #endregion

    #region Games
    /// <summary>
    /// Gets information about a supplied game such as the ID, name, etc.
    /// </summary>
    /// <param name="authToken">The OAuth token with user:read:broadcast scope</param>
    /// <param name="gameId">Game ID</param>
    /// <returns></returns>
    public async Task<GameInfo> GetGameInfo(string authToken, string gameId)
    {
        // This call takes its own token and sets it on the request; the other calls leave
        // Authorization as CreateGetRequest set it.
        var request = CreateGetRequest($"games");
        request.Headers.Authorization = SetAuthorization(authToken);
        var parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("id", gameId));

        request.RequestUri = SetUriParameters(request.RequestUri, parameters);
        var response = await SendRequest<GameInfo>(request);
        return response.Item2;
    }
    #endregion

    #region Users
    /// <summary>
    /// Checks whether a user is a moderator of the specified channel.
    /// </summary>
    /// <param name="channelId">The ID of the channel.</param>
    /// <param name="userId">The ID of the user.</param>
    /// <returns></returns>
    public async Task<bool> IsModerator(string channelId, string userId)
    {
        var request = CreateGetRequest($"moderation/moderators");
        var parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("broadcaster_id", channelId));
        parameters.Add(new KeyValuePair<string, string>("user_id", userId));
        request.RequestUri = SetUriParameters(request.RequestUri, parameters);

        var response = await SendRequest<List<JObject>>(request);
        // A failed request and an empty result both give false, so the caller cannot tell "not a
        // moderator" from an error.
        return response.Item2 != null && response.Item2.Count > 0;
    }

    /// <summary>
    /// Checks whether a user follows the specified channel.
    /// </summary>
    /// <param name="userId">The ID of the user.</param>
    /// <param name="channelId">The ID of the channel.</param>
    /// <returns></returns>
    public async Task<bool> IsFollowing(string userId, string channelId)
    {
        var request = CreateGetRequest($"channels/followers");
        var parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("broadcaster_id", channelId));
        parameters.Add(new KeyValuePair<string, string>("user_id", userId));
        request.RequestUri = SetUriParameters(request.RequestUri, parameters);

        var response = await SendRequest<List<JObject>>(request);
        // Same rule as in IsModerator: a null or empty list gives false, whether the user does not
        // follow or the request failed.
        return response.Item2 != null && response.Item2.Count > 0;
    }

    /// <summary>
    /// Checks whether the specified channel is live.
    /// </summary>
    /// <param name="channelName">The login name of the channel.</param>
    /// <returns></returns>
    public async Task<bool> CheckChannelLive(string channelName)
    {
        var request = CreateGetRequest($"streams");
        var parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("user_login", channelName));
        request.RequestUri = SetUriParameters(request.RequestUri, parameters);

        var response = await SendRequest<List<JObject>>(request);
        // A channel counts as live only when at least one stream entry comes back. A null or empty
        // result gives false.
        return response.Item2 != null && response.Item2.Count > 0;
    }
    #endregion

    #region Videos
    /// <summary>
    /// Deletes the specified videos.
    /// </summary>
    /// <param name="token">The authentication token.</param>
    /// <param name="videoIds">The IDs of the videos to delete.</param>
    /// <returns></returns>
    public async Task<bool> DeleteVideos(string token, List<string> videoIds)
    {
        var request = CreateDeleteRequest($"videos");
        var parameterList = new List<KeyValuePair<string, string>>();
        // Each video adds its own "id" pair, so the key repeats, once per video. An empty list
        // sends the request with no id at all.
        foreach (var videoId in videoIds)
        {
            parameterList.Add(new KeyValuePair<string, string>("id", videoId));
        }

        request.RequestUri = SetUriParameters(request.RequestUri, parameterList);
        // This token is set on this request only, so other calls are not affected by it.
        request.Headers.Authorization = SetAuthorization(token);
        // The body is parsed as ClipData only to test whether it is null; its contents are not
        // used.
        var response = await SendRequest<ClipData>(request);
        // Only an OK response code with a parsed body counts as success; any other code, or an OK
        // with no body, returns false.
        if (response.Item1 == Twitch.Common.Models.TwitchResponseCode.OK && response.Item2 != null)
            return true;

        return false;
    }
    #endregion

    #region StreamMarkers
    /// <summary>
    /// Creates a stream marker in a given channel.
    /// </summary>
    /// <param name="channelId">The ID of the channel.</param>
    /// <param name="description">The description of the marker.</param>
    /// <returns></returns>
    public async Task<StreamMarker> CreateStreamMarker(string channelId, string description)
    {
        var request = CreatePostRequest($"streams/markers");
        request.Content = SetContent(new
        {
            user_id = channelId,
            description = description
        });

        var response = await SendRequest<StreamMarker>(request);
        return response.Item2;
    }
    #endregion

    #region Clips
    /// <summary>
    /// Gets a clip by its ID.
    /// </summary>
    /// <param name="clipId">Clip ID</param>
    /// <returns></returns>
    public async Task<ClipData> GetClipById(string clipId)
    {                
        var request = CreateGetRequest($"clips");
        var parameters = new List<KeyValuePair<string, string>>();
        // The result is parsed as a single ClipData, not a list.
        parameters.Add(new KeyValuePair<string, string>("id", clipId));

        request.RequestUri = SetUriParameters(request.RequestUri, parameters);
        var response = await SendRequest<ClipData>(request);
        return response.Item2;
    }
    #endregion

    #region Users
    /// <summary>
    /// Checks whether a user with the given name and ID exists.
    /// </summary>
    /// <param name="name">The login name of the user.</param>
    /// <param name="id">The ID of the user.</param>
    /// <returns></returns>
    public async Task<bool> UserExists(string name, int id)
    {
        var request = CreateGetRequest($"users");
        var parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("login", name));
        parameters.Add(new KeyValuePair<string, string>("id", id.ToString()));
        request.RequestUri = SetUriParameters(request.RequestUri, parameters);

        var response = await SendRequest<List<JObject>>(request);
        // Both login and id are sent in one query; true means at least one user came back, and a
        // failed request also gives false.
        return response.Item2 != null && response.Item2.Count > 0;
    }
    #endregion

    #region Teams
    /// <summary>
    /// Gets information about the specified team.
    /// </summary>
    /// <param name="teamName">The name of the team.</param>
    /// <returns></returns>
    public async Task<List<TeamInfo>> GetTeams(string teamName)
    {
        var request = CreateGetRequest($"teams");
        var parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("name", teamName));
        request.RequestUri = SetUriParameters(request.RequestUri, parameters);

        // Item2 is returned unchanged, so the caller gets whatever SendRequest produced, including
        // null.
        var response = await SendRequest<List<TeamInfo>>(request);
        return response.Item2;
    }
    #endregion
}
