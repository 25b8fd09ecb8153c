/*
 * Builds paged API queries and gathers their results. The clip method adds optional date bounds
 * and a page size to a query, then fetches pages through GetAllPagesAsync and trims them to the
 * count asked for. The name method fetches every page from a URL built around the name and maps
 * each item to a string through a cached delegate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    private async Task<List<ClipData>> GetClipsAsync(string value, DateTime startDate, DateTime endDate, int count)
    {
        var query = new Dictionary<string, string>();
        query.Add(Module.q<string>(-308426080), value);

        // Both dates must be set for either to be sent; if one is default, the query has no date
        // window.
        if (startDate != default(DateTime) && endDate != default(DateTime))
        {
            query.Add(Module.q<string>(-1040480073),
                startDate.ToString(Module.s<string>(1445790082), DateTimeFormatInfo.InvariantInfo));
            query.Add(Module.o<string>(470963925),
                endDate.ToString(Module.q<string>(-502702613), DateTimeFormatInfo.InvariantInfo));
        }

        // Count 5 gives a page size of 15; counts of 90 and above, or -1 and below, give 100.
        var limit = count <= -1 || count >= 90 ? 100 : count + 10;
        query.Add(Module.q<string>(-2027468550), limit.ToString());

        var url = Module.s<string>(-2139503408) + QueryStringBuilder.Build(query);

        List<ClipData> clips;
        if (count != -1)
        {
            // Zero, or any negative count other than -1, returns an empty list without a request.
            if (count <= 0)
            {
                return new List<ClipData>();
            }

            clips = await GetAllPagesAsync<ClipData>(url, count).ConfigureAwait(false);
            // Pages can hold more items than asked for, so the excess is dropped here.
            clips = clips.Take(count).ToList();
        }
        else
        {
            clips = await GetAllPagesAsync<ClipData>(url, -1).ConfigureAwait(false);
        }

        return clips.Count > 0 ? clips : new List<ClipData>();
    }

    private async Task<List<string>> GetNameListAsync(string name)
    {
        var url = Module.p<string>(1203794264) + name + Module.o<string>(-637109314);
        var badges = await GetAllPagesAsync<BadgeItem>(url, -1).ConfigureAwait(false);
        return badges.Select(CachedDelegates.Instance.GetChannelId).ToList();
    }
}
