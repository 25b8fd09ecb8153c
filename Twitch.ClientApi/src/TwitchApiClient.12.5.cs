/*
 * Fetches charity data from the API. GetCharityAsync requests a list and returns its first entry.
 * GetCharityItemAsync expects exactly one item for a channel and logs a warning otherwise. Small
 * static helpers build the request strings and write the warning through Serilog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    private async Task<CharityData> GetCharityAsync(string url)
    {
        var charities = await GetDataListAsync<CharityData>(CombineUrl(Module.r<string>(-967420568), url), -1).ConfigureAwait(false);
        // The null-conditional and FirstOrDefault give null when the list is null or empty.
        var charity = charities?.FirstOrDefault();
        return charity;
    }

    private async Task<CharityItem> GetCharityItemAsync(string channelId)
    {
        var response = await GetJsonAsync<ApiResponse<CharityItem>>(JoinUrlParts(Module.r<string>(-2131705418), channelId, Module.p<string>(-2064283709), channelId)).ConfigureAwait(false);
        // Zero items and several items both count as failure, so the method returns null rather
        // than pick one.
        if (response.Data.Count != 1)
        {
            LogWarning(AppendSegment(Module.q<string>(1117429672), channelId));
            return null;
        }

        var item = response.Data.First();
        return item;
    }

    internal static string CombineUrl(string b, string @as)
    {
        return b + @as;
    }

    /// <summary>
    /// Plain concatenation in argument order with no separators added, so "a", "b", "c" and "d"
    /// give "abcd".
    /// </summary>
    internal static string JoinUrlParts(string b, string @as, string by, string @do)
    {
        return b + @as + by + @do;
    }

    internal static string AppendSegment(string b, string @as)
    {
        return b + @as;
    }

    internal static void LogWarning(string b)
    {
        Serilog.Log.Warning(b);
    }
}
