/*
 * Wraps a shared HttpClient for calls to the Twitch Helix API. AllocateRequest builds each
 * request. Most helpers then pass the response to ParseResponse, which throws a typed exception
 * for any status code not in the ids list and otherwise deserializes the JSON body. SendRequest
 * also adds each method and URI to names, which goes into every thrown exception. The timing
 * methods skip ParseResponse and report only status and round-trip time. SetAccessToken changes
 * the Authorization header for all later requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Exceptions;
using Serilog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
    /// <summary>
    /// Endpoints are appended to this by plain concatenation, so an endpoint starting with a slash
    /// would produce a double slash.
    /// </summary>
    private const string BaseUrl = "https://api.twitch.tv/helix/";
    private const string ClientIdHeader = "Client-ID";

    private readonly string clientId;
    private readonly HttpClient httpClient;

    private string accessToken;

    /// <summary>
    /// Status codes that ParseResponse accepts as success; any code not listed here leads to an
    /// exception.
    /// </summary>
    private readonly List<int> ids;

    /// <summary>
    /// Status codes that ParseResponse reports as RequestErrorException; these are checked before
    /// the specific 400, 401 and 500 cases.
    /// </summary>
    private readonly int[] _failureResponses;

    /// <summary>
    /// Gains one "METHOD URI" entry per SendRequest call and is handed to every exception
    /// ParseResponse throws.
    /// </summary>
    private readonly List<string> names;

    #region Destructor

    /// <summary>
    /// Runs when the garbage collector finalizes this client and disposes the shared HttpClient.
    /// </summary>
    ~TwitchApiClient()
    {
        httpClient.Dispose();
    }

    #endregion

    #region Setter

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAccessToken(string oauth)
    {
        accessToken = oauth;

        // Sets the default Authorization header with the OAuth scheme, so every request sent
        // afterwards through this HttpClient carries the token.
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("OAuth", oauth);
    }

    #endregion

    #region Handle Response

    protected async Task<T> ParseResponse<T>(HttpResponseMessage response)
    {
        // The body is read before the status check so it can be included in any thrown exception.
        var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

        if (!ids.Contains((int)response.StatusCode))
        {
            // Example: if 429 is in _failureResponses but not in ids, the caller gets
            // RequestErrorException and the switch below is never reached.
            if (_failureResponses.Contains((int)response.StatusCode))
                throw new RequestErrorException(content, names, response.StatusCode, response.Headers);

            switch (response.StatusCode)
            {
                case System.Net.HttpStatusCode.BadRequest:
                    // Both 400 and 401 map to BadRequestException; the boolean argument is true
                    // only for 401.
                    throw new BadRequestException(content, names, false, response.Headers);

                case System.Net.HttpStatusCode.Unauthorized:
                    throw new BadRequestException(content, names, true, response.Headers);

                case System.Net.HttpStatusCode.InternalServerError:
                    throw new TwitchUnavailableException(content, names, response.Headers);

                // Any other unlisted status, such as 503, is reported the same way as 500.
                default:
                    throw new TwitchUnavailableException(content, names, response.Headers);
            }
        }

        return JsonConvert.DeserializeObject<T>(content);
    }

    #endregion

    #region Construct URL

    protected async Task<T> SendRequest<T>(string endpoint, string method = "GET", JObject content = null,
        [CallerMemberName] string caller = null)
    {
        var request = AllocateRequest(endpoint, content, method);
        var response = await httpClient.SendAsync(request).ConfigureAwait(false);
        
        // Recorded after sending but before parsing, so the request that failed is already in
        // names when ParseResponse throws.
        names.Add($"{request.Method} {request.RequestUri}");
        
        return await ParseResponse<T>(response).ConfigureAwait(false);
    }

    #endregion

    #region RequestText

    protected async Task<T> RequestText<T>(string endpoint)
    {
        var result = await SendRequest<T>(endpoint);

        return result;
    }

    #endregion

    #region GetPagedList

    /// <summary>
    /// A maxItems of -1 means no limit. Example with maxItems 150 and pages of 100: the first pass
    /// gets 100 items, the second brings the total to 200, the third pass stops at the count check,
    /// and the result is trimmed to 150.
    /// </summary>
    protected async Task<List<T>> GetPagedList<T>(string endpoint, int maxItems = -1)
    {
        var output = new List<T>();
        string after = null;

        while (true)
        {
            // Exit if we have all items
            if (maxItems > -1 && output.Count >= maxItems) break;

            // Request a page
            var requestAddress = endpoint + (after == null ? "" : $"&after={after}");
            var result = await SendRequest<PaginationResult<T>>(requestAddress);

            // Exit if there's nothing in data
            if (result.Data.Count == 0) break;

            // Add the data
            output.AddRange(result.Data);
            
            // Exit the loop if there was only one page
            if (result.Pagination == null || result.Pagination.Cursor == null) break;

            // Otherwise set after to the cursor
            after = result.Pagination.Cursor;
        }

        // Trims the overshoot from the last page. With maxItems 0 the loop exits before any
        // request and an empty list is returned.
        return maxItems == -1 ? output : output.GetRange(0, maxItems < output.Count ? maxItems : output.Count);
    }

    #endregion

    #region CheckStatus

    protected async Task<bool> CheckStatus(string endpoint, JObject content)
    {
        var request = AllocateRequest(endpoint, content, "POST");

        var response = await httpClient.SendAsync(request);
        // Called only for its exceptions; the parsed token is discarded.
        await ParseResponse<JToken>(response);

        // True only for 204 No Content; any other accepted status returns false.
        return response.StatusCode == System.Net.HttpStatusCode.NoContent;
    }

    #endregion

    #region CheckStatus<T>

    protected async Task<T> CheckStatus<T>(string endpoint, JObject content)
    {
        var request = AllocateRequest(endpoint, content, "POST");

        var response = await httpClient.SendAsync(request);
        return await ParseResponse<T>(response);
    }

    #endregion

    #region FetchRaw<T>

    protected async Task<T> FetchRaw<T>(string endpoint)
    {
        return await SendRequest<T>(endpoint);
    }

    #endregion

    #region SendBody<T>

    protected async Task<T> SendBody<T>(string endpoint, JObject content)
    {
        var request = AllocateRequest(endpoint, content, "PUT");

        var response = await httpClient.SendAsync(request);

        return await ParseResponse<T>(response);
    }

    #endregion

    #region PatchResponse<T>

    protected async Task<T> PatchResponse<T>(string endpoint, JObject content)
    {
        var request = AllocateRequest(endpoint, content, "PATCH");

        var response = await httpClient.SendAsync(request);

        return await ParseResponse<T>(response);
    }

    #endregion

    #region PatchResponse

    protected async Task<bool> PatchResponse(string endpoint, JObject content)
    {
        var request = AllocateRequest(endpoint, content, "PATCH");

        var response = await httpClient.SendAsync(request);
        await ParseResponse<JToken>(response);

        return response.StatusCode == System.Net.HttpStatusCode.NoContent;
    }

    #endregion

    #region Download<T>

    protected async Task<T> Download<T>(string endpoint)
    {
        // Sends an HTTP DELETE without a body and parses the reply as T.
        var request = AllocateRequest(endpoint, null, "DELETE");

        var response = await httpClient.SendAsync(request);

        return await ParseResponse<T>(response);
    }

    #endregion

    #region Download

    protected async Task<bool> Download(string endpoint)
    {
        var request = AllocateRequest(endpoint, null, "DELETE");

        var response = await httpClient.SendAsync(request);
        // Throws for unaccepted statuses; otherwise the result depends only on whether the status
        // is 204.
        await ParseResponse<JToken>(response);

        return response.StatusCode == System.Net.HttpStatusCode.NoContent;
    }

    #endregion

    #region FetchSession

    public async Task<ApiResponse> FetchSession()
    {
        var request = AllocateRequest("");

        // Times only SendAsync using DateTime.Now. The response never goes through ParseResponse,
        // so error statuses come back in Status instead of being thrown.
        var start = DateTime.Now;
        var response = await httpClient.SendAsync(request);
        var end = DateTime.Now;

        return new ApiResponse
        {
            Ping = (int)(end - start).TotalMilliseconds,
            Time = start,
            Status = response.StatusCode
        };
    }

    #endregion

    #region GetUserByLogin

    public async Task<TwitchUser> GetUserByLogin(string username)
    {
        // A blank or whitespace login becomes an empty array instead of an entry; the login is
        // passed as the second argument, with null for ids.
        var users = string.IsNullOrWhiteSpace(username) ? new string[] { } : new[] { username };
        var reply = await GetUsers(null, users);

        // Returns null when the reply holds no user.
        return reply.Count > 0 ? reply[0] : null;
    }

    #endregion

    #region GetUserById

    public async Task<TwitchUser> GetUserById(string userId)
    {
        // This local shadows the status-code field of the same name within this method.
        var ids = string.IsNullOrWhiteSpace(userId) ? new string[] { } : new[] { userId };
        var reply = await GetUsers(ids);

        return reply.Count > 0 ? reply[0] : null;
    }

    #endregion

    #region GetChannel

    public async Task<ApiResponse> GetChannel(string endpoint)
    {
        var request = AllocateRequest(endpoint);

        // Same timing pattern as FetchSession, but against the given endpoint.
        var start = DateTime.Now;
        var response = await httpClient.SendAsync(request);
        var end = DateTime.Now;

        return new ApiResponse
        {
            Ping = (int)(end - start).TotalMilliseconds,
            Time = start,
            Status = response.StatusCode
        };
    }

    #endregion

    #region GetFollowers

    public async Task<ApiResponse> GetFollowers(string relativePath)
    {
        var request = AllocateRequest(relativePath);

        var start = DateTime.Now;
        // Ping is truncated to whole milliseconds, and Time is the local time when sending
        // started.
        var response = await httpClient.SendAsync(request);
        var end = DateTime.Now;

        return new ApiResponse
        {
            Ping = (int)(end - start).TotalMilliseconds,
            Time = start,
            Status = response.StatusCode
        };
    }

    #endregion

    private static HttpRequestMessage AllocateRequest(string endpoint, JObject content = null, string method = "GET")
    {
        // The URL is the base URL plus the endpoint text exactly as given, with no encoding added.
        var request = new HttpRequestMessage(new HttpMethod(method), BaseUrl + endpoint);

        // The JObject is serialized with ToString and sent as UTF-8 application/json; without
        // content the request has no body.
        if (content != null)
            request.Content = new StringContent(content.ToString(), Encoding.UTF8, "application/json");

        return request;
    }
}
