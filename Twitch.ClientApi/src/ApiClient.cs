/*
 * Holds an HttpClient and a bearer token, and exposes async helpers that hand their arguments to
 * per-call state-machine structs. Each wrapper fills a default struct, stores this as its owner or
 * client so the machine can reach the instance's fields, sets State to -1 and starts it through
 * AsyncTaskMethodBuilder. The caller gets the builder's Task, which completes when the machine
 * sets its result or faults. The public profile and viewer methods sit beside protected request
 * helpers of the same shape.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

/// <summary>
/// Represents Twitch's main API point.
/// <para>See: https://dev.twitch.tv/docs/api/reference</para>
/// </summary>
public partial class ApiClient
{
    private const string BaseUrl = "https://api.twitch.tv/helix/";
    /// <summary>
    /// Name of the request header this constant labels; it is not read anywhere in this class body.
    /// </summary>
    private const string ClientIdHeader = "Client-ID";

    private readonly string clientId;
    private readonly HttpClient httpClient;
    /// <summary>
    /// Null until SetAccessToken runs, and replaced on each later call; state machines that are
    /// handed this instance can read it.
    /// </summary>
    private string accessToken;

    private readonly List<int> userIds;

    private readonly int[] channelIds;
    private readonly List<string> userNames;

    /// <summary>
    /// Runs on the finalizer thread at a time set by garbage collection, so the HttpClient is
    /// handed to DisposeInvoker only after the object becomes unreachable, not when the caller
    /// finishes with it.
    /// </summary>
    ~ApiClient()
    {
        DisposeInvoker(httpClient);
    }

    /// <summary>
    /// NoInlining keeps this method as its own frame in the JIT, so it never merges into a caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAccessToken(string token)
    {
        // The field is set before the header, so anything reading accessToken already sees the new
        // value while the header is being replaced. For token "abc", CreateAuthHeader gets the two
        // pieces "Bearer " and "abc".
        accessToken = token;
        SetAuthorization(GetRequestHeaders(httpClient), CreateAuthHeader("Bearer ", token));
    }

    /// <summary>
    /// The response object is only stored on the machine; Start runs it synchronously until its
    /// first await that has not finished, so part of the work can happen before this method
    /// returns.
    /// </summary>
    protected Task<T> ParseResponse<T>(HttpResponseMessage response)
    {
        ApiClient.ParseResponseStateMachine<T> stateMachine = default(ApiClient.ParseResponseStateMachine<T>);
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Response = response;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// When caller is omitted, CallerMemberName fills it with the name of the member that made the
    /// call, so one helper can tell its callers apart without an explicit argument.
    /// </summary>
    protected Task<T> SendRequest<T>(string url, string method = "GET", JObject payload = null, [CallerMemberName] string caller = null)
    {
        ApiClient.FetchStateMachine<T> stateMachine = default(ApiClient.FetchStateMachine<T>);
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Owner = this;
        stateMachine.Endpoint = url;
        stateMachine.RequestUrl = method;
        stateMachine.Payload = payload;
        stateMachine.AccessToken = caller;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    protected Task<T> GetData<T>(string key)
    {
        ApiClient.GetDataStateMachine<T> stateMachine = default(ApiClient.GetDataStateMachine<T>);
        stateMachine.builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.owner = this;
        stateMachine.key = key;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    /// <summary>
    /// minimumCount defaults to -1 and is passed to the machine unchanged, along with the url as
    /// its baseUrl.
    /// </summary>
    protected Task<List<T>> GetList<T>(string url, int minimumCount = -1)
    {
        ApiClient.GetListStateMachine<T> stateMachine = default(ApiClient.GetListStateMachine<T>);
        stateMachine.builder = AsyncTaskMethodBuilder<List<T>>.Create();
        stateMachine.client = this;
        stateMachine.baseUrl = url;
        stateMachine.minimumCount = minimumCount;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    /// <summary>
    /// The AsyncStateMachine attribute records the machine type for debuggers and tools. A call
    /// without a type argument, such as Send(url, payload), binds to this bool overload.
    /// </summary>
    [AsyncStateMachine(typeof(BoolJsonRequestWithoutPayloadStateMachine))]
    protected Task<bool> Send(string url, JObject payload)
    {
        ApiClient.BoolJsonRequestWithoutPayloadStateMachine stateMachine = default(ApiClient.BoolJsonRequestWithoutPayloadStateMachine);
        stateMachine.builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.client = this;
        stateMachine.endpoint = url;
        stateMachine.body = payload;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    /// <summary>
    /// T cannot be inferred from the arguments, so callers must write it, as in
    /// Send&lt;Viewer&gt;(url, payload); leaving it out selects the bool overload instead.
    /// </summary>
    protected Task<T> Send<T>(string url, JObject payload)
    {
        ApiClient.GenericJsonRequestStateMachine<T> stateMachine = default(ApiClient.GenericJsonRequestStateMachine<T>);
        stateMachine.builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.client = this;
        stateMachine.body = payload;
        stateMachine.state = -1;
        stateMachine.endpoint = url;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    /// <summary>
    /// Only the url is stored, so whatever the machine sends takes no body from this call.
    /// </summary>
    protected Task<T> Get<T>(string url)
    {
        ApiClient.FetchStateMachine3<T> stateMachine = default(ApiClient.FetchStateMachine3<T>);
        stateMachine.builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.client = this;
        stateMachine.endpoint = url;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    /// <summary>
    /// Url and payload go into separate fields, so a null payload is passed through without any
    /// check here.
    /// </summary>
    protected Task<T> Post<T>(string url, JObject payload)
    {
        ApiClient.GenericJsonBodyRequestStateMachine<T> stateMachine = default(ApiClient.GenericJsonBodyRequestStateMachine<T>);
        stateMachine.builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.client = this;
        stateMachine.endpoint = url;
        stateMachine.body = payload;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    /// <summary>
    /// Uses the capitalised Builder, Owner, Url and Payload fields of its machine, unlike the
    /// lower-case fields of the Post and Send machines.
    /// </summary>
    protected Task<T> Patch<T>(string url, JObject payload)
    {
        ApiClient.JsonFetcher<T> stateMachine = default(ApiClient.JsonFetcher<T>);
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Owner = this;
        stateMachine.Url = url;
        stateMachine.Payload = payload;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Shares its parameter list with Patch&lt;T&gt;; overload resolution picks this one whenever
    /// no type argument is written.
    /// </summary>
    [AsyncStateMachine(typeof(BoolJsonRequestStateMachine))]
    protected Task<bool> Patch(string url, JObject payload)
    {
        ApiClient.BoolJsonRequestStateMachine stateMachine = default(ApiClient.BoolJsonRequestStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Owner = this;
        stateMachine.Url = url;
        stateMachine.Payload = payload;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Same pattern as Get&lt;T&gt;, with the url stored as Address and the client as Client.
    /// </summary>
    protected Task<T> Delete<T>(string url)
    {
        ApiClient.DeleteStateMachine2<T> stateMachine = default(ApiClient.DeleteStateMachine2<T>);
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Client = this;
        stateMachine.Address = url;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// The url goes into the machine's Key field; a call without a type argument binds here, not to
    /// Delete&lt;T&gt;.
    /// </summary>
    [AsyncStateMachine(typeof(FlagStateMachine))]
    protected Task<bool> Delete(string url)
    {
        ApiClient.FlagStateMachine stateMachine = default(ApiClient.FlagStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Client = this;
        stateMachine.Key = url;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Takes no input, so everything the machine needs must come from fields of this instance, such
    /// as the stored token.
    /// </summary>
    [AsyncStateMachine(typeof(GetCurrentUserStateMachine))]
    public Task<BroadcasterProfile> GetCurrentUser()
    {
        ApiClient.GetCurrentUserStateMachine stateMachine = default(ApiClient.GetCurrentUserStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<BroadcasterProfile>.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// The key is the machine's only input besides this instance.
    /// </summary>
    [AsyncStateMachine(typeof(FetchJoinedItemStateMachine))]
    public Task<Viewer> GetUser(string key)
    {
        ApiClient.FetchJoinedItemStateMachine stateMachine = default(ApiClient.FetchJoinedItemStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<Viewer>.Create();
        stateMachine.Client = this;
        stateMachine.Key = key;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// The name is handed over unchanged; any formatting of the request is left to the machine.
    /// </summary>
    [AsyncStateMachine(typeof(FetchPrefixedItemStateMachine))]
    public Task<Viewer> GetChannelByName(string name)
    {
        ApiClient.FetchPrefixedItemStateMachine stateMachine = default(ApiClient.FetchPrefixedItemStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<Viewer>.Create();
        stateMachine.Client = this;
        stateMachine.Name = name;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// The suffix is stored as is, and the result type matches GetCurrentUser even though the input
    /// differs.
    /// </summary>
    [AsyncStateMachine(typeof(GetDocumentStateMachine))]
    public Task<BroadcasterProfile> GetFollowedStreams(string suffix)
    {
        ApiClient.GetDocumentStateMachine stateMachine = default(ApiClient.GetDocumentStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<BroadcasterProfile>.Create();
        stateMachine.Owner = this;
        stateMachine.Suffix = suffix;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Same shape as the method above, with the argument stored as Tail on its machine.
    /// </summary>
    [AsyncStateMachine(typeof(GetDocumentByNameStateMachine))]
    public Task<BroadcasterProfile> GetTopGames(string tail)
    {
        ApiClient.GetDocumentByNameStateMachine stateMachine = default(ApiClient.GetDocumentByNameStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<BroadcasterProfile>.Create();
        stateMachine.Owner = this;
        stateMachine.Tail = tail;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }
}
