/*
 * Fetches Twitch data by building a URL from BaseV5Url or a fixed endpoint, reading JSON through
 * Http.GetJson and reshaping the result into users, names, stream data, cheermotes or emotes. The
 * follower lookups request one page only, with limit 100 and offset 0, and project each follow
 * entry. GetStreamData feeds CheckUserAccess, which compares the stream's age against a threshold
 * in seconds.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.V5;

public partial class TwitchApiClient
{
    /// <summary>
    /// Requests only the first page of follows (limit 100, offset 0) and maps each follow entry to
    /// its User.
    /// </summary>
    private async Task<IEnumerable<TwitchUser>> FindUsers(string channelName)
    {
        int offset = 0;
        int limit = 100;
        string query = Querys.BuildChannelRequest(channelName) + Querys.BuildOffsetQuery(limit, offset);

        string url = $"{BaseV5Url}{query}";

        var result = await Http.GetJson<GetFollowersResponse>(url);

        return result.Follows.Select(x => x.User).AsEnumerable();
    }
    
    public async Task<IEnumerable<TwitchUser>> FetchUsers(string channelName)
    {
        int offset = 0;
        int limit = 100;
        string query = Querys.BuildChannelRequest(channelName) + Querys.BuildOffsetQuery(limit, offset);

        string url = $"{BaseV5Url}{query}";

        var result = await Http.GetJson<GetFollowersResponse>(url);

        return result.Follows.Select(x => x.User).AsEnumerable();
    }

    /// <summary>
    /// Delegates directly to FindUsers, so it returns the same single page of users.
    /// </summary>
    public async Task<IEnumerable<TwitchUser>> GetChannelUsers(string channelName)
    {
        return await FindUsers(channelName);
    }
    
    /// <summary>
    /// Sends the same single-page request as FindUsers but keeps only each user's Name.
    /// </summary>
    public async Task<IEnumerable<string>> FollowedChannelNamesAsyncV5(string channelName)
    {
        int offset = 0;
        int limit = 100;
        string query = Querys.BuildChannelRequest(channelName) + Querys.BuildOffsetQuery(limit, offset);

        string url = $"{BaseV5Url}{query}";

        var result = await Http.GetJson<GetFollowersResponse>(url);

        return result.Follows.Select(x => x.User.Name).AsEnumerable();
    }

    public async Task<StreamData> GetStreamData(string channelName)
    {
        // The channel name is appended to the query string as given.
        string query = Querys.ChannelTree + "?channel=" + channelName;
        string url = $"{BaseV5Url}{query}";

        // Any exception from the request is caught and logged (message, stack trace and inner
        // message), and the method then falls through to return null.
        try
        {
            var group = await Http.GetJson<TwitchStreameGroup>(url);
            if (group != null)
            {
                // Only the first stream in the group is returned; a null group or an empty Streams
                // list also yields null.
                if (group.Streams.Count > 0)
                {
                    return group.Streams[0];
                }
            }
        } catch(Exception ex)
        {
            Log.Logger.Error(ex.Message);
            Log.Logger.Error(ex.StackTrace);
            if (ex.InnerException != null)
                Log.Logger.Error(ex.InnerException.Message);
        }

        return null;
    }

    public async Task<Dictionary<string, BanRecord>> GetKeyedResults(string channelId)
    {
        string url = $"https://api.twitch.tv/v5/bits/actions?channel_id={channelId}";
        CheermotesRoot result = await Http.GetJson<CheermotesRoot>(url);
        return result.ConvertToDictionary();
    }

    public async Task<List<TwitchUser>> GetUserRelations(TwitchUser channel)
    {
        // Builds the contributors path from channel.Id.
        string url = $"{BaseV5Url}channels/{channel.Id}/contributors";
        var response = await Http.GetJson<List<TwitchUser>>(url);

        return response;
    }

    public async Task<List<TwitchUser>> GetUserBlocks(TwitchUser channel)
    {
        var contributers = await GetUserRelations(channel);
        return contributers;
    }

    public async Task<bool> CheckUserAccess(string name, int sec)
    {
        var stream = await GetStreamData(name);
        // Both times are in UTC before subtracting; e.g. a stream created 90 seconds ago passes
        // with sec 60 and fails with sec 120.
        if (stream != null)
            return (DateTime.UtcNow - stream.CreatedAt.ToUniversalTime()).TotalSeconds >= sec;

        return false;
    }

    public async Task<List<string>> GetTagNames(string channelName)
    {
        var response = (await Http.GetJsonString(GetChatterInfoUrl(channelName)));
        // A null response string gives an empty list instead of being parsed.
        return response == null ? new List<string>() : ParseChatters(response);
    }

    public async Task<List<Cheermote>> GetCheermotes()
    {
        List<Cheermote> globalCheermotes = await Http.GetJson<List<Cheermote>>("https://api.twitch.tv/kraken/bits/actions?api_version=5");
        // Keeps only cheermotes that have at least one entry in Scales.
        return globalCheermotes.Select(t=>t).Where(x=>x.Scales.Any()).ToList();
    }

    public async Task<List<TwitchApiEmote>> GetEmotes()
    {
        var response = await Http.GetJson<EmoticonsResponse>(Querys.EmoteUrl);
        // Returns only the set keyed "0"; if that key is absent, the dictionary indexer throws
        // KeyNotFoundException.
        return response.emoticon_sets["0"].ToList();
    }

    public async Task<List<TwitchApiEmote>> GetEmotesByIds(List<string> id)
    {
        string ids = "";

        var enumerable = id.ToList();
        // Joins the ids with commas, so ["1","2","3"] becomes "1,2,3" and the limit becomes 3; an
        // empty list gives empty ids and limit 0.
        for (int i = 0; i < enumerable.Count; i++)
        {
            ids += enumerable[i];
            if (i != enumerable.Count - 1)
                ids += ",";
        }

        var url = $"https://api.twitchemotes.com/api/v4/emotes?ids={ids}&limit={enumerable.Count}";

        var response = await Http.GetJson<List<TwitchApiEmote>>(url);

        return response;
    }
}
