using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

/// <summary>
/// The request helpers and calls under the other names and forms that the built fragments call
/// them by; each hands on to a built member (mostly the core's, TwitchApiClient.Core.cs).
/// </summary>
public partial class TwitchApiClient
{
    protected Task<List<T>> GetListAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);

    protected Task<List<T>> FetchItemsAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);

    // users, channels, streams, games, follows, chatters, emotes/badges/cheermotes, token
    protected Task<List<T>> GetAllPagesAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);
    protected Task<T> GetTwitchDataAsync<T>(string url) => GetAsync<T>(url);
    public Task<List<Twitch.Common.Models.Api.TwitchApiBadge>> GetGlobalBadgesAsync() => GetBadgesAsync();
    // emotes (TwitchApiClient.EmoteSets), emote sets, cheermotes, token, search, streams, videos, ads, analytics, subscriptions
    protected Task<T> GetResourceAsync<T>(string url) => GetAsync<T>(url);
    protected Task<bool> UpdateAsync(string url, JObject body) => PostAsync(url, body);
    protected Task<T> UpdateAsync<T>(string url, JObject body) => PostAsync<T>(url, body);
    protected Task<List<T>> GetHelixPaginatedAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);
    protected Task<ApiItem2> PerformDeviceFlowAuthorisationRequest(string url, string method, JObject body) => SendRequestAsync<ApiItem2>(url, method, body);
    protected Task<T> PerformRevokationRequest<T>(string url, JObject body) => PostAsync<T>(url, body);
    // The keys RevokeAuthorization (TwitchApiClient.GamesAndAuth) may revoke; no copy fills it, so it revokes nothing.
    private readonly HashSet<int> _registeredKeys = new HashSet<int>();
    protected Task<T> GetJsonAsync<T>(string url) => GetAsync<T>(url);
    protected Task<LeaderboardPage> GetLeaderboardPageAsync(string url, int index) => GetAsync<LeaderboardPage>(url + index);
    protected Task<AnalyticsReport> GetAnalyticsReportAsync(string url, int id) => GetReportAsync(url, id);
    // The four parts joined as the other copies of this helper join them (TwitchApiClient.21.3 FetchItems, PageLoader.16 FetchEntriesAsync).
    protected Task<List<ApiItem2>> GetItemsAsync(string first, string second, string third, string fourth) => FetchListAsync<ApiItem2>(first + second + third + fourth);
    protected Task<List<T>> GetPagedListAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);
    protected Task<List<T>> GetManyAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);
    private Task<T> GetAsyncPrivate<T>(string url) => GetAsync<T>(url);
    public Task<IEnumerable<Twitch.Common.Models.TwitchUser>> GetModeratorsAsync(string broadcasterId) => GetModerators(broadcasterId);
    public Task<Twitch.Common.Models.Api.ShieldModeStatus> FetchShieldModeStatus(string broadcasterId, string moderatorId) => GetShieldModeAsync(broadcasterId, moderatorId);
    protected Task<List<Twitch.Common.Models.Api.QueryRecord>> QueryAsync(string first, string second, string third, string fourth) => FetchListAsync<Twitch.Common.Models.Api.QueryRecord>(first + second + third + fourth);
    // Twitch.ChatClient (TwitchChatClient.Channels) loads the emotes of the USERSTATE emote-sets through this name; no Twitch.ClientApi copy defines it.
    public async Task<List<Twitch.Common.Models.Api.TwitchApiEmote>> GetEmoteSetAsync(List<string> emoteSetIds) => (await GetAsync<Twitch.Common.Models.Api.ApiResponse<Twitch.Common.Models.Api.TwitchApiEmote>>("chat/emotes/set?emote_set_id=" + string.Join("&emote_set_id=", emoteSetIds))).Data;

    // polls, predictions, clips, markers, Guest Star, GraphQL
    private string ClientId => clientId;
    private string authToken => accessToken;
    private static string TwitchApiHelixUrl => BaseUrl;
    protected Task<T> Request<T>(string url, JObject body) => PostAsync<T>(url, body);
    protected Task<T> Post<T>(string url, JObject body) => PostAsync<T>(url, body);
    protected Task<T> Get<T>(string url) => GetAsync<T>(url);
    // The shared client already sends the Client-ID and the token's Authorization header.
    protected Task<T> Get<T>(string url, Dictionary<string, string> headers) => GetAsync<T>(url);
    private string _oAuth => accessToken;
    protected Task<T> GetApiCall<T>(string url) => GetAsync<T>(url);
    protected Task<List<T>> QueryApiResult<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);
    protected Task<List<T>> GetSinglePageDataAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);
    protected Task<AnalyticsReport> GetReportAsync(string url, int count) => GetAsync<AnalyticsReport>(url + count);
    protected Task<T> TwitchHelixGenericRequest<T>(string url, JObject body) => PostAsync<T>(url, body);
    protected Task<T> SendApiRequestAsync<T>(string url, string method, JObject body, string caller) => SendRequestAsync<T>(url, method, body, caller);
    protected Task<bool> PostRequestAsync(string url) => PostAsync(url, (JObject)null);
    protected Task<T> SendQueryAsync<T>(string query) => GqlRequest<T>(JObject.Parse(query));

    // the request helpers of TwitchApiClient.Helix (a per-call token, a ready body or an object sent as JSON)
    protected Task<System.Net.Http.HttpResponseMessage> SendRequestAsync(System.Net.Http.HttpMethod method, string url, string token = null) => SendRequestAsync(method, url, (System.Net.Http.HttpContent)null, token);
    protected Task<System.Net.Http.HttpResponseMessage> SendRequestAsync(System.Net.Http.HttpMethod method, string url, object content, string token = null) => SendRequestAsync(method, url, new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(content), System.Text.Encoding.UTF8, "application/json"), token);
    protected Task<System.Net.Http.HttpResponseMessage> SendRequestAsync(System.Net.Http.HttpMethod method, string url, System.Net.Http.HttpContent content, string token) => httpClient.SendAsync(new System.Net.Http.HttpRequestMessage(method, url) { Content = content, Headers = { Authorization = token == null ? httpClient.DefaultRequestHeaders.Authorization : new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token) } });
    private static T DeserializeApiResponse<T>(System.IO.Stream json) => Newtonsoft.Json.JsonSerializer.CreateDefault().Deserialize<T>(new Newtonsoft.Json.JsonTextReader(new System.IO.StreamReader(json))) ?? System.Activator.CreateInstance<T>(); // an empty body (204) reads as an empty reply
    // the shield mode calls under the names Twitch.ChatClient calls them by (GetShieldModeAsync of TwitchApiClient.Helix)
    public Task<Twitch.Common.Models.Api.ShieldModeStatus> GetShieldModeStatusAsync(string channelId, string userId) => GetShieldModeAsync(channelId, userId);
    public async Task<bool> IsShieldModeActiveAsync(string channelId, string userId) => (await GetShieldModeAsync(channelId, userId))?.IsActive == true;
    // the request helpers of TwitchApiClient.GuestStar (paths from the API host root, bodies as JSON text)
    private static string ApiRoot(string path) => path.StartsWith("http") ? path : new System.Uri(new System.Uri(BaseUrl), "/" + path.TrimStart('/')).ToString();
    protected Task<bool> PostApiClient(string path, string body) => PostAsync(ApiRoot(path), string.IsNullOrEmpty(body) ? null : JObject.Parse(body));
    protected Task<T> PostObjectApi<T>(string path, string body, string authKey = null) => PostAsync<T>(ApiRoot(path), string.IsNullOrEmpty(body) ? null : JObject.Parse(body));
    protected Task<T> GetObjectApi<T>(string path, string authKey = null) => GetAsync<T>(ApiRoot(path));
    protected async Task<bool> DeleteApi(string path) => (await SendRequest(ApiRoot(path), "DELETE", null)).IsSuccessStatusCode;
    protected async Task<bool> PatchApi(string path, string body) => (await SendRequest(ApiRoot(path), "PATCH", JObject.Parse(body))).IsSuccessStatusCode;

    // eventsub: the EventSub subscription calls in the forms Twitch.EventSub (TwitchEventSubClient) calls them; built in TwitchApiClient.GuestStar.cs
    // (its create goes through the core's error mapping, which the subscribe's failure paths catch) and TwitchApiClient.Helix.cs
    public Task<Twitch.Common.Models.Api.EventSubResponse> CreateEventSubSubscription(string type, string version, Dictionary<string, string> condition, string sessionId) => CreateEventSubAsync(type, sessionId, condition, version);
    // The stale-subscription cleanup calls the delete under this name (TwitchEventSubClient.Connect.cs).
    public Task<bool> HasSubscriptionAsync(string subscriptionId) => DeleteEventSubSubscriptionAsync(subscriptionId);
    protected Task<T> StreamChatGqlPostOne<T>(string path, string body) => HttpRequest<T>(System.Net.Http.HttpMethod.Post, path, accessToken, body);
    // moderation, VIPs, blocked terms, clear chat, channel-point rewards
    // No file names the PubSub address: the update goes to a placeholder, the way the project marks unreadable text.
    internal Task<bool> PubsubUpdate(string authToken, string pubsubToken, JObject data) => HttpRequest<bool>(System.Net.Http.HttpMethod.Post, "{unreadable-pubsub-address}", authToken, data.ToString());
    // The Exec* helpers of Twitch/ClientApi/TwitchApiClient.ChannelsAndBans.cs: route and method from the name; the "json" entry is the body, the others the query.
    private Task<JObject> Exec(string route, string method, Dictionary<string, string> data) => SendRequestAsync<JObject>(route + "?" + string.Join("&", System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(data, p => p.Key != "json"), p => p.Key + "=" + System.Uri.EscapeDataString(p.Value))), method, data.TryGetValue("json", out var json) ? JObject.Parse(json) : null);
    private Task<JObject> ExecUsersGet(Dictionary<string, string> data) => Exec("users", "GET", data);
    private Task<JObject> ExecModerationBanPost(Dictionary<string, string> data) => Exec("moderation/bans", "POST", data);
    private Task<JObject> ExecModerationUnbanDelete(Dictionary<string, string> data) => Exec("moderation/bans", "DELETE", data);
    private async Task<JObject> ExecStreamGet(string channelId) => (JObject)System.Linq.Enumerable.FirstOrDefault((await GetAsync<JObject>("streams?user_id=" + channelId))["data"]); // the live stream's record; none when offline
    private BotInfo GetBotInfo(string channel) => Task.Run(() => GetUserByLoginAsync(channel)).Result is Twitch.Common.Models.TwitchUser user ? new BotInfo { UserId = user.Id } : null; // the channel's user record; null for an unknown channel
    private System.Action<string> _outputUserInfo;
    private Task<JObject> GetChannelByName(string name) => GetAsync<JObject>(BaseUrl + "../kraken/users?login=" + name); // the older API's user look-up (as TwitchApiClient.17.5 names it), on the Helix host
    private Task<System.Net.Http.HttpResponseMessage> GetResponse(string method, string url, JObject body) => SendRequest(url, method, body);
    // The chatter groups TwitchApiClient.ChatterGroupsAndVips reads, from the Helix chatter list (one group; Helix names no roles there).
    private async Task<ChatterList> GetChattersAsync(string channel) => (await GetChatters(channel)).ToList() is var chatters ? new ChatterList { ChatterCount = chatters.Count, Chatters = new Dictionary<string, List<string>> { ["viewers"] = chatters.Select(c => c.Name).ToList() } } : null;
    // The request helpers of TwitchApiClient.ChatModeration (slugs from the API host root, as "/api/chat/" is written; the caller picks the method).
    protected Task<T> PostJsonAsync<T>(string slug, JObject body) => PostAsync<T>(ApiRoot(slug), body);
    protected Task<ApiLoginEntry> SendCommandAsync(string slug, string method, JObject body) => SendRequestAsync<ApiLoginEntry>(ApiRoot(slug), method, body);
    protected Task<Twitch.Common.Models.Api.ApiItem> SendItemAsync(string slug, string method, string name, JObject body) => SendRequestAsync<Twitch.Common.Models.Api.ApiItem>(ApiRoot(slug), method, body);
    // The request helpers of TwitchApiClient.RewardsAndMarkers (the two-argument form updates: PATCH) and of TwitchApiClient.Redemptions.cs.
    private Dictionary<string, string> Headers => null; // the shared client already sends the Client-ID and the token
    protected Task<T> MakeRequestAsync<T>(string url, Dictionary<string, string> headers, RequestMethod method, JObject body) => SendRequestAsync<T>(url, method.ToString(), body);
    protected Task<T> MakeRequestAsync<T>(string url, JObject body) => MakeRequestAsync<T>(url, Headers, RequestMethod.PATCH, body);
    protected Task<T> Patch<T>(string url, JObject body) => SendPayloadAsync<T>(url, body);
    protected Task<T> Send<T>(string url, JObject body) => PostAsync<T>(url, body);
    protected Task<PageItem> UpdateReward(string route, string name, JObject body) => SendPayloadAsync<PageItem>(route + name, body);
    // The request helpers of TwitchApiClient.PredictionsAndClips (replies as JSON objects; an empty 204 reply is null).
    private static string ClientAPI => BaseUrl.TrimEnd('/');
    private static void ValidateParameters(params string[] values) { if (values.Any(string.IsNullOrEmpty)) throw new System.ArgumentException("A parameter is empty."); }
    protected Task<JObject> GetRequest(string url) => GetAsync<JObject>(url);
    protected Task<JObject> PostAuthRequest(string url, string content) => PostAsync<JObject>(url, JObject.Parse(content));
    protected Task<JObject> PatchAuthRequest(string url, string content) => SendPayloadAsync<JObject>(url, JObject.Parse(content));
    protected Task<JObject> DeleteAuthRequest(string url) => SendRequestAsync<JObject>(url, "DELETE");
    private async Task<Twitch.Common.Models.Api.Poll> SetModifyPoll(Twitch.Common.Models.Api.CreatePoll poll, bool create) => (await SendRequestAsync<Twitch.Common.Models.Api.ApiResponse<Twitch.Common.Models.Api.Poll>>("polls", create ? "POST" : "PATCH", JObject.FromObject(poll))).Data.FirstOrDefault();
    private async Task<int> GetGameInfo(string name) => int.TryParse((string)(await GetAsync<JObject>("games?name=" + System.Uri.EscapeDataString(name)))["data"]?.FirstOrDefault()?["id"], out var id) ? id : 0;
    // The request helpers of TwitchApiClient.ChannelRoles (a grant is a POST) and TwitchApiClient.ClipVideo.
    protected Task<bool> SendRequestAsync(string path) => PostAsync(path, (JObject)null);
    protected Task<T> PatchAsync<T>(string path, JObject body) => SendPayloadAsync<T>(path, body);
    protected Task<ApiItem2> PatchEntry(string endpoint, string key, JObject body) => SendPayloadAsync<ApiItem2>(endpoint + key, body);
    protected Task<bool> HttpPost(string path) => PostAsync(path, (JObject)null);
    // The request helpers of TwitchApiClient.LegacyLookups (a list reply's records; the single form takes the first).
    protected Task<List<T>> DoTwitchGetRequestAsync<T>(string url, int apiV) => FetchListAsync<T>(url);
    protected async Task<Twitch.Common.Models.Api.ChannelInfo> DoTwitchGetSingleRequestAsync(string url) => (await FetchListAsync<Twitch.Common.Models.Api.ChannelInfo>(url)).FirstOrDefault();
    // the chat client's API helpers (Twitch.ChatClient's TwitchChatClient.Moderation / .Interface) under the names they call.
    public Task<Twitch.Common.Models.Api.ShieldModeStatus> FetchShieldModeStatus(string broadcasterId, string moderatorId, bool enabled) => UpdateShieldModeAsync(broadcasterId, moderatorId, enabled);
    // TwitchChatClient.Moderation's CheckModerator calls this form with (own id, recipient, text): the whisper send (IrcClient.2 WhisperAsync's form).
    public Task<bool> CheckModeratorAsync(string fromUserId, string toUserId, string message) => SendWhisperAsync(fromUserId, toUserId, message);
    public Task<Twitch.Common.Models.Api.CharityData> FetchCharityData(string channelId) => GetCharityAsync(channelId);
    // the follow and moderator checks of Twitch.ChatClient's TwitchChatClient.UserChecks (channel, user), in the order of TwitchApiClient.Helix's IsFollowingAsync/CheckModeratorAsync.
    public Task<bool> CheckFollowingAsync(string channelId, string userId) => IsFollowingAsync(userId, channelId);
    public Task<bool> CheckModerationAsync(string channelId, string userId) => CheckModeratorAsync(channelId, userId);
}

