/*
 * Wraps Twitch lookups for a channel's chatters, a user record by login, channel search results
 * and emotes. Each method builds a URL, passes it to GetManyAsync or SendAsync, and reshapes the
 * reply. The chat and emote hosts come from environment variables and fall back to fixed defaults.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Enums;
using Twitch.Common.Models.Api;
using Twitch.Common.Models;
using System.Security.Authentication;
using System.Net.Http;
using System.Net.Http.Headers;

public partial class TwitchApiClient
{
    /// <summary>
    /// Expression-bodied, so the variable is reread on every access and a changed value applies to
    /// the next call.
    /// </summary>
    private static string TmiUrl => Environment.GetEnvironmentVariable("TWITCH_TMI_URL") ?? "https://tmi.twitch.tv/";
    private static string TwitchEmotesUrl => Environment.GetEnvironmentVariable("TWITCHEMOTES_API_URL") ?? "https://api.twitchemotes.com/";
    public async Task<IEnumerable<TwitchUser>> GetViewersAasAsync(string channel)
    {
        // The host must end with a slash for this path to join cleanly; the default does.
        string url = $"{TmiUrl}group/user/{channel}/chatters";

        List<UserRecord> test = await GetManyAsync<UserRecord>(url, -1).ConfigureAwait(false);

        var ret = new List<TwitchUser>();

        foreach (UserRecord chatter in test)
        {
            var user = new TwitchUser();

            user.Id = chatter.Id;
            user.Name = chatter.Name;
            user.Display = chatter.Display;
            // Every chatter gets the Viewer role, whatever the record holds.
            user.Role = ViewerRole.Viewer;

            ret.Add(user);
        }

        return ret;
    }

    public async Task<PageSummary> GetChannelIdAsync(string channel)
    {
        string url = BaseUrl + $"users?login={channel}";

        List<PageSummary> result = await GetManyAsync<PageSummary>(url, -1).ConfigureAwait(false);

        // Zero or several matches both give null, so an ambiguous login is never resolved to the
        // first record.
        if (result.Count == 1)
        {
            return result[0];
        }
        else
        {
            return null;
        }
    }

    public async Task<StreamData> GetStreamInfoAsync(string channel)
    {
        string url = BaseUrl +
            $"search/channels?query={channel}";

        List<StreamData> result = await GetManyAsync<StreamData>(url, -1).ConfigureAwait(false);

        // Otherwise the first record is returned, in the order the response listed them.
        if (result.Count == 0) return null;

        return result[0];
    }

    public async Task<List<TwitchApiEmote>> GetEmotesAsync()
    {
        string url = TwitchEmotesUrl + "api/v4/channels/";

        var result = await SendAsync<ApiResponse<TwitchApiEmote>>(url).ConfigureAwait(false);

        // An empty Data list is swapped for a new empty list.
        if (result.Data.Count <= 0)
            return new List<TwitchApiEmote>();

        return result.Data;
    }
}
