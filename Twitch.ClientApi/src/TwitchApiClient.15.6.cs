/*
 * Fetches cheermotes, the names for a login, and clips matching a search query, using the class's
 * shared response helpers. Each method builds a URL, awaits GetResponseAsync or GetPagedListAsync
 * with ConfigureAwait(false), and turns the result into a list. The clip search also puts optional
 * date bounds and a page size into the query string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using App = Twitch.Common.Constants.KrakenApi;
using Web = Twitch.Common.Constants.KrakenApi.Web;

public partial class TwitchApiClient {
    private async Task<List<Cheermote>> GetCheermotes() {
        var url = Web.Cheermotes;
        var response = await GetResponseAsync<ApiResponse<Cheermote>>(url).ConfigureAwait(false);
        return response.Data.ToList();
    }

    private async Task<List<string>> GetChannelNames(string login) {
        var url = Web.ChannelNamesPrefix + login + Web.ChannelNamesSuffix;
        var entries = await GetPagedListAsync<ApiResponse3>(url, -1).ConfigureAwait(false);
        return entries.Select(_ => _.Name).ToList();
    }

    private async Task<List<ClipData>> GetClipFilterByQuery(
        string query,
        DateTime startedAt = default,
        DateTime endedAt = default,
        int limit = -1) {
        var sendData = new Dictionary<string, string>();

        sendData.Add("query", query);
        // Dates are sent only when both bounds are set, so a single bound is ignored.
        if(startedAt != default && endedAt != default) {
            sendData.Add("startDate", startedAt.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", DateTimeFormatInfo.InvariantInfo));
            sendData.Add("endDate", endedAt.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", DateTimeFormatInfo.InvariantInfo));
        }

        // Page size is limit plus 10, capped at 100: a limit of 5 gives 15, while -1 or 90 and
        // above give 100.
        var count = limit <= -1 || limit >= 90 ? 100 : limit + 10;
        sendData.Add("count", count.ToString());
        var url = $"{App.TwitchClipsAppColonAddress}/clips/filter?{QueryBuilder.ToQueryString(sendData)}";

        List<ClipData> clips;
        if(limit == -1) {
            clips = await GetPagedListAsync<ClipData>(url, -1).ConfigureAwait(false);
        } else if(limit > 0) {
            clips = await GetPagedListAsync<ClipData>(url, limit).ConfigureAwait(false);
            // Trims the results to exactly limit items in case the pages returned more.
            clips = clips.Take(limit).ToList();
        } else {
            // A limit of 0, or one below -1, returns an empty list without sending a request.
            return new List<ClipData>();
        }

        return clips.Count > 0 ? clips : new List<ClipData>();
    }
}
