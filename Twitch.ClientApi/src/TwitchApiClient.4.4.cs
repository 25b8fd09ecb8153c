/*
 * Sends Twitch requests for hosting, raiding, blocking and shield mode on behalf of the account in
 * UserId. Most request bodies are a one-element JSON array holding a GraphQL operation name, its
 * variables and a persisted-query hash, posted through SendTwitchPost; blocking instead sends a
 * PUT to a REST URL through SendTwitchPut. Caller-supplied strings enter the JSON only through
 * JsonStringLiteral, which adds the quotes and escaping. Success is judged by the HTTP status, and
 * only StartRaidAsync turns the reply body into a model; a failed status comes back as false or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Common;
using Newtonsoft.Json;
using Twitch.ClientApi.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    #region Host

    /// <summary>
    /// Returns only whether the HTTP status was 2xx, and the reply body is not read. allowAutohost
    /// is lowercased because bool.ToString gives True or False, which JSON does not accept as
    /// booleans.
    /// </summary>
    public async Task<bool> TryWithRetryAsync(string target, bool allowAutohost, int subcategory = 2)
    {
        // In this verbatim interpolated string, doubled braces yield literal braces and doubled
        // quotes yield one quote. target arrives already quoted from JsonStringLiteral, while
        // UserId is placed between literal quotes as is.
        string body =
            $@"[{{""operationName"":""DestinyHostButton_setChannelHost"",""variables"":{{""targetLogin"":{JsonStringLiteral(target)},
""performersDBID"":""{UserId}"",""subCategoryID"":{MakeSubCategoryString(subcategory)},""location"":""CHANNEL"",""clientVersion"":""1eed30f8a7d8f2931690f19f049fdb1ca2a35cf1"",""browserSupported"":true,""viewerAgreements"":[],
""viewerCountry"":""US"",""isOnTwitch"":true,""hostButtonRedesignEnabled"":false,""isBannedFromCategory"":false,""autohostEnabled"":{allowAutohost.ToString().ToLower()}}},
""extensions"":{{""persistedQuery"":{{""version"":1,""sha256Hash"":""6a7e2b40b0a9e6495a68ba7fb059fa23e475fc1dfdcb854a8f5c4e98046e49f1""}}}}}}]";
        HttpResponseMessage response = await SendTwitchPost(body, null);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Returns null on a non-2xx status, so callers must check for null before reading the result.
    /// </summary>
    public async Task<RaidResponse> StartRaidAsync(string target, string probab)
    {
        string body =
            $@"[{{""operationName"":""DestinyRaidButton_setChannelRaid"",""variables"":{{""targetLogin"":{JsonStringLiteral(target)},""performersDBID"":""{UserId}"",
""location"":""PLATFORM_RAID_BUTTON"",""clientVersion"":""cbba177775d1929f3e53b08ad9959dee84498eef"",""browserSupported"":true,""viewerAgreements"":[],""viewerCountry"":""US"",
""isOnTwitch"":true}},""extensions"":{{""persistedQuery"":{{""version"":1,""sha256Hash"":""8e29040e8c6875ac8c884e613776aaa0a5d19a846a2d9c4b47273cc78ef763c6""}}}}}}]";
        HttpResponseMessage response = await SendTwitchPost(body, null);
        if (response.IsSuccessStatusCode)
        {
            string respbody = await response.Content.ReadAsStringAsync();
            dynamic obj = JsonConvert.DeserializeObject(respbody);
            // The request was a one-element array, so the reply is read as an array, and its first
            // entry carries data.setChannelRaid for RaidResponse to unpack.
            return new RaidResponse(obj[0]);
        }

        return null;
    }

    public async Task<RaidResponse> CancelRaidAsync(string target, string source)
    {
        return null;
    }

    #endregion

    #region Follow

    public async Task<bool> FollowChannelAsync(string target)
    {
        return false;
    }

    #endregion Follow

    #region Items

    public async Task<List<ApiItem>> GetItemsAsync()
    {
        return null;
    }

    public async Task<List<ApiItem>> GetChannelItemsAsync(string target)
    {
        return null;
    }

    public async Task<bool> PostRequestAsync(string target, string path, string payload, string additionalData = null)
    {
        return false;
    }

    #endregion Items

    #region BlockUser

    /// <summary>
    ///     Blocks a user
    /// </summary>
    public async Task<bool> BlockUserAsync(string target, string reason)
    {
        // Unlike the GraphQL calls above, this sends a PUT to the blocks endpoint of the user in
        // UserId.
        string requestUription = $"https://api.twitch.tv/api/users/{UserId}/blocks";
        // JsonStringLiteral returns the value with its own quotes (for example, target Tom gives
        // "Tom"), so the template adds none around target or reason. BlockSource.Chat is written
        // by its enum name between literal quotes.
        string payload = $"{{\"blocked_login\":{JsonStringLiteral(target)},\"source\":\"{BlockSource.Chat}\",\"reason\":{JsonStringLiteral(reason)}}}";
        HttpResponseMessage response = await SendTwitchPut(payload, null, requestUription);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> UnbanUserAsync(string target, string name)
    {
        return false;
    }

    #endregion BlockUser

    #region Badges

    /// <summary>
    ///     Returns a list of badges currently available in twitch
    /// </summary>
    public async Task<List<TwitchApiBadge>> GetBadges()
    {
        return null;
    }

    /// <summary>
    ///     Returns all badges a channel has enabled for its subscribers
    /// </summary>
    public async Task<List<TwitchApiBadge>> GetChannelBadgesAsync(string target)
    {
        return null;
    }

    #endregion Badges

    #region Charity

    /// <summary>
    ///     Fetches the charity data for a certain channel
    /// </summary>
    public async Task<CharityData> FetchCharityData(string target)
    {
        return null;
    }

    #endregion

    #region ShieldMode

    /// <summary>
    ///     Gets the shield mode status of a channel
    /// </summary>
    /// <param name="target">target channel</param>
    public async Task<ShieldModeStatus> GetShieldModeAsync(string target, string twitchname)
    {
        string body =
            $@"[{{""operationName"":""ShieldModeButton"",""variables"":{{""channelLogin"":{JsonStringLiteral(target)},""hasChannelID"":false,""page"":""viewercard""}},
            ""extensions"":{{""persistedQuery"":{{""version"":1,""sha256Hash"":""fb0ac7abd9bd361e4589a7ab593538462ab316383f4167b135c8deefba2ec760""}}}}}}]";
        // On a 2xx reply the body is read but not parsed, and the returned status is a new default
        // instance, so a non-null result only signals success.
        HttpResponseMessage response = await SendTwitchPost(body, null);
        if (response.IsSuccessStatusCode)
        {
            string respbody = await response.Content.ReadAsStringAsync();
            return new ShieldModeStatus();
        }

        return null;
    }

    /// <summary>
    ///     Sets the shield mode status of a channel
    /// </summary>
    /// <param name="isActive">True for enabled, false for disabled</param>
    public async Task<ShieldModeStatus> UpdateShieldModeAsync(string target, string twitchname, bool isActive)
    {
        // isActive is written as a bare JSON boolean literal rather than through bool.ToString,
        // which would give True or False.
        string body =
            $@"[{{""operationName"":""ShieldModeButton_ActivateShieldMode"",""variables"":{{""channelLogin"":{JsonStringLiteral(target)},""hasChannelID"":false,""isActive"":{(isActive ? "true" : "false")}}},
            ""extensions"":{{""persistedQuery"":{{""version"":1,""sha256Hash"":""fb0ac7abd9bd361e4589a7ab593538462ab316383f4167b135c8deefba2ec760""}}}}}}]";
        HttpResponseMessage response = await SendTwitchPost(body, null);
        if (response.IsSuccessStatusCode)
        {
            string respbody = await response.Content.ReadAsStringAsync();
            return new ShieldModeStatus();
        }

        return null;
    }

    #endregion ShieldMode

    #region Moderators

    /// <summary>
    ///     adds a mod
    /// </summary>
    public async Task<bool> AddModeratorAsync(string target, string name, string reason)
    {
        return false;
    }

    /// <summary>
    ///     removes a mod
    /// </summary>
    public async Task<bool> RemoveModeratorAsync(string target, string name)
    {
        return false;
    }

    #endregion

    #region Lists

    public async Task<bool> UpdateListAsync(string target, IEnumerable<string> names)
    {
        return true;
    }

    #endregion Lists

    /// <summary>
    /// JsonConvert.ToString escapes the text and wraps it in double quotes. null is mapped to the
    /// empty string first, so a missing value is sent as a quoted empty string instead of JSON
    /// null.
    /// </summary>
    private static string JsonStringLiteral(string value)
    {
        return JsonConvert.ToString(value ?? string.Empty);
    }
}
