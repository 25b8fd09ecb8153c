/*
 * Loads lists and records from a remote API. The two getters hand off to shared fetch helpers. The
 * prediction-end and cached-item calls build a JSON body, POST it through HttpPostJsonAsync, and
 * return the first element of the response content. All request keys and endpoints come from
 * Module lookups by number, not literals.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class PageLoader
{
    public async Task<List<PageItem3>> GetTopGamesAsync()
    {
        string op = Module.LookupBase<string>(-1517422860);
        return await FetchListAsync<PageItem3>(op, -1).ConfigureAwait(false);
    }

    public async Task<LeaderboardResponse> GetLeaderboardAsync(int limit)
    {
        return await FetchLeaderboardAsync(Module.o<string>(865159484), limit).ConfigureAwait(false);
    }

    public enum PredictionEndType { RESOLVE, LOCK }

    public async Task<PageRecord> TwitchPredictionEndAsync(string op, PredictionEndType outcome, Guid id, Guid? won)
    {
        // The enum name is uppercased, so RESOLVE or LOCK is sent exactly as spelled in the enum.
        string type = outcome.ToString().ToUpperInvariant();

        JObject b = new JObject();
        b.Add(Module.LookupPrefix<string>(-326809193),  op);
        b.Add(Module.LookupUrl<string>(-2045221502),    id.ToString(Module.LookupBase<string>(-1023762196)));
        b.Add(Module.LookupPrefix<string>(-1925319598), type);
        // Only a RESOLVE outcome adds the winner field; LOCK sends just the first three fields.
        if (outcome == PredictionEndType.RESOLVE)
        {
            b[Module.LookupBase<string>(-624709866)] = won.GetValueOrDefault().ToString(Module.LookupPrefix<string>(1417598007));
        }

        var r = await HttpPostJsonAsync<ApiResponse<PageRecord>>(Module.LookupPrefix<string>(-544860093), b).ConfigureAwait(false);
        // An empty content list yields null, so callers must handle a null result.
        if (r.Content.Count > 0)
        {
            return r.Content[0];
        }

        return null;
    }

    private async Task<CachedItem> _GetCachedItemAsync(ArchiveStatus status, string name, string value)
    {
        // Any non-default status picks the first mode string, and the default value picks the
        // second.
        string mode = status != default(ArchiveStatus)
            ? Module.o<string>(-663021260)
            : Module.LookupPrefix<string>(1119701016);

        JObject b = new JObject();
        b.Add(Module.LookupPrefix<string>(-326809193),  name);
        b.Add(Module.o<string>(1214353889),             value);
        b.Add(Module.LookupSeparator<string>(1649077996), mode);

        var r = await HttpPostJsonAsync<ApiResponse<CachedItem>>(Module.LookupUrl<string>(734589452), b).ConfigureAwait(false);
        if (r.Content.Count > 0)
        {
            return r.Content[0];
        }

        return null;
    }
}
