/*
 * Wraps the client's cached-page and JSON fetch helpers to load pages by prefixed key, list
 * followed games, and read a channel's chat emotes and badges.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<CachedPage> LoadPageAsync(string url)
    {
        // LoadUrlAsync differs only in the literal prefix prepended before the lookup in
        // GetCachedPageAsync.
        var page = await this.GetCachedPageAsync("{page-prefix}" + url).ConfigureAwait(false);
        return page;
    }

    public async Task<CachedPage> LoadUrlAsync(string url)
    {
        var page = await this.GetCachedPageAsync("{url-prefix}" + url).ConfigureAwait(false);
        return page;
    }

    public async Task<List<GameInfo>> GetNewGamesAsync(List<GameInfo> oldList)
    {
        var url = "channels/cyvenix/follows";
        var games = await this.GetListAsync<GameInfo>(url, -1).ConfigureAwait(false);

        // With no previous list, every fetched game counts as new.
        if (oldList == null)
        {
            return games;
        }
        // Except yields the distinct items of games that are absent from oldList, so duplicates
        // within the fetched list also collapse to one.
        return games.Except(oldList).ToList();
    }

    public async Task<List<TwitchApiEmote>> GetChannelEmotesAsync(string channelName)
    {
        var root = await this.GetAsync<ApiResponse<TwitchApiEmote>>($"chat/{channelName}/emoticons").ConfigureAwait(false);

        // Copies the response data into a fresh list for the caller.
        return new List<TwitchApiEmote>(root.data);
    }

    public async Task<List<TwitchApiBadge>> GetChannelBadgesAsync(string channelName)
    {
        var badges = new List<TwitchApiBadge>();

        var root = await this.GetAsync<ApiResponse<TwitchApiBadge>>($"chat/{channelName}/badges").ConfigureAwait(false);
        // Empty data leaves the result as an empty list.
        if (root.data.Count > 0)
        {
            badges.AddRange(root.data);
        }

        return badges;
    }
}
