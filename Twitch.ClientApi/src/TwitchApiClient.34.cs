/*
 * Wraps an HttpClient for calls to the Twitch Helix REST API and turns relative routes into
 * JSON-decoded results. Every request goes through SendRequest, which adds BaseUrl, sends the
 * request, accepts only the status codes in ids and passes the body to ReadResponse for
 * deserialization. A failure gives default(T) rather than an exception from the status. The
 * protected wrappers only choose the HTTP verb, while FetchList pages through results by offset
 * and cursor. SetLogin puts the Authorization header on the shared client, so it should run before
 * calls that need credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Models;

public partial class TwitchApiClient {
    #region Private Variables

    private const string BaseUrl = "https://api.twitch.tv/helix/";
    private const string ClientIdHeader = "Client-ID";
    private readonly string clientId;
    private readonly HttpClient httpClient;
    private string oauthToken;
    private readonly List<int> userIds;
    /// <summary>
    /// HTTP statuses treated as success are 200 OK, 202 Accepted, 204 No Content and 304 Not
    /// Modified; any other status is logged and gives default.
    /// </summary>
    private readonly int[] ids = {
        200, 202, 204, 304
    };

    private readonly List<string> specialUserIds;

    #endregion

    #region Object Overrides

    /// <summary>
    /// Disposes the shared HttpClient when the instance is finalized.
    /// </summary>
    ~TwitchApiClient() {
        httpClient.Dispose();
    }

    #endregion

    #region Public Accessors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetLogin(string oauthToken) {
        this.oauthToken = oauthToken;
        // Setting the header on DefaultRequestHeaders makes every later request from this client
        // carry the token until SetLogin is called again.
        var defaultRequestHeaders = httpClient.DefaultRequestHeaders;
        defaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UNREADABLE", oauthToken);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns default for a null response, a blank body or a JSON object with no properties, and
    /// logs a warning for the empty object. Otherwise the parsed object is serialized again and
    /// deserialized into T. JObject.Parse expects an object, so a body whose top level is an array
    /// throws instead.
    /// </summary>
    protected async Task<T> ReadResponse<T>(HttpResponseMessage response) {
        if (response == null) {
            return default;
        }

        var responseBody = await response.Content.ReadAsStringAsync();
        if (string.IsNullOrWhiteSpace(responseBody)) {
            return default;
        }

        var classelenmeyenHataBasarisizOldu = JObject.Parse(responseBody);
        if (classelenmeyenHataBasarisizOldu.HasValues) {
            return JsonConvert.DeserializeObject<T>(classelenmeyenHataBasarisizOldu.ToString());
        }

        Log.Warning("Request failed [{StatusCode} {ReasonPhrase}]: {ResponseBody}",
            response.StatusCode, response.ReasonPhrase, responseBody);
        return default;
    }

    /// <summary>
    /// Method used for Get operations.
    /// </summary>
    /// <typeparam name="T">Return type of the result.</typeparam>
    /// <param name="request">The parent route.</param>
    /// <returns>The payload, null if anything was incorrect.</returns>
    protected Task<T> FetchResource<T>(string request) {
        return SendRequest<T>(request);
    }

    protected async Task<T> SendRequest<T>(string request, string method = "GET", JObject content = null, [CallerMemberName] string callerName = null) {
        request = $"{BaseUrl}{request}";
        var httpMethod = new HttpMethod(method);
        var requestMessage = new HttpRequestMessage(httpMethod, request);
        // Only PUT attaches a JSON body; content is ignored for the other verbs.
        if (method == "PUT") {
            requestMessage.Content = new StringContent(content.ToString());
            requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
        }

        var response = await httpClient.SendAsync(requestMessage);
        var responseBody = await response.Content.ReadAsStringAsync();

        // A status outside ids skips ReadResponse, so the caller gets default(T) and only the log
        // entry records the failure.
        if (ids.Contains((int)response.StatusCode)) {
            return await ReadResponse<T>(response);
        }

        Log.Warning("Request from {CallerName} failed [{StatusCode}]: {ResponseBody}", callerName, response.StatusCode, responseBody);

        return default;
    }

    protected async Task<List<T>> FetchList<T>(string request, int offset = -1) {
        var result = new List<T>();
        // -1 is the default marker and means start at offset 0.
        if (offset == -1) {
            offset = 0;
        }

        var hasNext = true;
        string cursor = null;
        while (hasNext) {
            // The route must already hold a query, because parameters are appended with &. For
            // example, users?login=a with 20 items on the first page becomes
            // users?login=a&offset=0 and then users?login=a&offset=20&after=<cursor>.
            var pageRequest = string.IsNullOrEmpty(cursor) ? $"{request}&offset={offset}" : $"{request}&offset={offset}&after={cursor}";
            var data = await SendRequest<TwitchDataList<T>>(pageRequest);
            // The loop stops on a failed request, an empty page or a missing cursor, and the items
            // gathered so far are still returned.
            if (data != null && data.data.Count > 0) {
                result.AddRange(data.data);
                offset = offset + data.data.Count;
                hasNext = !string.IsNullOrEmpty(data.pagination?.cursor);
                cursor = data.pagination?.cursor;
            }
            else {
                hasNext = false;
            }
        }

        return result;
    }

    protected async Task<bool> ValidateScopes(string request, JObject content) {
        var result = await SendRequest<JObject>(request, "PUT", content);
        // True only when the PUT got an accepted status and a body that is a non-empty JSON
        // object.
        return result != null;
    }

    protected Task<T> ValidateScopes<T>(string request, JObject content) {
        return SendRequest<T>(request, "PUT", content);
    }

    protected Task<T> DeleteEntry<T>(string id) {
        // id is used as the whole route under BaseUrl, with no query added.
        return SendRequest<T>($"{id}", "DELETE");
    }

    protected Task<T> QueryItems<T>(string request, JObject content) {
        return SendRequest<T>(request, "PUT", content);
    }

    protected Task<T> ScanItems<T>(string request, JObject content) {
        return SendRequest<T>(request, "PUT", content);
    }

    /// <summary>
    /// Yields false when the request fails or the body is empty.
    /// </summary>
    protected Task<bool> ScanItems(string request, JObject content) {
        return SendRequest<bool>(request, "PUT", content);
    }

    protected Task<T> RemoveEntry<T>(string request) {
        return SendRequest<T>(request, "DELETE");
    }

    protected Task<bool> RemoveEntry(string request) {
        return SendRequest<bool>(request, "DELETE");
    }

    #endregion

    #region Public Methods

    public async Task<ApiResult> GetCurrentUserAsync() {
        // The route has no query parameters, so the user that comes back depends on the token set
        // by SetLogin.
        var users = await FetchResource<TwitchDataList<ApiResult>>("users");
        // users?.data.Any() is null when the request failed, and null != true holds, so both a
        // failed request and an empty list return null.
        return users?.data.Any() != true ? null : users.data[0];
    }

    public async Task<TwitchUser> GetUserByLoginAsync(string username) {
        var usernames = await GetUsersByLoginsAsync(new[] {
            username
        });

        // With one name the list is never empty, because GetUsersByLoginsAsync adds a placeholder
        // for unmatched names. A missing login therefore returns a TwitchUser with only UserName
        // set.
        var usernames2 = usernames as IList<TwitchUser> ?? usernames.ToList();
        return !usernames2.Any() ? null : usernames2.First();
    }

    public async Task<TwitchUser> GetUserByIdAsync(string username) {
        var user = await FetchResource<TwitchDataList<TwitchUser>>($"users?id={username}");

        return user?.data.Any() != true ? null : user.data[0];
    }

    public async Task<ApiResult> GetStreamAsync(string username) {
        // Looks up a user record by login and returns the first match or null.
        var response = await FetchResource<TwitchDataList<ApiResult>>($"users?login={username}");
        return response?.data.Any() != true ? null : response?.data[0];
    }

    public async Task<ApiResult> GetChannelAsync2(string uid) {
        var response = await FetchResource<TwitchDataList<ApiResult>>($"users?id={uid}");
        return response?.data.Any() != true ? null : response?.data[0];
    }

    public async Task<IEnumerable<TwitchUser>> GetUsersByLoginsAsync(IEnumerable<string> usernames) {
        var enumerable = usernames as string[] ?? usernames.ToArray();
        // Each name adds login=name&, so [a, b] yields users?login=a&login=b& with a trailing
        // ampersand, and an empty input sends plain users?.
        var queryString = "users?";
        foreach (var username in enumerable) {
            queryString = $"{queryString}login={username}&";
        }

        var response = await FetchResource<TwitchDataList<TwitchUser>>(queryString);

        // When the request fails, every requested name comes back as a placeholder that holds only
        // UserName.
        if (response == null) {
            var users = enumerable.Select(name => new TwitchUser { UserName = name });
            return users;
        }

        var users2 = response.data;
        var twitchUsers = users2.ToList();
        foreach (var name in enumerable) {
            var contains = false;
            foreach (var user in twitchUsers) {
                // The match is case-sensitive, so a login returned with different casing counts as
                // missing and also gets a placeholder. A repeated name gets one placeholder, since
                // the second pass finds the first one.
                if (string.Equals(user.UserName, name)) {
                    contains = true;
                    break;
                }
            }

            if (!contains) {
                twitchUsers.Add(new TwitchUser { UserName = name });
            }
        }

        return twitchUsers;
    }

    #endregion
}
