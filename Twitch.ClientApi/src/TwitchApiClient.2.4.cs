/*
 * Fetches Twitch user, stream, follow, chatter, channel, video and emote data over the shared
 * _httpClient, and turns each JSON reply into model objects with Json.NET. Most methods post to
 * the GraphQL endpoint at gql.twitch.tv, using BuildApiQuery with a stored hash constant and an
 * anonymous object of variables. GetStreamAsync2 writes its GraphQL query text itself instead. The
 * helix users lookup and the kraken emote list use plain GET requests. Two methods build their own
 * HttpRequestMessage so that extra headers go on that request alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.Api.ChatterList;
using Twitch.Common.Models.Api.Group;
using Twitch.Common.Models.Api.KrakenV5;
using Twitch.Common.Models.Api.User;
using Twitch.Common.Models.ChatProperties;
using Twitch.Common.Models.Cheering;
using Twitch.Common.Models.Events;

public partial class TwitchApiClient
{
    /// <summary>
    /// The caller's fragment is appended to the helix users URL as is, so it must carry both key
    /// and value. Select is lazy, so TwitchUser objects are built only when the caller enumerates
    /// the result.
    /// </summary>
    private async Task<IEnumerable<TwitchUser>> GetPrivateUsersAsync(string partialQueryString)
    {
        var url = $"https://api.twitch.tv/helix/users?{partialQueryString}";
        var userResponse = JsonConvert.DeserializeObject<ApiGetUserResponse>(await _httpClient.GetStringAsync(url));
        var users = userResponse.Data.Select(u => new TwitchUser(u.Id, u.Login, u.DisplayName));
        return users;
    }

    /// <summary>
    /// Sends the argument as a login filter, so "foo" becomes users?login=foo.
    /// </summary>
    public async Task<IEnumerable<TwitchUser>> GetUsersAsync(string login)
        => await GetPrivateUsersAsync($"login={login}");

    /// <summary>
    /// Sends the argument as an id filter, so users are matched by id and not by any text search.
    /// </summary>
    public async Task<IEnumerable<TwitchUser>> SearchUsersAsync(string id)
        => await GetPrivateUsersAsync($"id={id}");

    /// <summary>
    /// Returns the recent chatter logins that ResolveNamesAsync collects for the channel.
    /// </summary>
    public async Task<IEnumerable<string>> GetUserNamesAsync(string channelLogin)
    {
        var lResult = await this.ResolveNamesAsync(channelLogin, new[] { 0 });
        return lResult;
    }

    public async Task<StreamData> GetStreamAsync2(string tag)
    {
        // Backslashes are escaped before quotes so the tag can sit inside a GraphQL string
        // literal: a"b becomes a\"b and a\b becomes a\\b. If quotes went first, the backslash
        // added for each quote would be doubled again. A null tag stays null and is interpolated
        // as an empty string.
        var escapedTag = tag?.Replace("\\", "\\\\").Replace("\"", "\\\"");
        // In this interpolated verbatim string, doubled braces are literal braces and "" is one
        // quote character.
        var graphQlQuery = ApiUtilities.BuildGraphQlQuery($@"
              query {{
                stream(tag: ""{escapedTag}"") {{
                  createdAt,
                  averageFPS,
                  previewImageURL(height: 300),
                  title,
                  viewersCount,
                  game {{
                    name
                  }}
                }}
            }}");
        var response = await _httpClient.PostAsync("https://gql.twitch.tv/gql", graphQlQuery);
        var jsonResult = JsonConvert.DeserializeObject<StreamDataResponseRoot>(await response.Content.ReadAsStringAsync());
        return jsonResult.Data.Stream;
    }

    /// <summary>
    /// Parses the reply as a JSON object whose keys become the dictionary keys, each mapped to a
    /// PageRecord.
    /// </summary>
    public async Task<Dictionary<string, PageRecord>> GetBadgeSetsAsync(string username)
    {
        var response = await _httpClient.GetStringAsync($"https://logs.ivr.fi/channels?username={username}");
        return JsonConvert.DeserializeObject<Dictionary<string, PageRecord>>(response);
    }

    public async Task<List<TwitchUser>> GetFollowersAsync(TwitchUser user)
    {
        // The cursor is an empty string, so only the first page is read, with a limit of 30.
        var response = await _httpClient.PostAsync("https://gql.twitch.tv/gql", BuildApiQuery(FollowingListHash, new { cursor = "", id = user.Id, limit = 30 }));
        return JsonConvert.DeserializeObject<FollowingList>(await response.Content.ReadAsStringAsync()).Data.User.Follows.Edges.Select(x => new TwitchUser(x.Node.Id, x.Node.Login)).ToList();
    }

    public async Task<List<TwitchUser>> GetFollowedChannelsAsync(TwitchUser user)
    {
        // Uses the same hash as GetFollowersAsync but different variables (after, first = 20, id,
        // name), and parses into the same FollowingList shape.
        var response = await _httpClient.PostAsync("https://gql.twitch.tv/gql", BuildApiQuery(FollowingListHash, new { after = "", first = 20, id = user.Id, name = user.Login }));
        return JsonConvert.DeserializeObject<FollowingList>(await response.Content.ReadAsStringAsync()).Data.User.Follows.Edges.Select(x => new TwitchUser(x.Node.Id, x.Node.Login)).ToList();
    }

    public async Task<bool> HasMatchAsync(string channelName, int channelId)
    {
        var response = await _httpClient.PostAsync($"https://gql.twitch.tv/gql#origin=twilight", BuildApiQuery(UserFollowsHash, new { first = 2, targetLogin = channelName, userID = channelId }));
        var followResponse = JsonConvert.DeserializeObject<UserFollowResponse>(await response.Content.ReadAsStringAsync());
        // The result is true whenever the reply's Follow object is present, and false when it is
        // null.
        return followResponse.Data.User.Follow != null;
    }

    private async Task<List<string>> ResolveNamesAsync(string channelLogin, IEnumerable<int> ids)
    {
        var response = await _httpClient.PostAsync($"https://gql.twitch.tv/gql#origin=twilight", BuildApiQuery(ChatterListHash, new { channelLogin = channelLogin, chunkSize = 1663, count = 1663 }));
        // The reply is read as a JSON array of responses, and the RecentChatters edges of every
        // element are flattened into one list of logins.
        var recentChats = JsonConvert.DeserializeObject<RecentChatResponse[]>(await response.Content.ReadAsStringAsync());
        return recentChats.SelectMany(res => res.Data.Channel.RecentChatters.Edges.Select(r => r.Node.Login)).ToList();
    }

    public async Task<List<string>> GetLoginNamesAsync(string channelLogin)
    {
        // Same request and parsing as ResolveNamesAsync; only the chunkSize and count values
        // differ.
        var response = await _httpClient.PostAsync($"https://gql.twitch.tv/gql#origin=twilight",
                    BuildApiQuery(ChatterListHash, new { channelLogin = channelLogin, chunkSize = 1195, count = 1195 }));
        var recentChats = JsonConvert.DeserializeObject<RecentChatResponse[]>(await response.Content.ReadAsStringAsync());
        return recentChats.SelectMany(res => res.Data.Channel.RecentChatters.Edges.Select(r => r.Node.Login)).ToList();
    }

    public async Task<List<TwitchUser>> GetModeratorsAsync(string login)
    {
        var query = BuildApiQuery(ViewQueryPropertiesHash, new { login = login, returnChatters = true, includeposterComment = true, count = 2, instanceID = "", bufferSize = 2, commentOffset = 0, targetComment = "", videoId = "" });
        // A separate request message is built so that the headers below go on this call only, not
        // on the shared client.
        var request = new HttpRequestMessage(HttpMethod.Post, $"https://gql.twitch.tv/gql#origin=twilight") { Content = query };
        request.Headers.Add("X-Device-Id", "<device-id>");
        request.Headers.Add("Authorization", "OAuth ");
        request.Headers.Add("Client-Integrity", "<client-integrity-token>");
        var response = await _httpClient.SendAsync(request);
        var streamData = JsonConvert.DeserializeObject<StreamDataChatter>(await response.Content.ReadAsStringAsync());
        var subscribers = streamData.Data.User.Stream.ChatSettings.Subscribers.SubscribersInStreamData;
        // Concat keeps order and duplicates: the ChatSettings subscribers come first, then the
        // ChatterViewList entries.
        var chatters = subscribers.Concat(streamData.Data.User.Stream.ChatterViewList.OtherSubscribers).Select(x => new TwitchUser(x.Id, x.Login, x.DisplayName));
        return chatters.ToList();
    }

    public async Task<UserRecord> GetChannelAsync(string login)
    {
        // Same variables and headers as GetModeratorsAsync except count = 10, and the whole
        // UserRecord is returned unmapped.
        var query = BuildApiQuery(ViewQueryPropertiesHash, new { login = login, returnChatters = true, includeposterComment = true, count = 10, instanceID = "", bufferSize = 2, commentOffset = 0, targetComment = "", videoId = "" });
        var request = new HttpRequestMessage(HttpMethod.Post, $"https://gql.twitch.tv/gql#origin=twilight") { Content = query };
        request.Headers.Add("X-Device-Id", "<device-id>");
        request.Headers.Add("Authorization", "OAuth ");
        request.Headers.Add("Client-Integrity", "<client-integrity-token>");
        var response = await _httpClient.SendAsync(request);
        var jsonResult = JsonConvert.DeserializeObject<UserRecord>(await response.Content.ReadAsStringAsync());
        return jsonResult;
    }

    public async Task<Tuple<int, int>> GetRangeAsync(string videoId)
    {
        var response = await _httpClient.PostAsync("https://gql.twitch.tv/gql#origin=twilight",
                                                   BuildApiQuery(VideoCommentMetaDataHash, new { videoId = videoId }));

        var data = JsonConvert.DeserializeObject<VideoCommentMetaDataResponse>(await response.Content.ReadAsStringAsync());
        // Item1 holds CreationTime and Item2 holds LengthSeconds.
        return new Tuple<int, int>(data.Data.Video.CreationTime, data.Data.Video.LengthSeconds);
    }

    public async Task<List<Twitch.Common.Models.Api.Cheermote>> GetCheermotesAsync()
    {
        // The cast makes the variable serialize as JSON null rather than leaving its type unknown.
        var response = await _httpClient.PostAsync("https://gql.twitch.tv/gql#origin=twilight", BuildApiQuery(ChatPropertiesHash, new { channelLogin = (string)null }));
        var chatPropertiesResponse = JsonConvert.DeserializeObject<ChatPropertiesResponse>(await response.Content.ReadAsStringAsync());
        var emoteTemplate = chatPropertiesResponse.Data.EmoteTemplate;
        // Replace changes every "v2" in the template to the emote id, then the animated suffix is
        // appended. For example, template ".../v2/" with id 5 gives ".../5/v2_animated_dark.gif".
        var allEmotes = chatPropertiesResponse.Data.Emotes.Select(e => new Twitch.Common.Models.Api.Cheermote(e.Prefix, emoteTemplate.Replace("v2", e.Id) + "v2_animated_dark.gif")).ToList();
        return allEmotes;
    }

    public async Task<List<TwitchApiEmote>> GetEmotesAsync()
    {
        // The emotesets parameter is sent empty. GetStringAsync throws HttpRequestException on a
        // non-success status, so no parsing happens then.
        var response = await _httpClient.GetStringAsync("https://api.twitch.tv/kraken/chat/emoticon_images?emotesets=");
        var chatResponse = JsonConvert.DeserializeObject<EmoteResponse>(response);
        // Each emoticon keeps its id, set, code and regex as given in the reply.
        var emotes = chatResponse.Emoticons.Select(e => new TwitchApiEmote(e.Id, e.EmoteSet, e.Code, e.Regex)).ToList();
        return emotes;
    }
}
