/*
 * Fetches a channel's badge items, its charity campaign data and its live poll results through the
 * client's shared GetInstantResult and GetFromUrlResult helpers. Badge items get Selected set on
 * all of them when hidden ones are excluded, or only where their Id matches GetChannelNames when
 * hidden ones are included.
 */
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.C;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<BadgeItem>> GetChannelBadgeItems(string channel, bool includeHidden)
    {
        // The second path segment is the negation of includeHidden, so passing true formats
        // "False".
        var url = string.Format("BADGE_ITEMS_URL_FORMAT/{0}/{1}", channel, !includeHidden);
        var items = await this.GetInstantResult<BadgeItem>(url, -1).ConfigureAwait(false);
        if (items.Count <= 0)
        {
            return new List<BadgeItem>();
        }

        // When hidden items are excluded, every returned badge counts as selected.
        if (!includeHidden)
        {
            foreach (var item in items)
            {
                item.Selected = true;
            }

            return items;
        }

        var names = await this.GetChannelNames(channel);
        if (!names.Any())
        {
            return items;
        }

        foreach (var item in items)
        {
            // Items whose Id is not among the names keep their existing Selected value.
            if (names.Contains(item.Id))
            {
                item.Selected = true;
            }
        }

        return items;
    }

    public async Task<CharityData> GetCharities(string charityId)
    {
        var url = $"https://api.twitch.tv/v4/charity/campaigns?channel_login={charityId}";
        var charitiesResult = await this.GetInstantResult<CharityData>(url, -1).ConfigureAwait(false);
        // Returns null when the result is null or empty.
        return charitiesResult?.FirstOrDefault();
    }

    public async Task<PollDto> GetPollResultAsync(string name)
    {
        var url = "https://api.twitch.tv/extensions/polls/live/" + name + "POLL_URL_SEPARATOR" + name;
        var httpResult = await this.GetFromUrlResult<ApiResponse<PollDto>>(url).ConfigureAwait(false);
        // Zero or several polls log a warning and return null.
        if (httpResult.Value.Count == 1)
        {
            return httpResult.Value.First();
        }

        Log.Warning($"Ошибка получения результатов опроса для {name}");
        return null;
    }
}
