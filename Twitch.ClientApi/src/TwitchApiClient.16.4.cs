/*
 * Fetches cheermotes, game details and application-wide chat badges and emotes through the shared
 * _GetFrom and _GetPaged helpers, then turns each response envelope into one item or a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    #region Cheermotes & badges

    public async Task<ApiItem> GetCheermotes(string id)
    {
        var res = await _GetFrom<ApiEnvelope<List<ApiItem>>>(Module.r<string>(-1025349601) + id + Module.o<string>(65135638)).ConfigureAwait(false);
        // An empty Data list yields null rather than an exception.
        return res.Data.FirstOrDefault();
    }

    #endregion

    #region Application

    public async Task<List<GameInfo>> GetGameInfos(List<string> gameIds)
    {
        // TrimStart removes any '&' characters left at the start of the joined id string.
        var query = Module.s<string>(1032370244) + string.Join(Module.r<string>(-1054943407), gameIds).TrimStart('&');
        var res = await _GetPaged<GameInfo>(query, -1).ConfigureAwait(false);
        return res;
    }

    public async Task<List<TwitchApiBadge>> GetApplicationChatBadges()
    {
        var badges = new List<TwitchApiBadge>();
        var res = await _GetFrom<ApiResponse<TwitchApiBadge>>(Module.o<string>(1850890743)).ConfigureAwait(false);
        if (res.Data.Count > 0)
        {
            // The caller receives a new list holding copies of the badge references, not res.Data
            // itself.
            badges.AddRange(res.Data);
        }
        return badges;
    }

    public async Task<List<TwitchApiEmote>> GetApplicationEmotes()
    {
        var res = await _GetFrom<ApiResponse<TwitchApiEmote>>(Module.q<string>(-1912968241)).ConfigureAwait(false);
        if (res.Data.Count <= 0)
        {
            return new List<TwitchApiEmote>();
        }
        // Unlike the badge method, this returns the response's own list when it is not empty.
        return res.Data;
    }

    #endregion
}
