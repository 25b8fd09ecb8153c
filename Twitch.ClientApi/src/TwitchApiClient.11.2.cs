/*
 * Each public method joins strings obtained from _Module with the caller's arguments into a
 * request URL, passes it to a request helper and reshapes the result. GetFirstResponseAsync
 * reduces a list to one entry, GetBadgesAsync copies one page's items into a new list, and the
 * others return the helper's result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<ApiResponse> GetFirstResponseAsync(string firstPart, string secondPart)
    {
        var prefix = _Module.s<string>(240040316);
        var separator = _Module.q<string>(-1147661605);

        String url = $"{prefix}{firstPart}{separator}{secondPart}";

        List<ApiResponse> entries = await this._rqHt1BFqawDKcgI7ZaPDi6CW4Kh<ApiResponse>(url, -1).ConfigureAwait(false);
        // Only a list of exactly one entry yields a result; a null list, an empty one or one with
        // two or more entries all return null.
        if (entries != null && entries.Count == 1)
            return entries[0];

        return null;
    }

    public async Task<List<ApiItem2>> GetItemListAsync(string category, string source, string tag)
    {
        return await this._9aYRt9QB9EDCkZ6c6OD5ehAMPtK(category, source, tag, _Module.p<string>(2125545088)).ConfigureAwait(false);
    }

    public async Task<List<TwitchApiBadge>> GetBadgesAsync(string id, string idSuffix)
    {
        var badges = new List<TwitchApiBadge>();

        _35r0s7XhUtywPKD07xT3tZgkspf<TwitchApiBadge> page;

        var prefix = _Module.r<string>(-1893574780);
        var url = JoinTwoStrings(prefix, idSuffix);

        page = await this._Mk0dnpKC3rRES6PvVM6hZ6uq3Ru<_35r0s7XhUtywPKD07xT3tZgkspf<TwitchApiBadge>>(url).ConfigureAwait(false);

        // An empty page gives an empty list rather than null.
        if (page._wEBcPbMXgOQ8ZcSIaa1cPaJD2as.Count > 0)
            badges.AddRange(page._wEBcPbMXgOQ8ZcSIaa1cPaJD2as);

        return badges;
    }
    static string JoinTwoStrings(String first, string second)
    {
        return first + second;
    }

    public async Task<GuestStarSettings> GetGuestStarSettingsAsync(string secondPart, string firstPart)
    {
        var prefix = _Module.r<string>(-970868596);
        var separator = _Module.p<string>(705042260);
        // The arguments go in reverse of their signature order: firstPart follows the prefix, and
        // secondPart ends the URL.
        String url = JoinFourStrings(prefix, firstPart, separator, secondPart);
        return await _Mk0dnpKC3rRES6PvVM6hZ6uq3Ru<GuestStarSettings>(url).ConfigureAwait(false);
    }
    static string JoinFourStrings(String first, string second, string third, string fourth)
    {
        return first + second + third + fourth;
    }
}
