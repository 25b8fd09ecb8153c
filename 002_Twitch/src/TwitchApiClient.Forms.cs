using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

/// <summary>
/// The request helpers under the other names that the built fragments call them by; each hands
/// on to the one built in TwitchApiClient.38.cs.
/// </summary>
public partial class TwitchApiClient
{
    protected Task<List<T>> GetListAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);

    protected Task<List<T>> FetchItemsAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);

    // api1: users, channels, streams, games, follows, chatters, emotes/badges/cheermotes, token
    protected Task<List<T>> GetAllPagesAsync<T>(string url, int limit = -1) => FetchListAsync<T>(url, limit);
    protected Task<T> GetTwitchDataAsync<T>(string url) => GetAsync<T>(url);
    public Task<List<Twitch.Common.Models.Api.TwitchApiBadge>> GetGlobalBadgesAsync() => GetBadgesAsync();

    // api3: polls, predictions, clips, markers, Guest Star, GraphQL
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

    // api2: the request helpers of TwitchApiClient.5.7 (a per-call token, a ready body or an object sent as JSON)
    protected Task<System.Net.Http.HttpResponseMessage> SendRequestAsync(System.Net.Http.HttpMethod method, string url, string token = null) => SendRequestAsync(method, url, (System.Net.Http.HttpContent)null, token);
    protected Task<System.Net.Http.HttpResponseMessage> SendRequestAsync(System.Net.Http.HttpMethod method, string url, object content, string token = null) => SendRequestAsync(method, url, new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(content), System.Text.Encoding.UTF8, "application/json"), token);
    protected Task<System.Net.Http.HttpResponseMessage> SendRequestAsync(System.Net.Http.HttpMethod method, string url, System.Net.Http.HttpContent content, string token) => httpClient.SendAsync(new System.Net.Http.HttpRequestMessage(method, url) { Content = content, Headers = { Authorization = token == null ? httpClient.DefaultRequestHeaders.Authorization : new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token) } });
    private static T DeserializeApiResponse<T>(System.IO.Stream json) => Newtonsoft.Json.JsonSerializer.CreateDefault().Deserialize<T>(new Newtonsoft.Json.JsonTextReader(new System.IO.StreamReader(json))) ?? System.Activator.CreateInstance<T>(); // an empty body (204) reads as an empty reply
    // api2: the shield mode calls under the names 001 calls them by (GetShieldModeAsync of .5.7)
    public Task<Twitch.Common.Models.Api.ShieldModeStatus> GetShieldModeStatusAsync(string channelId, string userId) => GetShieldModeAsync(channelId, userId);
    public async Task<bool> IsShieldModeActiveAsync(string channelId, string userId) => (await GetShieldModeAsync(channelId, userId))?.IsActive == true;
    // api2: the request helpers of TwitchApiClient.6.2 (paths from the API host root, bodies as JSON text)
    private static string ApiRoot(string path) => path.StartsWith("http") ? path : new System.Uri(new System.Uri(BaseUrl), "/" + path).ToString();
    protected Task<bool> PostApiClient(string path, string body) => PostAsync(ApiRoot(path), string.IsNullOrEmpty(body) ? null : JObject.Parse(body));
    protected Task<T> PostObjectApi<T>(string path, string body, string authKey = null) => PostAsync<T>(ApiRoot(path), string.IsNullOrEmpty(body) ? null : JObject.Parse(body));
    protected Task<T> GetObjectApi<T>(string path, string authKey = null) => GetAsync<T>(ApiRoot(path));
    protected async Task<bool> DeleteApi(string path) => (await SendRequest(ApiRoot(path), "DELETE", null)).IsSuccessStatusCode;
    protected async Task<bool> PatchApi(string path, string body) => (await SendRequest(ApiRoot(path), "PATCH", JObject.Parse(body))).IsSuccessStatusCode;

    // eventsub: the EventSub subscription calls in the forms 003 (TwitchEventSubClient) calls them; built in TwitchApiClient.5.7.cs
    // (GetEventSubsAsync() is built in TwitchApiClient.6.2.cs)
    public Task<Twitch.Common.Models.Api.EventSubResponse> CreateEventSubSubscription(string type, string version, Dictionary<string, string> condition, string sessionId) => CreateEventSubSubscriptionAsync(type, version, condition, sessionId);
    // The stale-subscription cleanup calls the delete under this name (TwitchEventSubClient.9.cs).
    public Task<bool> HasSubscriptionAsync(string subscriptionId) => DeleteEventSubSubscriptionAsync(subscriptionId);
    protected Task<T> StreamChatGqlPostOne<T>(string path, string body) => HttpRequest<T>(System.Net.Http.HttpMethod.Post, path, accessToken, body);
}
