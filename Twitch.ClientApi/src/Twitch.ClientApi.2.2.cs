/*
 * Builds request URLs by concatenating string pieces with caller input, fetches typed responses
 * through shared client helpers, and reduces them to a pair of counts, a list of distinct Game
 * values, or a team list. CheckSingleAsync reuses GetDistinctNamesAsync with a one-element id
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    public async Task<Tuple<int, int>> GetCountsAsync(string id)
    {
        string url = BuildUrl(Module.q<string>(1366451514), id, Module.s<string>(1726486733));
        ApiResponse<List<ChannelEntry>> response = await _WOmigXnDQx3jWFudcisnZc4dwMF<ApiResponse<List<ChannelEntry>>>(url).ConfigureAwait(false);
        // Missing counts become 0, so the tuple never holds null.
        return Tuple.Create(response._EDiar597arLQ34BgwasLbmdKWmZ ?? 0, response._OSrbF2BD3zRY6T9YUWMQWT1Ezag ?? 0);
    }
    internal static string BuildUrl(string start, string id, string end)
    {
        return start + id + end;
    }

    public async Task<bool> CheckSingleAsync(string key, int id)
    {
        List<string> names = await GetDistinctNamesAsync(key, new List<int>() { id }).ConfigureAwait(false);
        // True only for exactly one distinct Game value; zero or several give false.
        return (names.Count == 1);
    }

    public async Task<List<string>> GetDistinctNamesAsync(string prefix, IEnumerable<int> ids)
    {
        // TrimStart strips every leading '&' from the joined ids; an empty ids sequence joins to
        // an empty string.
        string joinedIds = TrimStartChars(String.Join(Module.r<string>(1514996966), ids), new char[] { '&' });
        string url = Module.p<string>(-58119903) + prefix + Module.s<string>(333089437) + joinedIds;
        List<ChannelEntry> entries = await FetchItemsAsync<ChannelEntry>(url, -1).ConfigureAwait(false);
        // Distinct keeps first-seen order, and null Game values collapse into one entry.
        List<string> names = entries.Select(m => m.Game).Distinct().ToList();
        return names;
    }
    internal static string TrimStartChars(string text, char[] chars)
    {
        return text.TrimStart(chars);
    }

    public async Task<List<Twitch.Common.Models.Api.TeamInfo>> GetTeamsAsync(string path)
    {
        string url = JoinPath(Module.q<string>(-2012103523), path);
        ApiResponse3<Twitch.Common.Models.Api.TeamInfo> response = await _WOmigXnDQx3jWFudcisnZc4dwMF<ApiResponse3<Twitch.Common.Models.Api.TeamInfo>>(url).ConfigureAwait(false);
        // A null or empty list both yield a new empty list, so callers never receive null.
        if (response._zFMpQCx9DXXI5QpmeXQHn8JBGi0 != null && response._zFMpQCx9DXXI5QpmeXQHn8JBGi0.Count > 0)
            return response._zFMpQCx9DXXI5QpmeXQHn8JBGi0;
        return new List<Twitch.Common.Models.Api.TeamInfo>();
    }
    internal static string JoinPath(string start, string path)
    {
        return start + path;
    }
}
