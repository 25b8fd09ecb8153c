/*
 * Adds async lookups to the Twitch API client: channel badges from the badges endpoint, one badge
 * item keyed by two joined strings, and page records, each handed to a shared request helper.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<TwitchApiBadge>> GetFullClientChannelBadgeUpdatesAsync(string ChannelId)
    {
        var badges = new List<TwitchApiBadge>();
        var returnholder = await GetJsonAsync<ApiResponse<TwitchApiBadge>>("https://badges.twitch.tv/v1/badges/channels/" + ChannelId).ConfigureAwait(false);
        // An empty response still returns an empty list, never null.
        if (returnholder.Data.Count > 0)
        {
            badges.AddRange(returnholder.Data);
        }

        return badges;
    }

    public async Task<BadgeItem> GetBadgeItemAsync(string Prefix, string Suffix)
    {
        var items = await GetItemsAsync<BadgeItem>("" + Prefix + "" + Suffix, -1).ConfigureAwait(false);
        // Null unless exactly one item matches, so duplicate or missing results both give null.
        if (items != null && items.Count == 1)
        {
            return items[0];
        }

        return null;
    }

    public async Task<List<PageRecord>> GetPageRecordListAsync(string FirstPart, string Route, string Query)
    {
        return await GetPageRecordsAsync(FirstPart, Route, Query, "").ConfigureAwait(false);
    }
}
