using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using Twitch.Common.Http;
using Twitch.Common.Http.Extensions;
using Twitch.Common.Models.Api;
using Twitch.ClientApi;
using Twitch.ClientApi.Extensions;
using Twitch.ClientApi.Models;

/// <summary>
/// A class that processes calls to the Twitch API.
/// </summary>
public partial class TwitchApiClient
{
    private static string BadgesUrl => Environment.GetEnvironmentVariable("TWITCH_BADGES_URL") ?? "https://badges.twitch.tv/";

    /// <summary>
    /// Returns a list of global badges.
    /// </summary>
    /// <returns>Returns a list of <see cref="TwitchApiBadge"/>.</returns>
    public async Task<List<TwitchApiBadge>> GetBadgesAsync() {

        // Called without a token argument, unlike the channel and moderation calls that pass the
        // settings token.
        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Get, BadgesUrl + "v1/badges/global/display?language=en");
        Stream json = await response.Content.ReadAsGZipStreamAsync();

        return DeserializeApiResponse<TwitchApiDisplayBadgeResponse>(json).Convert();
    }

    /// <summary>
    /// Returns a list of channel specific badges.
    /// </summary>
    /// <param name="channelId"></param>
    /// <returns>Returns a list of <see cref="TwitchApiBadge"/>.</returns>
    public async Task<List<TwitchApiBadge>> GetChannelBadgesAsync(string channelId) {
        string url = string.Concat(BadgesUrl + "v1/badges/channels/", channelId, "/display?language=en");
        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Get, url);
        Stream json = await response.Content.ReadAsGZipStreamAsync();

        // The channelId overload of Convert is used here, unlike the global list.
        return DeserializeApiResponse<TwitchApiDisplayBadgeResponse>(json).Convert(channelId);            
    }

    /// <summary>
    /// Updates channel information.
    /// </summary>
    /// <param name="broadcasterId">The ID of the channel to update.</param>
    /// <param name="title">The title of the stream.</param>
    /// <param name="gameId">The ID of the game being played.</param>
    /// <param name="language">The broadcaster's preferred language.</param>
    /// <returns>Returns boolean if success.</returns>
    public async Task<bool> SetChannelInfoAsync(string broadcasterId, string title, string gameId, string language = null)
    {
        string url = BaseUrl + "channels?broadcaster_id=" + broadcasterId;

        Dictionary<string, string> content = new Dictionary<string, string>();
        content.Add("title", title);
        content.Add("game_id", gameId);
        // broadcaster_language is left out of the body when null rather than sent empty. Title and
        // game_id are always added, even when null.
        if (language != null)
            content.Add("broadcaster_language", language);

        // This body goes through ToStringContent, while chat settings are sent as form-encoded
        // content.
        HttpResponseMessage response = await SendRequestAsync(new HttpMethod("PATCH"), url, content.ToStringContent(), ClientApiSettingsProvider.Settings.ApiToken);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Gets the charity campaign.
    /// </summary>
    /// <param name="channelId">The ID of the broadcaster that's running the campaign.</param>
    /// <returns></returns>
    public async Task<CharityData> GetCharityAsync(string channelId) {
        string url = BaseUrl + "charity/campaigns?broadcaster_id=" + channelId;

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Get, url, ClientApiSettingsProvider.Settings.ApiToken);
        Stream json = await response.Content.ReadAsGZipStreamAsync();

        return DeserializeApiResponse<TwitchApiCharityDataResponse>(json).Convert();
    }

    /// <summary>
    /// Checks if you are following a specific channel.
    /// </summary>
    /// <param name="userId">The users ID to check.</param>
    /// <param name="channelId">The channel to check if the user is following.</param>
    /// <returns>Returns boolean if success.</returns>
    public async Task<bool> IsFollowingAsync(string userId, string channelId) {
        string defaultUrl = BaseUrl + "users/follows?from_id=";
        // Both IDs go into the query, so a non-empty data array means this one follow exists. A
        // null ID is concatenated as an empty string rather than throwing.
        string standardQuery = defaultUrl + userId + "&to_id=" + channelId;

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Get, standardQuery);
        // The body is parsed whatever the status code is. If it has no "data" property, the cast
        // yields null and the result is false. If "data" is not an array, the cast itself throws.
        JArray array = (JArray)JObject.Parse(await response.GetJsonString())["data"];

        return (array != null && array.Count > 0) ? true : false;
    }

    /// <summary>
    /// Checks if a user is a moderator of a channel.
    /// </summary>
    /// <param name="broadcasterId">The ID of the channel.</param>
    /// <param name="userId">The ID of the user to check.</param>
    /// <returns>Returns boolean if the user is a moderator.</returns>
    public async Task<bool> CheckModeratorAsync(string broadcasterId, string userId)
    {
        string url = BaseUrl + "moderation/moderators?broadcaster_id=" + broadcasterId;
        // The user_id filter narrows the list to this one user, so any entry in data means that
        // user moderates the channel.
        url += "&user_id=" + userId;

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Get, url, ClientApiSettingsProvider.Settings.ApiToken);
        JArray array = (JArray)JObject.Parse(await response.GetJsonString())["data"];

        return (array.Count > 0) ? true : false;
    }

    /// <summary>
    /// Sends an announcement to the specified channel.
    /// </summary>
    /// <param name="channelId">The channel to send an announcement to.</param>
    /// <param name="announcement">The message to announce. A message can have a maximum of 500characters.</param>
    /// <param name="color">The color used to highlight the announcement. Specify one of the following values.<br></br><list type="bullet"><item><description>blue</description></item><item><description>green</description></item><item><description>orange</description></item><item><description>purple</description></item></list></param>
    /// <returns>Returns boolean if success.</returns>
    /// <exception cref="ArgumentException">Exception is thrown if any of the required parameters are null.</exception>
    public async Task<bool> SendChatAnnouncementAsync(string channelId, string announcement, string color) {
        // Only channelId and announcement are checked. Color is passed on as given, null included.
        if (channelId is null || announcement is null)
            throw new ArgumentException();

        string url = BaseUrl + "chat/announcements?broadcaster_id=" + channelId;
        // The broadcaster is passed as its own moderator, so the announcement is made as the
        // channel owner, not as another moderator.
        url += "&moderator_id=" + channelId;

        var content = new {
            message = announcement,
            color = color,
        };

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Post, url, content, ClientApiSettingsProvider.Settings.ApiToken);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Checks shield mode status.
    /// </summary>
    /// <param name="broadcasterId">The ID of the broadcaster.</param>
    /// <param name="moderatorId">The ID of the broadcaster, or one of the broadcaster’s moderators.</param>
    /// <returns>Returns a <see cref="ShieldModeStatus"/>.</returns>
    public async Task<ShieldModeStatus> GetShieldModeAsync(string broadcasterId, string moderatorId)
    {
        string url = BaseUrl + "moderation/shield_mode?broadcaster_id=" + broadcasterId;
        url += "&moderator_id=" + moderatorId;

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Get, url, ClientApiSettingsProvider.Settings.ApiToken);
        Stream json = await response.Content.ReadAsGZipStreamAsync();

        return DeserializeApiResponse<TwitchApiShieldModeStatusResponse>(json).Convert();
    }

    /// <summary>
    /// Enables a chat setting.
    /// </summary>
    /// <param name="broadcasterId">The ID of the channel to update.</param>
    /// <param name="setting">The name of the chat setting to enable.</param>
    /// <returns>Returns boolean if success.</returns>
    public async Task<bool> SetChatSettingAsync(string broadcasterId, string setting)
    {
        string url = BaseUrl + "chat/settings?broadcaster_id=" + broadcasterId;
        // As with announcements, the broadcaster doubles as moderator_id.
        url += "&moderator_id=" + broadcasterId;

        Dictionary<string, string> content = new Dictionary<string, string>();
        // The setting is always sent as true, so this method can only switch a setting on. A null
        // setting name makes Add throw ArgumentNullException.
        content.Add(setting, CommonHttpConstants.BOOLEAN_TRUE);

        HttpResponseMessage response = await SendRequestAsync(new HttpMethod("PATCH"), url, content.ToFormUrlEncodedContent(), ClientApiSettingsProvider.Settings.ApiToken);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Updates shield mode status.
    /// </summary>
    /// <param name="broadcasterId">The ID of the broadcaster.</param>
    /// <param name="moderatorId">The ID of the broadcaster, or one of the broadcaster’s moderators.</param>
    /// <param name="enabled">If true then shield mode is activated.</param>
    /// <returns>Returns a <see cref="ShieldModeStatus"/>.</returns>
    public async Task<ShieldModeStatus> UpdateShieldModeAsync(string broadcasterId, string moderatorId, bool enabled)
    {
        string url = BaseUrl + "moderation/shield_mode?broadcaster_id=" + broadcasterId;
        url += "&moderator_id=" + moderatorId;

        var content = new {
            is_active = enabled
        };

        // Same URL as GetShieldModeAsync, but sent as PUT with is_active. The returned status is
        // read from the response body.
        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Put, url, content, ClientApiSettingsProvider.Settings.ApiToken);
        Stream json = await response.Content.ReadAsGZipStreamAsync();

        return DeserializeApiResponse<TwitchApiShieldModeStatusResponse>(json).Convert();
    }

    /// <summary>
    /// Starts a raid.
    /// </summary>
    /// <param name="channelId">The requested channelId.</param>
    /// <param name="token">The access token to use.</param>
    /// <returns>Returns a <see cref="RaidResponse"/>.</returns>
    /// <exception cref="ArgumentException">Exception is thrown if any of the required parameters are null.</exception>
    public async Task<RaidResponse> StartRaidAsync(string channelId, string token) {
        if (channelId is null || token is null)
            throw new ArgumentException();

        // The raiding broadcaster is the token's own user, which users answers with when given no
        // filter. The caller's token is used here instead of the settings token.
        HttpResponseMessage user = await SendRequestAsync(HttpMethod.Get, BaseUrl + "users", token);
        string fromId = (string)JObject.Parse(await user.GetJsonString())["data"]?[0]?["id"];
        string url = BaseUrl + "raids?from_broadcaster_id=" + fromId + "&to_broadcaster_id=" + channelId;

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Post, url, token);
        Stream body = await response.Content.ReadAsGZipStreamAsync();

        return DeserializeApiResponse<TwitchApiRaidResponse>(body).Convert();
    }

    /// <summary>
    /// Cancels a raid.
    /// </summary>
    /// <param name="broadcasterId">The channel id who is currently raiding.</param>
    /// <param name="token">The access token to use.</param>
    /// <returns>Returns a <see cref="RaidResponse"/>.</returns>
    /// <exception cref="ArgumentException">Exception is thrown if any of the required parameters are null.</exception>
    public async Task<RaidResponse> CancelRaidAsync(string broadcasterId, string token) {
        if (broadcasterId is null || token is null)
            throw new ArgumentException();

        // Here the query names the raiding broadcaster, whereas StartRaidAsync names the target.
        string url = BaseUrl + "raids?broadcaster_id=" + broadcasterId;

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Delete, url, token);
        Stream body = await response.Content.ReadAsGZipStreamAsync();

        return DeserializeApiResponse<TwitchApiRaidResponse>(body).Convert();
    }

    /// <summary>
    /// Checks if the channel has banned users.
    /// </summary>
    /// <param name="channelId">The ID of the channel to check.</param>
    /// <returns>Returns boolean if any ban was found.</returns>
    public async Task<bool> CheckBanStatusAsync(string channelId)
    {
        string url = BaseUrl + "moderation/banned?broadcaster_id=" + channelId;

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Get, url, ClientApiSettingsProvider.Settings.ApiToken);
        JArray array = (JArray)JObject.Parse(await response.GetJsonString())["data"];

        // No user filter is sent. The result is true when data holds at least one banned user of
        // the channel; it does not check a single user.
        return (array.Count > 0) ? true : false;
    }

    /// <summary>
    /// Gets the enabled eventsub subscriptions.
    /// </summary>
    /// <returns>Returns a <see cref="EventSubResponse"/>.</returns>
    public async Task<EventSubResponse> GetEventSubStatusAsync()
    {
        // The status=enabled query limits results to enabled subscriptions.
        // GetEventSubSubscriptionsAsync sends the same path without it.
        var uriBuilder = new UriBuilder(BaseUrl + "eventsub/subscriptions") {
            Query = "status=enabled"
        };

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Get, uriBuilder.Uri.ToString());
        // The eventsub calls read the body with ReadAsStreamAsync, not the GZip reader used by the
        // other endpoints.
        Stream content = await response.Content.ReadAsStreamAsync();

        return DeserializeApiResponse<TwitchApiEventSubSubscriptionResponse>(content).Convert();
    }

    /// <summary>
    /// Lists subscriptions of every status, since no status filter is added to the query.
    /// </summary>
    public async Task<EventSubResponse> GetEventSubSubscriptionsAsync()
    {
        var uriBuilder = new UriBuilder(BaseUrl + "eventsub/subscriptions") {
        };

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Get, uriBuilder.Uri.ToString());
        Stream content = await response.Content.ReadAsStreamAsync();

        return DeserializeApiResponse<TwitchApiEventSubSubscriptionResponse>(content).Convert();
    }

    /// <summary>
    /// Deletes an eventsub subscription.
    /// </summary>
    /// <param name="subscriptionId">The ID of the subscription to delete.</param>
    /// <returns>Returns boolean if success.</returns>
    public async Task<bool> DeleteEventSubSubscriptionAsync(string subscriptionId)
    {
        var uriBuilder = new UriBuilder(BaseUrl + "eventsub/subscriptions") {
            Query = "id=" + Uri.EscapeDataString(subscriptionId ?? string.Empty)
        };

        HttpResponseMessage response = await SendRequestAsync(HttpMethod.Delete, uriBuilder.Uri.ToString());

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Creates an eventsub subscription.
    /// </summary>
    /// <param name="type">The type of subscription to create.</param>
    /// <param name="version">The version of the subscription type.</param>
    /// <param name="condition">The conditions of the subscription.</param>
    /// <param name="sessionId">The ID of the websocket session that receives the events.</param>
    /// <returns>Returns a <see cref="EventSubResponse"/>.</returns>
    public async Task<EventSubResponse> CreateEventSubSubscriptionAsync(string type, string version, Dictionary<string, string> condition, string sessionId)
    {
        var uriBuilder = new UriBuilder(BaseUrl + "eventsub/subscriptions") {
        };

        // The transport is fixed to websocket, so events go to the session named by sessionId. The
        // condition dictionary is sent as the caller built it.
        var content = new {
            type = type,
            version = version,
            condition = condition,
            transport = new {
                method = "websocket",
                session_id = sessionId
            }
        };

        var response = await SendRequestAsync(HttpMethod.Post, uriBuilder.Uri.ToString(), content);
        Stream body = await response.Content.ReadAsStreamAsync();

        return DeserializeApiResponse<TwitchApiEventSubSubscriptionResponse>(body).Convert();
    }
}
