/*
 * Wraps the Twitch Helix REST API over one shared HttpClient that carries the Client-ID header
 * and, once SetOauth is called, a bearer token. Every call passes through SendRequest, which
 * resolves the URL, sends the request, records it in logins, and then either returns the response
 * or throws a mapped error. ReadResponseAsync turns the body into the requested type and throws on
 * 429. FetchListAsync walks cursor pages and retries rate-limited pages with a growing delay held
 * in retryCodes, which keeps its values across calls. The public user, channel and stream lookups
 * are thin GETs on top of these helpers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    /// <summary>
    /// This is read on every access, so a change to the environment variable affects later
    /// requests. The default ends in a slash because relative paths are appended to it directly.
    /// </summary>
    private static string BaseUrl => Environment.GetEnvironmentVariable("TWITCH_HELIX_URL") ?? "https://api.twitch.tv/helix/";
    private const string ClientIdHeaderName = "Client-ID";

    private readonly string clientId;
    private readonly HttpClient httpClient;
    private string accessToken;

    private readonly List<int> userIds;
    private readonly int[] retryCodes;
    private readonly List<string> logins;

    public TwitchApiClient(string clientId)
    {
        this.clientId = clientId;
        httpClient = new HttpClient();
        httpClient.DefaultRequestHeaders.Add(ClientIdHeaderName, clientId);
        // These are the statuses that SendRequest returns without throwing, along with 429.
        userIds = new List<int> { 200, 202, 204, 304 };
        // These are rate-limit delays in milliseconds. FetchListAsync waits retryCodes[0], then
        // shifts and doubles the values, so they keep growing for the life of this instance.
        retryCodes = new[] { 500, 1000 };
        // Receives "METHOD uri" for every request that got a response, whatever its status.
        logins = new List<string>();
    }

    /// <summary>
    /// Disposes the shared client when this object is finalized.
    /// </summary>
    ~TwitchApiClient()
    {
        httpClient.Dispose();
    }

    public void SetOauth(string oauth)
    {
        accessToken = oauth;
        // Because this is set as a default header, it applies to every request sent after this
        // call.
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", oauth);
    }

    /// <summary>
    /// Sends one request; a relative url is taken from BaseUrl. Statuses in userIds and 429 (which
    /// the callers handle) come back as they are; any other status throws the error it maps to.
    /// </summary>
    private async Task<HttpResponseMessage> SendRequest(string url, string method, JObject body, string caller = null)
    {
        // A url that starts with "http" is used as is. Otherwise its leading slashes are dropped
        // and it is appended to BaseUrl, so "/users" and "users" both give BaseUrl + "users".
        var request = new HttpRequestMessage(new HttpMethod(method), url.StartsWith("http") ? url : BaseUrl + url.TrimStart('/'));
        if (body != null)
            request.Content = new StringContent(body.ToString(), System.Text.Encoding.UTF8, "application/json");

        var response = await httpClient.SendAsync(request).ConfigureAwait(false);
        logins.Add($"{request.Method} {request.RequestUri}");
        var status = (int)response.StatusCode;
        // A 429 is passed back so that ReadResponseAsync or FetchListAsync can decide how to
        // handle rate limiting.
        if (userIds.Contains(status) || status == 429)
            return response;

        var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        Log.Warning("Request from {Caller} failed [{StatusCode}]: {Content}", caller, status, content);
        // The 401 check runs before the 5xx test, and any other status, such as 400 or 404, falls
        // through to the general error.
        if (status == 401)
            throw new TwitchApiUnauthorized(content);
        if (status >= 500)
            throw new TwitchApiServerError(response.StatusCode, content);
        throw new TwitchApiError(response.StatusCode, content);
    }

    protected async Task<T> ReadResponseAsync<T>(HttpResponseMessage response)
    {
        // A 429 that reaches here, outside FetchListAsync's retry loop, becomes an exception
        // instead of a parse attempt.
        if ((int)response.StatusCode == 429)
            throw new RateLimitExceededException(response);

        // Invariant culture keeps number and date parsing independent of the machine locale, and
        // unknown JSON fields are ignored.
        var jsonConfig = new JsonSerializerSettings
        {
            Culture = System.Globalization.CultureInfo.InvariantCulture,
            NullValueHandling = NullValueHandling.Include,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Double
        };

        var responseReader = await response.Content.ReadAsStringAsync();
        var responseObj = JsonConvert.DeserializeObject<T>(
                responseReader,
                jsonConfig
            );

        return responseObj;
    }

    /// <summary>
    /// CallerMemberName fills caller with the calling method's name for the failure log. The other
    /// helpers pass none, so their failures log a null caller.
    /// </summary>
    protected async Task<T> SendRequestAsync<T>(string url, string method = "GET", JObject body = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = null)
    {
        var response = await SendRequest(url, method, body, caller);

        return await ReadResponseAsync<T>(response);
    }

    protected async Task<T> FetchAsync<T>(string url)
    {
        var response = await SendRequest(url, HttpMethod.Get.ToString(), null);

        return await ReadResponseAsync<T>(response);
    }

    protected async Task<List<T>> FetchListAsync<T>(string url, int limit = -1)
    {
        // Adds the page size as a new or extra query parameter: "streams" becomes
        // "streams?first=100", and "users?id=1" becomes "users?id=1&first=100".
        if (!url.Contains("?"))
            url = $"{url}?";
        else
            url = $"{url}&";

        url = $"{url}first=100";

        // Kept so that each next page is baseUrl plus &after=cursor, instead of stacking one
        // cursor on another.
        var baseUrl = url;

        var responses = new List<T>();

        // A limit below zero means no limit. The check runs only after a whole page, so a limit of
        // 150 with full pages returns 200 items.
        do
        {
            var rateLimited = true;

            HttpResponseMessage response = null;

            while (rateLimited)
            {
                response = await SendRequest(url, HttpMethod.Get.ToString(), null);

                // 429 = RateLimited
                if ((int)response.StatusCode == 429)
                {
                    Log.Warning($"[TWITCH API] {url} rate-limited!");
                    // With the initial {500, 1000}, the first 429 waits 500, the copy gives {500,
                    // 500} and doubling gives {1000, 500}. The next 429 waits 1000 and leaves
                    // {2000, 1000}.
                    var waitTime = retryCodes[0];
                    System.Threading.Thread.Sleep(waitTime);
                    Array.Copy(retryCodes, 0, retryCodes, 1, retryCodes.Length - 1);
                    retryCodes[0] *= 2;
                }
                else
                    rateLimited = false;
            }

            // The page is read as dynamic so pagination and data can be reached without a page
            // model. A null cursor sets url to null and ends the loop.
            var result = await ReadResponseAsync<dynamic>(response);

            url = result.pagination.cursor != null ? $"{baseUrl}&after={result.pagination.cursor}" : null;

            // The data field is turned back into text and parsed again as List<T>, and a null
            // result adds nothing.
            var resultResponses = JsonConvert
                                    .DeserializeObject<List<T>>((string)result.data.ToString());
            if (resultResponses != null)
                responses.AddRange(resultResponses);
        }
        while (url != null && (limit < 0 || responses.Count < limit));

        return responses;
    }

    protected async Task<bool> PostAsync(string url, JObject body)
    {
        var response = await SendRequest(url, HttpMethod.Post.ToString(), body);
        // Returns true only for the 2xx statuses SendRequest lets through. A 304 or 429 gives
        // false, and other statuses throw.
        return response.IsSuccessStatusCode;
    }

    protected async Task<T> PostAsync<T>(string url, JObject body)
    {
        var response = await SendRequest(url, HttpMethod.Post.ToString(), body);

        return await ReadResponseAsync<T>(response);
    }

    protected async Task<T> GetAsync<T>(string url)
    {
        var response = await SendRequest(url, HttpMethod.Get.ToString(), null);

        return await ReadResponseAsync<T>(response);
    }

    protected async Task<T> SendJsonAsync<T>(string url, JObject body)
    {
        // PUT with a JSON body; SendPayloadAsync below sends the same body with PATCH.
        var response = await SendRequest(url, HttpMethod.Put.ToString(), body);

        return await ReadResponseAsync<T>(response);
    }

    protected async Task<T> SendPayloadAsync<T>(string url, JObject body)
    {
        var response = await SendRequest(url, "PATCH", body);

        return await ReadResponseAsync<T>(response);
    }

    protected async Task<bool> ExistsAsync(string url)
    {
        var response = await SendRequest(url, HttpMethod.Get.ToString(), null);
        // Uses the same rule as PostAsync: 200, 202 and 204 give true, 304 and 429 give false, and
        // other statuses throw.
        return response.IsSuccessStatusCode;
    }

    public async Task<TwitchUser> GetCurrentUserAsync()
    {
        // With no query, the Helix users endpoint returns the user the bearer token belongs to.
        var response = await GetAsync<GetUsersResponse>($"{BaseUrl}users");

        return response?.Data.FirstOrDefault();
    }

    public async Task<TwitchUser> GetUserAsync(string id)
    {
        var response = await GetAsync<GetUsersResponse>($"{BaseUrl}users?id={id}");
        var user = response?.Data.FirstOrDefault();

        return user;
    }

    public async Task<TwitchUser> GetUserByLoginAsync(string login)
    {
        GetUsersResponse response = await GetAsync<GetUsersResponse>($"{BaseUrl}users?login={login}");
        TwitchUser user = response?.Data.FirstOrDefault();

        return user;
    }

    public async Task<CachedPage> GetChannelAsync(string broadcasterId)
    {
        var response = await LoadAsync($"{BaseUrl}channels?broadcaster_id={broadcasterId}");

        return response;
    }

    public async Task<CachedPage> GetStreamsAsync(string userLogin)
    {
        var response = await LoadAsync($"{BaseUrl}streams?user_login={userLogin}");

        return response;
    }

    public async Task<IEnumerable<TwitchUser>> GetUsersAsync(IEnumerable<string> ids)
    {
        // Builds repeated id parameters, so ["1","2"] gives users?id=1&id=2. An empty list leaves
        // a bare "users?", which is the same request GetCurrentUserAsync sends.
        var idList = ids.ToArray();
        var url = $"{BaseUrl}users?";

        for (int i = 0; i < idList.Length; i++)
        {
            url += $"id={idList[i]}";

            if (i != idList.Length - 1)
                url += "&";
        }

        var response = await GetAsync<GetUsersResponse>(url);

        return response?.Data;
    }

    /// <summary>
    /// Shared GET for the channel and stream lookups, with the result parsed into CachedPage.
    /// </summary>
    private async Task<CachedPage> LoadAsync(string url)
    {
        return await GetAsync<CachedPage>(url);
    }
}
