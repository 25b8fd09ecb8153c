#region

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

#endregion

public partial class TwitchApiClient
{
    /// <summary>
    ///     Updates a channel points reward with the settings of the given reward.
    /// </summary>
    /// <param name="channel">The reward holding the settings to send.</param>
    /// <param name="pathSuffix">The part of the request path that follows the rewards endpoint.</param>
    /// <returns>
    ///     A task containing the updated reward, or null when the reward is missing or the response holds no single reward.
    /// </returns>
    public async Task<ApiResponse3?> UpdateCustomReward(ApiResponse3? channel, string pathSuffix)
    {
        // A null reward returns null without making a request.
        if (channel == null) return null;

        // The suffix is appended as given, so it must carry its own separator or query string.
        string requestUrl = BaseUrl + "channel_points/custom_rewards" + pathSuffix;

        var body = new JObject();
        body["title"] = channel.Title;
        body["prompt"] = channel.Prompt;
        body["cost"] = channel.Cost;
        body["background_color"] = channel.BackgroundColor;
        body["is_enabled"] = channel.Enabled;
        body["is_user_input_required"] = channel.IsUserInputRequired;
        body["should_redemptions_skip_request_queue"] = channel.ShouldSkipRequestQueue;

        // Limit, cooldown and pause fields are only written when enabled, so a disabled or null
        // setting leaves them out of the body instead of sending false.
        if (channel.MaxPerStreamSetting != null && channel.MaxPerStreamSetting.IsEnabled)
        {
            body["is_max_per_stream_enabled"] = true;
            body["max_per_stream"] = channel.MaxPerStreamSetting.MaxPerStream;
        }

        if (channel.MaxPerUserPerStreamSetting != null && channel.MaxPerUserPerStreamSetting.IsEnabled)
        {
            body["is_max_per_user_per_stream_enabled"] = true;
            body["max_per_user_per_stream"] = channel.MaxPerUserPerStreamSetting.MaxPerUserPerStream;
        }

        if (channel.GlobalCooldownSetting != null && channel.GlobalCooldownSetting.IsEnabled)
        {
            body["is_global_cooldown_enabled"] = true;
            body["global_cooldown_seconds"] = channel.GlobalCooldownSetting.GlobalCooldownSeconds;
        }

        // A reward that is not paused sends no is_paused field at all; only true is ever written.
        if (channel.IsPaused) body["is_paused"] = true;

        var response = await MakeRequestAsync<ApiResponse<ApiResponse3>>(requestUrl, body).ConfigureAwait(false);
        // Anything other than exactly one reward, including an empty list or several, is reported
        // as null rather than picking one.
        return response.Data.Count == 1 ? response.Data[0] : null;
    }

    /// <summary>
    ///     Create a marker for the owner of the channel when broadcasting that they are streaming.
    /// </summary>
    /// <param name="channelName">The name of the channel to create a stream marker.</param>
    /// <param name="secondPart">An optional description for the stream marker.</param>
    /// <returns>
    ///     A task containing a boolean value, returning true should the call succeed.
    /// </returns>
    public async Task<bool> CreateStreamMarker(string channelName, string? secondPart = null)
    {
        string requestUrl = BaseUrl + "streams/markers";

        var body = new JObject();
        body["user_id"] = channelName;

        // Both null and empty descriptions are left out of the body, so the marker is created
        // without one.
        if (!string.IsNullOrEmpty(secondPart)) body.Add("description", secondPart);

        return await PostAsync(requestUrl, body).ConfigureAwait(false);
    }

    /// <summary>
    ///     Gets the latest stream marker for a channel.
    /// </summary>
    /// <param name="login">The channel name to retrieve the latest stream marker from.</param>
    /// <param name="videoId">An optional video to retrieve the marker from.</param>
    /// <returns>
    ///     A task containing the most recent stream marker, or null when none is found or the request fails.
    /// </returns>
    public async Task<StreamMarker?> GetLatestStreamVideo(string? login = null, string? videoId = null)
    {
        try
        {
            // A video given is asked for instead of the user (the service takes one of the two); else a
            // null login is sent as an empty user_id rather than leaving the field out.
            var requestUrl = BaseUrl + "streams/markers?" + (string.IsNullOrEmpty(videoId) ? "user_id=" + (login ?? "") : "video_id=" + videoId);

            // A TwitchApiError from this call is caught below and turned into null, so callers
            // cannot tell a failed request from an empty list.
            var list = await GetAsync<JObject>(requestUrl).ConfigureAwait(false);
            // Only the first marker of the first video in the response is returned; none gives null.
            return list["data"]?.FirstOrDefault()?["videos"]?.FirstOrDefault()?["markers"]?.FirstOrDefault()?.ToObject<StreamMarker>();
        }
        catch (TwitchApiError)
        {
            return null;
        }
    }

    /// <summary>
    ///     Checks a user against the service.
    /// </summary>
    /// <param name="login">The login name of the user to check.</param>
    /// <returns>
    ///     A task containing the result of the check.
    /// </returns>
    public async Task<bool> CheckExists(string login)
    {
        // The service answers an unknown login with an empty list, not an error status.
        return await GetUserByLoginAsync(login).ConfigureAwait(false) != null;
    }
}
