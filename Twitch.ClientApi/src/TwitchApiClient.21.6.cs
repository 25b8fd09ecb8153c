/*
 * Checks whether a follower follows a channel, looks up a user's teams and loads emote records
 * over a paged API. The follow check wraps the single target id in a list and hands it to
 * GetPageNamesAsync, which builds a query URI, gathers every page and returns distinct names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<bool> IsFollowingChannelAsync(string sFollowerId, int iTargetId)
    {
        List<int> oTargetChannelIds = new()
        {
            iTargetId
        };
        List<string> oFollows = await GetPageNamesAsync(sFollowerId, oTargetChannelIds).ConfigureAwait(false);
        // True only when exactly one distinct name returns; zero or several give false.
        return oFollows.Count == 1;
    }

    private async Task<List<string>> GetPageNamesAsync(string sBasePath, IEnumerable<int> oPageNumbers)
    {
        string sIds = string.Join(Module.r<string>(798136196), oPageNumbers).TrimStart('&');
        string sUri = Module.s<string>(-822730291) + sBasePath + Module.p<string>(-597644383) + sIds;
        List<PageRecord> oRecords = await CollectAllDataAsync<PageRecord>(sUri, -1).ConfigureAwait(false);
        // Distinct collapses duplicate records, so one id repeated across pages still counts once.
        return oRecords.Select(oRecord => oRecord.Name).Distinct().ToList();
    }

    /// <summary>
    /// Gets a list of teams that the specified user is apart of.
    /// </summary>
    public async Task<List<TeamInfo>> GetUserTeamsAsync(string sUserName)
    {
        List<TeamInfo> oTeams = new();
        string sUri = Module.o<string>(1963754495) + sUserName;
        ApiResponse<TeamInfo>? oTeamPagination = await QueryAsync<ApiResponse<TeamInfo>>(sUri).ConfigureAwait(false);
        // A null or empty Elements list yields a fresh empty list, never null.
        if (oTeamPagination.Elements == null)
        {
            return oTeams;
        }

        if (oTeamPagination.Elements.Count > 0)
        {
            oTeams = oTeamPagination.Elements;
        }

        return oTeams;
    }

    public async Task<List<ChannelEmoteInfo>> LoadRecordsAsync(string sFirstFilter, string sSecondFilter, string sThirdFilter)
    {
        // Only the fourth argument is fixed; the three filters pass through unchanged.
        return await QueryRecordsAsync(sFirstFilter, sSecondFilter, sThirdFilter, Module.s<string>(1603937557)).ConfigureAwait(false);
    }
}
