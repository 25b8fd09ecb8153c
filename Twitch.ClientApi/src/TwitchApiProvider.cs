/*
 * Wraps calls to the Twitch Helix API behind task-returning methods that share one HttpClient.
 * Every method follows one pattern: it copies its arguments, and usually this instance, into a
 * state-machine struct, sets its state to -1, starts it through an AsyncTaskMethodBuilder and
 * returns the builder's task. The request logic therefore runs in each machine's MoveNext, not in
 * these methods. The protected overloads take endpoints and JSON bodies; the public ones take user
 * names, ids and paths. SetLogin changes the client's Authorization header, so it affects every
 * request sent after it.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

/// <summary>
/// Client for interacting with the public Twitch API
/// </summary>
public partial class TwitchApiProvider
{
    private const string ApiBaseUrl = "https://api.twitch.tv/helix/";

    private const string ClientIdHeader = "Client-ID";
    private readonly string clientId;
    /// <summary>
    /// Shared by every request, so headers set on it apply to all machines that send through it.
    /// </summary>
    private readonly HttpClient _client;
    private string userLogin;

    private readonly List<int> userIds;
    private readonly int[] gameIds;
    private readonly List<string> names;

    /// <summary>
    /// Disposes the shared client only when the garbage collector finalizes this instance, so the
    /// client lives as long as the provider.
    /// </summary>
    ~TwitchApiProvider()
    {
        _client.Dispose();
    }

    /// <summary>
    /// Keeps SetLogin as its own frame rather than inlined into callers.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetLogin(string oauth)
    {
        userLogin = oauth;

        // Replaces any earlier Authorization value on the shared client. The scheme comes from
        // Module.s and the token is sent unchanged as the parameter, so calling SetLogin again
        // switches credentials for all later requests.
        _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(Module.s<string>(-1607018650), oauth);
    }

    /// <summary>
    /// Unlike the other helpers, this passes no owner to its machine, only the response it was
    /// given.
    /// </summary>
    protected Task<T> _getIfExists<T>(HttpResponseMessage response)
    {
        ReadJsonResponseStateMachine<T> _getIfExists = default;
        _getIfExists.Builder = AsyncTaskMethodBuilder<T>.Create();
        _getIfExists.Response = response;
        // -1 marks the machine as not started; Start then runs it on the calling thread up to its
        // first await that does not complete at once.
        _getIfExists.State = -1;
        _getIfExists.Builder.Start(ref _getIfExists);
        return _getIfExists.Builder.Task;
    }

    /// <summary>
    /// With C# overload rules, a call with one string argument binds to the single-parameter
    /// overload, not here, so callers reach this one by passing a method or body.
    /// </summary>
    protected Task<T> _getIfExists<T>(string endpoint, string method = "GET", JObject content = null, [CallerMemberName] string caller = null)
    {
        RequestStateMachine<T> _getIfExists = default;
        _getIfExists.builder = AsyncTaskMethodBuilder<T>.Create();
        _getIfExists.owner = this;
        _getIfExists.endpoint = endpoint;
        // The HTTP method string travels in the baseUrl field and the caller name in contentType.
        _getIfExists.baseUrl = method;
        _getIfExists.body = content;
        // Unless passed explicitly, caller holds the name of the calling member.
        _getIfExists.contentType = caller;
        _getIfExists.state = -1;
        _getIfExists.builder.Start(ref _getIfExists);
        return _getIfExists.builder.Task;
    }

    /// <summary>
    /// Chosen for any call with exactly one string argument, since it needs no optional parameters.
    /// </summary>
    protected Task<T> _getIfExists<T>(string proxyUrl)
    {
        GenericRequestMachine2<T> _getIfExists = default;
        _getIfExists.Builder = AsyncTaskMethodBuilder<T>.Create();
        _getIfExists.Owner = this;
        _getIfExists.Name = proxyUrl;
        _getIfExists.State = -1;
        _getIfExists.Builder.Start(ref _getIfExists);
        return _getIfExists.Builder.Task;
    }

    /// <summary>
    /// Returns a list rather than a single value; a call must pass limit to land here instead of
    /// the one-string overload.
    /// </summary>
    protected Task<List<T>> _getIfExists<T>(string link, int limit = -1)
    {
        FetchPagedMachine<T> _getIfExists = default;
        _getIfExists.Builder = AsyncTaskMethodBuilder<List<T>>.Create();
        _getIfExists.Owner = this;
        _getIfExists.BasePath = link;
        // -1 is passed through unchanged when no limit is given.
        _getIfExists.MinCount = limit;
        _getIfExists.State = -1;
        _getIfExists.Builder.Start(ref _getIfExists);
        return _getIfExists.Builder.Task;
    }

    /// <summary>
    /// Completes with a bool, while the generic _put below completes with the parsed type.
    /// </summary>
    [AsyncStateMachine(typeof(BoolRequestMachine))]
    protected Task<bool> _put(string endpoint, JObject body)
    {
        BoolRequestMachine _put = default;
        _put.Builder = AsyncTaskMethodBuilder<bool>.Create();
        _put.Owner = this;
        _put.Endpoint = endpoint;
        _put.Payload = body;
        _put.State = -1;
        _put.Builder.Start(ref _put);
        return _put.Builder.Task;
    }

    protected Task<T> _put<T>(string endpoint, JObject body)
    {
        GenericResponseMachine<T> _put = default;
        _put.Builder = AsyncTaskMethodBuilder<T>.Create();
        _put.Owner = this;
        // The endpoint is handed over in the machine's ChannelName field.
        _put.ChannelName = endpoint;
        _put.Payload = body;
        _put.State = -1;
        _put.Builder.Start(ref _put);
        return _put.Builder.Task;
    }

    /// <summary>
    /// Takes no body, unlike the overload below, which also carries a JSON payload.
    /// </summary>
    protected Task<T> _create<T>(string endpoint)
    {
        GetJsonStateMachine<T> _create = default;
        _create.Builder = AsyncTaskMethodBuilder<T>.Create();
        _create.Owner = this;
        _create.Url = endpoint;
        _create.State = -1;
        _create.Builder.Start(ref _create);
        return _create.Builder.Task;
    }

    protected Task<T> _create<T>(string endpoint, JObject body)
    {
        PutJsonStateMachine<T> _create = default;
        _create.Builder = AsyncTaskMethodBuilder<T>.Create();
        _create.Owner = this;
        _create.Url = endpoint;
        _create.Payload = body;
        _create.State = -1;
        _create.Builder.Start(ref _create);
        return _create.Builder.Task;
    }

    protected Task<T> _send<T>(string endpoint, JObject body)
    {
        GenericRequestMachine<T> _send = default;
        _send.Builder = AsyncTaskMethodBuilder<T>.Create();
        _send.Owner = this;
        // As with the generic _put, the endpoint goes into ChannelName.
        _send.ChannelName = endpoint;
        _send.Payload = body;
        _send.State = -1;
        _send.Builder.Start(ref _send);
        return _send.Builder.Task;
    }

    /// <summary>
    /// Completes with a bool and sends no body, only the endpoint.
    /// </summary>
    [AsyncStateMachine(typeof(DeleteStateMachine))]
    protected Task<bool> _delete(string endpoint)
    {
        DeleteStateMachine _delete = default;
        _delete.Builder = AsyncTaskMethodBuilder<bool>.Create();
        _delete.Owner = this;
        _delete.Endpoint = endpoint;
        _delete.State = -1;
        _delete.Builder.Start(ref _delete);
        return _delete.Builder.Task;
    }

    /// <summary>
    /// Needs no input beyond this instance.
    /// </summary>
    [AsyncStateMachine(typeof(PendingLoader))]
    public Task<Page> GetAsAdmin()
    {
        PendingLoader getAsAdmin = default;
        getAsAdmin.builder = AsyncTaskMethodBuilder<Page>.Create();
        getAsAdmin.owner = this;
        getAsAdmin.state = -1;
        getAsAdmin.builder.Start(ref getAsAdmin);
        return getAsAdmin.builder.Task;
    }

    [AsyncStateMachine(typeof(ConcatAndLoadStateMachine))]
    public Task<Viewer> GetUser(string username)
    {
        ConcatAndLoadStateMachine getUser = default;
        getUser.Builder = AsyncTaskMethodBuilder<Viewer>.Create();
        getUser.Owner = this;
        getUser.Suffix = username;
        getUser.State = -1;
        getUser.Builder.Start(ref getUser);
        return getUser.Builder.Task;
    }

    [AsyncStateMachine(typeof(PrefixedLoadStateMachine))]
    public Task<Viewer> GetUserById(string channelId)
    {
        PrefixedLoadStateMachine getUserById = default;
        getUserById.Builder = AsyncTaskMethodBuilder<Viewer>.Create();
        getUserById.Owner = this;
        getUserById.Key = channelId;
        getUserById.State = -1;
        getUserById.Builder.Start(ref getUserById);
        return getUserById.Builder.Task;
    }

    [AsyncStateMachine(typeof(KeyStateMachine))]
    public Task<Page> GetUserEmotes(string userId)
    {
        KeyStateMachine getUserEmotes = default;
        getUserEmotes.Builder = AsyncTaskMethodBuilder<Page>.Create();
        getUserEmotes.Owner = this;
        getUserEmotes.Key = userId;
        getUserEmotes.State = -1;
        getUserEmotes.Builder.Start(ref getUserEmotes);
        return getUserEmotes.Builder.Task;
    }

    [AsyncStateMachine(typeof(LoadPageFallbackState))]
    public Task<Page> GetPage(string path)
    {
        LoadPageFallbackState getPage = default;
        getPage.Builder = AsyncTaskMethodBuilder<Page>.Create();
        getPage.Owner = this;
        getPage.Path = path;
        getPage.State = -1;
        getPage.Builder.Start(ref getPage);
        return getPage.Builder.Task;
    }

    [AsyncStateMachine(typeof(KeyListStateMachine))]
    public Task<IEnumerable<Viewer>> GetUsersById(IEnumerable<string> idList)
    {
        KeyListStateMachine getUsersById = default;
        getUsersById.Builder = AsyncTaskMethodBuilder<IEnumerable<Viewer>>.Create();
        getUsersById.Owner = this;
        getUsersById.Parts = idList;
        getUsersById.State = -1;
        getUsersById.Builder.Start(ref getUsersById);
        return getUsersById.Builder.Task;
    }

    [AsyncStateMachine(typeof(FirstPageStateMachine))]
    private Task<Page> _getUsersFromApi(string endpoint)
    {
        FirstPageStateMachine getUsersFromApi = default;
        getUsersFromApi.Builder = AsyncTaskMethodBuilder<Page>.Create();
        getUsersFromApi.Owner = this;
        getUsersFromApi.Key = endpoint;
        getUsersFromApi.State = -1;
        getUsersFromApi.Builder.Start(ref getUsersFromApi);
        return getUsersFromApi.Builder.Task;
    }
}
