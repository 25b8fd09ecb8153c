/*
 * Queries a web API through the class's SendAsync and GetListAsync helpers, building each endpoint
 * by concatenating looked-up URL fragments with the caller's arguments. IsSubscribed is built on
 * GetSubscribed, while the other methods each make one request and reshape its response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Model;

#region Api Client

public partial class PageLoader
{
    public virtual async Task<Tuple<int, int>> GetTopStats(string gameName)
    {
        var endpoint = Module.LookupPrefix<string>(1081241086) + gameName + Module.LookupSuffix<string>(828666926);
        var response =
            await SendAsync<TwitchResponse<List<ActiveChannelResponse>>>(endpoint).ConfigureAwait(false);
        // A missing total or viewer count becomes 0 through GetValueOrDefault rather than failing.
        return Tuple.Create(response.total.GetValueOrDefault(), response.viewers.GetValueOrDefault());
    }

    public virtual async Task<bool> IsSubscribed(string username, int channel)
    {
        var subscribedChannels = await GetSubscribed(username, new List<int>() {channel}).ConfigureAwait(false);
        // The result is true only when exactly one distinct channel name comes back for the single
        // id passed.
        return subscribedChannels.Count == 1;
    }

    public virtual async Task<List<string>> GetSubscribed(string username, IEnumerable<int> viewToken)
    {
        // Ids are joined with a looked-up separator, and any leading '&' characters are then
        // stripped from the result.
        var viewTokenString = string.Join(Module.LookupPrefix<string>(210626071), viewToken).TrimStart('&');
        var endpoint = Module.LookupUrl<string>(1302176616) + username + Module.LookupUrl<string>(-482892725) + viewTokenString;

        var response =
            await GetListAsync<ActiveChannelResponse>(endpoint, -1).ConfigureAwait(false);

        // Duplicate channel names collapse through Distinct, so the list may be shorter than the
        // response.
        return response.Select(q => q.stream.channel.name).Distinct().ToList();
    }

    public virtual async Task<List<PageInfo>> GetChannelEmojis(string channel)
    {
        var endpoint = Module.LookupUrl<string>(872419633) + channel;
        var response =
            await SendAsync<ApiResponse<PageInfo>>(endpoint).ConfigureAwait(false);

        // A null and an empty emoticon list both yield a new empty list, so callers never receive
        // null here.
        if (response.emoticons != null && response.emoticons.Count > 0)
            return response.emoticons;

        return new List<PageInfo>();
    }
}

#endregion