// The helper forms that the fragments TwitchApiClient.SetGameAndChat, TwitchApiClient.Emotes and TwitchApiClient.Follows call.
public partial class TwitchApiClient
{
    protected Task<List<T>> GetResultListAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);
    protected Task<T> PostCallAsync<T>(string url, JObject body) => PostAsync<T>(url, body);
    private async Task<bool> UpdateChannelGame(string channelId, string gameId) => (await SendRequest("channels?broadcaster_id=" + channelId, "PATCH", new JObject { ["game_id"] = gameId })).IsSuccessStatusCode;
    // The name check of the other copies of the name-list post (ApiClient.27, Twitch.ClientApi.7 IsLongName): longer than 25.
    private static bool IsInvalidName(string name) => name.Length > 25;
    // TwitchApiClient.Emotes's follower list: the shared client already sends the client id and token; the broadcaster is the followed one.
    protected Task<List<ApiItem2>> GetAsyncChange(string authToken, string broadcasterId, string clientId, string url) => FetchListAsync<ApiItem2>(url + "to_id=" + broadcasterId);
    // TwitchApiClient.Follows: the client's own user (the token's), and the follow counts as the follow list's total.
    private string MyId => GetCurrentUserAsync().GetAwaiter().GetResult()?.Id;
    private Task<int> GetFollowersAmount(string userId) => GetTotalCount("users/follows?to_id=" + userId);
    private Task<int> GetFollowingAmount(string userId) => GetTotalCount("users/follows?from_id=" + userId);
}
