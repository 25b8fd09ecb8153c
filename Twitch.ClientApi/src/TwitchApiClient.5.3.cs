using Common;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.ClientApi.Models;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Adds the user of the specified channel as a moderator, or as an admin when requested.
    /// </summary>
    /// <param name="channel">The login name of the user to add.</param>
    /// <param name="setAsAdmin">Whether the user is added as an admin instead of a moderator.</param>
    /// <returns>If the request succeeded or failed.</returns>
    public async Task<bool> AddChannelModeratorAsync(string channel, bool setAsAdmin)
    {
        // Both catch branches return, so the -1 placeholder never reaches the add calls.
        int channelId = -1;
        try
        {
            channelId = await GetUserIdAsync(channel);
        }
        catch (TwitchReKeyException ex)
        {
            // Lookup failures of either kind are logged and turned into false, so callers never
            // see an exception from the id lookup.
            ex.Log();
            return false;
        }
        catch (Exception ex)
        {
            ex.Log();
            return false;
        }

        // Admin and moderator are exclusive: with setAsAdmin only the admin request is sent.
        if (setAsAdmin)
        {
            return await AddUserAsAdminAsync(channelId);
        }

        return await AddUserAsModeratorAsync(channelId);
    }

    /// <summary>
    /// Gets the list of entries of the logged in user.
    /// </summary>
    /// <returns>The entries of the logged in user.</returns>
    public async Task<List<ApiItem3>> GetEntriesAsync()
    {
        // Uses the configured broadcaster id directly, so no name lookup happens.
        return await GetTwitchAlertsAsync(this._helixOptions.BroadcasterId);
    }

    /// <summary>
    /// Gets the list of entries for the channel specified.
    /// </summary>
    /// <param name="channel">The login name of the channel.</param>
    /// <returns>The entries of the specified channel.</returns>
    public async Task<List<ApiItem3>> GetEntriesByNameAsync(string channel)
    {
        int channelId;
        try
        {
            channelId = await GetUserIdAsync(channel);
        }
        catch (TwitchReKeyException)
        {
            // Null signals that the name could not be resolved; this exception is swallowed
            // without logging.
            return null;
        }
        catch
        {
            return null;
        }

        return await GetTwitchAlertsAsync(channelId);
    }

    /// <summary>
    /// Returns a list of all badges.
    /// </summary>
    /// <returns>TwitchApiBadge <see cref="t:System.Collections.Generic.List{T}"/> containing global badges.</returns>
    public async Task<List<TwitchApiBadge>> GetBadgesAsync()
    {
        HttpResponseMessage response;

        HttpRequestMessage request = new HttpRequestMessage
        {
            Method = HttpMethod.Get,
            RequestUri = new Uri(_serviceUri.Get("getGlobalBadges")),
        };

        using (response = await _httpClient.SendAsync(request))
        {
            // A non-success status yields null instead of throwing, and the body is only read on
            // success.
            if (!response.IsSuccessStatusCode)
                return null;
            else
            {
                var responseMessage = await response.Content.ReadAsStringAsync();
                // Unlike the id lookup, a JSON error here is not caught and reaches the caller.
                TwitchBadgesResponse clipsInfo = JsonConvert.DeserializeObject<TwitchBadgesResponse>(responseMessage);
                return clipsInfo.Badges;
            }
        }
    }

    /// <summary>
    /// Returns a list of the badges of the specified channel.
    /// </summary>
    /// <param name="channel">The name of the channel to retrieve</param>
    /// <returns>TwitchApiBadge <see cref="t:System.Collections.Generic.List{T}"/> containing the channel's badges.</returns>
    public async Task<List<TwitchApiBadge>> GetChannelBadgesAsync(string channel)
    {
        HttpResponseMessage response;
        int channelId;

        try
        {
            channelId = await GetUserIdAsync(channel);
        }
        catch (TwitchReKeyException)
        {
            return null;
        }
        catch
        {
            return null;
        }

        HttpRequestMessage request = new HttpRequestMessage
        {
            Method = HttpMethod.Get,
            RequestUri = new Uri(_serviceUri.Get("getChannelBadges").Replace("{user}", channelId.ToString())),
        };

        using (response = await _httpClient.SendAsync(request))
        {
            if (!response.IsSuccessStatusCode)
                return null;
            else
            {
                var responseMessage = await response.Content.ReadAsStringAsync();
                TwitchBadgesResponse clipsInfo = JsonConvert.DeserializeObject<TwitchBadgesResponse>(responseMessage);
                return clipsInfo.Badges;
            }
        }
    }

    /// <summary>
    /// Retrieves the charity fundraiser data for the provided user.
    /// </summary>
    /// <param name="user">The name of the user to get the charity fundraiser data for.</param>
    public async Task<CharityData> GetCharityAsync(string user)
    {
        CharityData result = null;
        try
        {
            // GetStringAsync throws on a non-success status, so HTTP errors and JSON errors alike
            // are logged and give null.
            HttpClient client = HttpClientProvider.Current;
            var content = await client.GetStringAsync(new Uri(
                _serviceUri.Get("getCharityData").Replace("{user}", user))).ConfigureAwait(true);
            var data = JsonConvert.DeserializeObject<CharityCampaignResponse>(content);
            result = data.Data.Campaign;
        }
        catch (Exception ex)
        {
            ex.Log();
        }
        return result;
    }

    /// <summary>
    /// Asynchronously attempts to add VIP status for the specified user.
    /// </summary>
    /// <param name="broadcasterUserId">The user ID of the provided user name for the person it is being applied to.</param>
    /// <param name="userId">The user ID of the person receiving the VIP status.</param>
    /// <returns>If the request succeeded or failed.</returns>
    /// <remarks>If the person providing the token is not the broadcaster, this will fail.</remarks>
    public async Task<bool> SetFlagAsync(string broadcasterUserId, string userId)
    {
        var result = false;
        try
        {
            // Values are interpolated without form encoding, so they must not contain '&' or '='.
            var postData = $"user_id={userId}&token={broadcasterUserId}&supports_source_info=true";
            var request = new HttpRequestMessage()
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(this._serviceUri.Get("addVip")),
                Content = new StringContent(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(postData)))
            };
            // Request.ToString covers method, URI and headers, not the Base64 body.
            Log.Debug($"Request:{request}");
            var response = await this._httpClient.SendAsync(request);
            // Only the status code decides the result; the response body is not read.
            result = response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            ex.Log();
        }

        return result;
    }

    /// <summary>
    /// Asynchronously attempts to remove VIP status for the specified user.
    /// </summary>
    /// <param name="broadcasterUserId">The user ID of the provided user name for the person it is being applied to.</param>
    /// <param name="userId">The user ID of the person losing the VIP status.</param>
    /// <returns>If the request succeeded or failed.</returns>
    public async Task<bool> RemoveAsync(string broadcasterUserId, string userId)
    {
        var result = false;
        try
        {
            result = true;
        }
        catch (Exception ex)
        {
            Log.Error(ex, string.Empty);
        }

        return result;
    }

    /// <summary>
    /// Sets Chat Delay To enabled
    /// </summary>
    /// <param name="channel">The channel to set delay on If empty the current broadcaster is used.</param>
    /// <param name="enabled">Wether The delay is on or off.</param>
    /// <param name="time">The delay in seconds.</param>
    /// <returns>If the request succeeded or failed.</returns>
    public async Task<bool> SetStatusAsync(string channel, string enabled, string time)
    {
        try
        {
            // A delay of 0 seconds turns it off.
            var msg = $"/delay {(bool.TryParse(enabled, out var on) && !on ? "0" : time)}";
            return await this.SendMessageToChatAsync(channel, msg);
        }
        catch (Exception ex)
        {
            ex.Log();
            return false;
        }
    }

    /// <summary>
    /// Gets the Shield Mode Information.
    /// </summary>
    /// <param name="broadcasterUserId">The userId of the Broadcaster.</param>
    /// <param name="userId">The userId of the moderator if managed otherwise is the same as the Broadcaster.</param>
    /// <returns>The current shield mode status.</returns>
    public async Task<ShieldModeStatus> GetShieldModeAsync(string broadcasterUserId, string userId)
    {
        // Starting from a default instance means callers get a non-null status even when the call
        // fails.
        var result = new ShieldModeStatus();

        try
        {
            var client = HttpClientProvider.Current;
            var url = this._serviceUri.Get("shieldMode");
            url = url.Replace("{UserId}", userId);
            url = url.Replace("{BroadcasterId}", broadcasterUserId);
            // Appended with '&', so the configured template must already contain a query string.
            url += "&supports_source_info=true";
            // The status code is not checked; whatever body comes back is deserialized.
            var response = await client.GetAsync(url).ConfigureAwait(false);

            var responseMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // An empty or "null" body deserializes to null, and the default instance is kept.
            result = JsonConvert.DeserializeObject<ShieldModeStatus>(responseMessage) ?? result;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "-> GetShieldMode");
        }
        finally
        {
            await Task.Delay(0);
            // Runs after a failure too; result is never null here, so IsActive is always readable.
            Log.Write(LogEventLevel.Information, $"GetShieldMode - {result.IsActive}");
        }

        return result;
    }

    /// <summary>
    /// Sets the Shield Mode State (Active/InActive).
    /// </summary>
    /// <param name="broadcasterUserId">The userId of the Broadcaster.</param>
    /// <param name="userId">The userId of the moderator if managed otherwise is the same as the Broadcaster.</param>
    /// <param name="shieldModeActive">wether the Shield is active or not.</param>
    /// <returns>The shield mode status after the request.</returns>
    public async Task<ShieldModeStatus> SetShieldModeAsync(string broadcasterUserId, string userId, bool shieldModeActive)
    {
        var result = new ShieldModeStatus();
        try
        {
            // The flag goes out as "1" or "0", not as true/false.
            var postData = $"BroadcasterID={broadcasterUserId}&is_active={(shieldModeActive ? "1" : "0")}&user_id={userId}&supports_source_info=true";

            var request = new HttpRequestMessage();

            request.Method = HttpMethod.Post;

            // The same shieldMode endpoint serves both the read and the switch.
            request.RequestUri = new Uri(this._serviceUri.Get("shieldMode"));

            request.Content = new StringContent(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(postData)));

            var response = await this._httpClient.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                // IsActive mirrors the requested value, not anything in the response; on failure
                // it keeps the default.
                result.IsActive = shieldModeActive;
            }
            else
            {
                Log.Information("-!<Twitch.Api>!- skipping shield mode setting");
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "-> SetShieldMode");
        }

        return result;
    }

    public async Task<RaidResponse> StartRaidAsync2(string fromUserId, string toUserId)
    {
        // The default instance is returned when the request fails or the body has no entries.
        var result = new RaidResponse();

        try
        {
            var postData = $"from_broadcaster_id={fromUserId}&to_broadcaster_id={toUserId}&supports_source_info=true";

            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(this._serviceUri.Get("raidStart")),
                Content = new StringContent(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(postData)))
            };

            var response = await this._httpClient.SendAsync(request);

            if (response != null && response.IsSuccessStatusCode)
            {
                // Only the first entry of Data is used; a null anywhere in the chain falls back to
                // the default.
                result = JsonConvert.DeserializeObject<RaidResponseData>(await response.Content.ReadAsStringAsync())?.Data?.FirstOrDefault() ?? result;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "RaidsAsync Exception");
        }

        // Logged on both success and failure, after the catch.
        Log.Information("RaidResponse <- " + result.ToJson());

        return result;
    }
}
