/*
 * Wraps calls to the Twitch Helix web API in task-returning methods. Each method packs the
 * instance and its arguments into its own state struct and hands that struct to an
 * AsyncTaskMethodBuilder to run. The public methods fetch streams and users by login or id. The
 * protected and private methods are generic send, get, list, check and JSON helpers for other
 * members of the class. All of them share one HttpClient, whose default Authorization header
 * SetAccessToken replaces, and the finalizer disposes that client.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Twitch.Common.Models;

#nullable enable

public partial class TwitchApiClient
{
    private const string BaseUrl = "https://api.twitch.tv/helix/";
    /// <summary>
    /// Header name under which the application's client id is sent, paired with the clientId field.
    /// </summary>
    private const string ClientIdHeader = "Client-ID";
    private readonly string clientId;
    private readonly HttpClient httpClient;
    /// <summary>
    /// Nullable; holds the latest token passed to SetAccessToken, next to the Authorization header
    /// it was written into.
    /// </summary>
    private string? accessToken;
    private readonly List<int> userIdList;
    private readonly int[] idArray;
    private readonly List<string> nameList;

    /// <summary>
    /// Disposes the shared HttpClient when the garbage collector finalizes this instance; this runs
    /// on the finalizer thread, not on a caller's thread.
    /// </summary>
    ~TwitchApiClient()
    {
        httpClient.Dispose();
    }

    /// <summary>
    /// NoInlining keeps this method as its own call frame, so it appears as a separate entry in
    /// stack traces.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAccessToken(string token)
    {
        accessToken = token;
        // Replacing the default header affects every request sent afterwards through httpClient,
        // including requests other methods have already started; the token is sent as given under
        // the scheme string shown.
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("AuthScheme", token);
    }

    protected Task<T> DeserializeContentAsync<T>(HttpResponseMessage response)
    {
        // The state value starts zeroed, so every field the machine reads must be set before Start
        // below.
        TwitchApiClient.DeserializeContentStateMachine<T> _ = default;
        _.builder = AsyncTaskMethodBuilder<T>.Create();
        _.response = response;
        // Every launcher in this class sets State to -1 immediately before calling Start.
        _.state = -1;
        // Start runs the machine on the calling thread up to its first await that has not
        // completed, so the work begins before this method returns; passing by ref lets the
        // builder advance this same value rather than a copy.
        _.builder.Start<TwitchApiClient.DeserializeContentStateMachine<T>>(ref _);
        // The returned task may already be finished if nothing had to wait.
        return _.builder.Task;
    }

    /// <summary>
    /// When caller is omitted, C# fills it with the calling member's name; a call from
    /// GetUserByLoginAsync, for example, passes "GetUserByLoginAsync". The method argument defaults
    /// to "GET" and payload defaults to null.
    /// </summary>
    protected Task<T> SendRequestAsync<T>(string endpoint, string? method = "GET", JObject? payload = null, [CallerMemberName] string? caller = null)
    {
        TwitchApiClient.SendRequestStateMachine<T> _ = default;
        _.Builder = AsyncTaskMethodBuilder<T>.Create();
        _.Owner = this;
        _.Payload = endpoint;
        _.Endpoint = method;
        _.ResponseJson = payload;
        _.Content = caller;
        _.State = -1;
        // Same launch order as above: fields first, then Start, then the builder's Task.
        _.Builder.Start<TwitchApiClient.SendRequestStateMachine<T>>(ref _);
        return _.Builder.Task;
    }

    protected Task<T> GetValueAsync<T>(string key)
    {
        TwitchApiClient.FetchValueStateMachine<T> _ = default;
        _.Builder = AsyncTaskMethodBuilder<T>.Create();
        _.Client = this;
        _.Key = key;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.FetchValueStateMachine<T>>(ref _);
        return _.Builder.Task;
    }

    protected Task<List<T>> GetListAsync<T>(string path, int limit = -1)
    {
        TwitchApiClient.ListFetchStateMachine2<T> _ = default;
        _.Builder = AsyncTaskMethodBuilder<List<T>>.Create();
        _.Client = this;
        _.Cursor = path;
        _.Limit = limit;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.ListFetchStateMachine2<T>>(ref _);
        return _.Builder.Task;
    }

    /// <summary>
    /// Takes the same inputs as RequestAsync&lt;T&gt;, but the builder yields a bool instead of a
    /// typed value.
    /// </summary>
    [AsyncStateMachine(typeof(TwitchApiClient.BoolRequestStateMachine))]
    protected Task<bool> RequestAsync(string endpoint, JObject payload)
    {
        TwitchApiClient.BoolRequestStateMachine _ = default;
        _.Builder = AsyncTaskMethodBuilder<bool>.Create();
        _.Owner = this;
        _.Endpoint = endpoint;
        _.Payload = payload;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.BoolRequestStateMachine>(ref _);
        return _.Builder.Task;
    }

    /// <summary>
    /// T cannot be inferred from the arguments, so callers must name it, as in
    /// RequestAsync&lt;TwitchUser&gt;(endpoint, payload); a call without a type argument binds to
    /// the bool overload above.
    /// </summary>
    protected Task<T> RequestAsync<T>(string endpoint, JObject payload)
    {
        TwitchApiClient.JsonFetchStateMachine<T> _ = default;
        _.Builder = AsyncTaskMethodBuilder<T>.Create();
        _.Owner = this;
        _.Endpoint = endpoint;
        _.Payload = payload;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.JsonFetchStateMachine<T>>(ref _);
        return _.Builder.Task;
    }

    protected Task<T> GetAsync<T>(string endpoint)
    {
        TwitchApiClient.GetStateMachine<T> _ = default;
        _.Builder = AsyncTaskMethodBuilder<T>.Create();
        _.Owner = this;
        _.Endpoint = endpoint;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.GetStateMachine<T>>(ref _);
        return _.Builder.Task;
    }

    protected Task<T> FetchJsonAsync<T>(string endpoint, JObject payload)
    {
        TwitchApiClient.FetchJsonStateMachine<T> _ = default;
        _.Builder = AsyncTaskMethodBuilder<T>.Create();
        _.Owner = this;
        _.Endpoint = endpoint;
        _.Payload = payload;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.FetchJsonStateMachine<T>>(ref _);
        return _.Builder.Task;
    }

    /// <summary>
    /// Has the same signature as RequestAsync&lt;T&gt; and FetchJsonAsync&lt;T&gt;; the three
    /// differ only in which state machine they start.
    /// </summary>
    protected Task<T> RequestJsonAsync<T>(string endpoint, JObject payload)
    {
        TwitchApiClient.JsonRequestStateMachine2<T> _ = default;
        _.Builder = AsyncTaskMethodBuilder<T>.Create();
        _.Owner = this;
        _.Endpoint = endpoint;
        _.Payload = payload;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.JsonRequestStateMachine2<T>>(ref _);
        return _.Builder.Task;
    }

    [AsyncStateMachine(typeof(TwitchApiClient.EndpointExistsCheck))]
    protected Task<bool> CheckEndpointAsync(string endpoint)
    {
        TwitchApiClient.EndpointExistsCheck _ = default;
        _.Builder = AsyncTaskMethodBuilder<bool>.Create();
        _.Owner = this;
        _.Endpoint = endpoint;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.EndpointExistsCheck>(ref _);
        return _.Builder.Task;
    }

    [AsyncStateMachine(typeof(TwitchApiClient.GetStreamStateMachine))]
    public Task<PageResult?> GetStreamAsync()
    {
        TwitchApiClient.GetStreamStateMachine _ = default;
        // The method is declared to return Task<PageResult?> while the builder is typed
        // PageResult; nullable annotations do not change the runtime type, so the builder's Task
        // is returned directly.
        _.Builder = AsyncTaskMethodBuilder<PageResult>.Create();
        _.Owner = this;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.GetStreamStateMachine>(ref _);
        return _.Builder.Task;
    }

    [AsyncStateMachine(typeof(TwitchApiClient.GetUserByNameStateMachine))]
    public Task<TwitchUser> GetUserByLoginAsync(string login)
    {
        TwitchApiClient.GetUserByNameStateMachine _ = default;
        _.Builder = AsyncTaskMethodBuilder<TwitchUser>.Create();
        _.Owner = this;
        _.Login = login;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.GetUserByNameStateMachine>(ref _);
        return _.Builder.Task;
    }

    [AsyncStateMachine(typeof(TwitchApiClient.GetUserByIdStateMachine))]
    public Task<TwitchUser> GetUserByIdAsync(string userId)
    {
        TwitchApiClient.GetUserByIdStateMachine _ = default;
        _.Builder = AsyncTaskMethodBuilder<TwitchUser>.Create();
        _.Owner = this;
        // The id argument is stored in the machine's Login field.
        _.Login = userId;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.GetUserByIdStateMachine>(ref _);
        return _.Builder.Task;
    }

    [AsyncStateMachine(typeof(TwitchApiClient.LoadUrlStateMachine))]
    public Task<PageResult?> GetStreamByUserLoginAsync(string login)
    {
        TwitchApiClient.LoadUrlStateMachine _ = default;
        _.Builder = AsyncTaskMethodBuilder<PageResult>.Create();
        _.Owner = this;
        // The login argument is stored in the machine's Path field.
        _.Path = login;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.LoadUrlStateMachine>(ref _);
        return _.Builder.Task;
    }

    [AsyncStateMachine(typeof(TwitchApiClient.FetchStateMachine))]
    public Task<PageResult?> GetStreamByUserIdAsync(string userId)
    {
        TwitchApiClient.FetchStateMachine _ = default;
        _.Builder = AsyncTaskMethodBuilder<PageResult>.Create();
        _.Owner = this;
        _.Path = userId;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.FetchStateMachine>(ref _);
        return _.Builder.Task;
    }

    [AsyncStateMachine(typeof(TwitchApiClient.GetUsersByIdsStateMachine))]
    public Task<IEnumerable<TwitchUser>> GetUsersByIdsAsync(IEnumerable<string> userIds)
    {
        TwitchApiClient.GetUsersByIdsStateMachine _ = default;
        _.Builder = AsyncTaskMethodBuilder<IEnumerable<TwitchUser>>.Create();
        _.Owner = this;
        // The sequence is kept by reference and not enumerated in this method; any enumeration
        // happens when the state machine runs.
        _.UserIds = userIds;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.GetUsersByIdsStateMachine>(ref _);
        return _.Builder.Task;
    }

    [AsyncStateMachine(typeof(TwitchApiClient.FetchAccountStateMachine))]
    private Task<PageResult?> FetchStreamAsync(string name)
    {
        TwitchApiClient.FetchAccountStateMachine _ = default;
        _.Builder = AsyncTaskMethodBuilder<PageResult>.Create();
        _.Owner = this;
        // This launcher is private, so only members of this class can start it.
        _.Name = name;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.FetchAccountStateMachine>(ref _);
        return _.Builder.Task;
    }

    [AsyncStateMachine(typeof(TwitchApiClient.FetchUsersStateMachine))]
    private Task<IEnumerable<TwitchUser>> FetchUsersAsync(string login)
    {
        TwitchApiClient.FetchUsersStateMachine _ = default;
        _.Builder = AsyncTaskMethodBuilder<IEnumerable<TwitchUser>>.Create();
        _.Owner = this;
        _.Login = login;
        _.State = -1;
        _.Builder.Start<TwitchApiClient.FetchUsersStateMachine>(ref _);
        return _.Builder.Task;
    }
}
