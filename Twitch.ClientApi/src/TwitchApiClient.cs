/*
 * Wraps an HTTP API behind task-returning methods that share one HttpClient, whose default
 * Authorization header is replaced each time SetAccessToken runs, so a token should be set before
 * any request that needs it. Every request method follows the same pattern: it creates a
 * state-machine object, copies its arguments and a reference to this client into it, sets the
 * starting state to -1, starts it through an AsyncTaskMethodBuilder and returns the builder's
 * task. All work beyond that setup runs inside those state-machine types, so callers only ever see
 * the returned task.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using Twitch.Common.Models;

public partial class TwitchApiClient
{
    /// <summary>
    /// Fixed values shared by all instances; the header name is kept apart from the per-instance
    /// clientId value it is paired with.
    /// </summary>
    private const string BaseUrl = "https://api.twitch.tv/helix/";
    private const string ClientIdHeader = "Client-ID";

    /// <summary>
    /// Readonly, so it can only be assigned in a constructor or initializer and stays the same for
    /// the life of the client.
    /// </summary>
    private readonly string clientId;

    /// <summary>
    /// The single HttpClient reused by every request; readonly fixes the object, but its default
    /// headers still change through SetAccessToken.
    /// </summary>
    private readonly HttpClient httpClient;
    /// <summary>
    /// The last token passed to SetAccessToken; not readonly because it is replaced on each call.
    /// </summary>
    private string accessToken;

    /// <summary>
    /// Readonly fixes only these references; the list contents can still be added to or cleared.
    /// </summary>
    private readonly List<int> userIds;
    private readonly int[] ids;

    private readonly List<string> names;

    /// <summary>
    /// Runs on the finalizer thread at a time the garbage collector chooses, handing the shared
    /// HttpClient to DisposeInvoker.
    /// </summary>
    ~TwitchApiClient()
    {
        DisposeInvoker(httpClient);
    }

    /// <summary>
    /// Stops the JIT from inlining this method into its callers.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAccessToken(string token)
    {
        accessToken = token;
        // The header is rebuilt from the new token and applied to the client's default headers, so
        // the change reaches every later request on this HttpClient, including requests started by
        // other callers.
        SetAuthorization(GetDefaultHeaders(httpClient), CreateAuthHeader("Authorization", token));
    }

    /// <summary>
    /// Takes a response that has already been received. Start runs the machine synchronously until
    /// its first pending await, so the task may already be complete when it is returned.
    /// </summary>
    protected Task<T> ReadResponseAsync<T>(HttpResponseMessage response)
    {
        DownloadStreamAsyncStateMachine<T> stateMachine = new DownloadStreamAsyncStateMachine<T>();
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Response = response;
        stateMachine.State = -1;
        stateMachine.Builder.Start<DownloadStreamAsyncStateMachine<T>>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// Method defaults to "GET" and content to null. When caller is omitted, the compiler fills in
    /// the calling member's name. For example, a call from GetUserAsync gives caller
    /// "GetUserAsync".
    /// </summary>
    protected Task<T> SendRequestAsync<T>(string url, string method = "GET", JObject content = null, [CallerMemberName] string caller = null)
    {
        ApiHelpers<T> stateMachine = new ApiHelpers<T>();
        stateMachine.builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Owner = this;
        stateMachine.Url = url;
        stateMachine.Method = method;
        stateMachine.Payload = content;
        stateMachine.Caller = caller;
        stateMachine.State = -1;
        stateMachine.builder.Start<ApiHelpers<T>>(ref stateMachine);
        return stateMachine.builder.Task;
    }
    /// <summary>
    /// Only the path and this client go into the machine; no method or payload is passed.
    /// </summary>
    protected Task<T> LoadAsync<T>(string path)
    {
        PageLoadStateMachine<T> stateMachine = new PageLoadStateMachine<T>();
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Client = this;
        stateMachine.Path = path;
        stateMachine.State = -1;
        stateMachine.Builder.Start<PageLoadStateMachine<T>>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// Returns a list rather than a single value. When the caller passes no limit, -1 is forwarded
    /// unchanged.
    /// </summary>
    protected Task<List<T>> FetchItemsAsync<T>(string endpoint, int limit = -1)
    {
        FetchAllPagesStateMachine<T> stateMachine = new FetchAllPagesStateMachine<T>();
        stateMachine.Builder = AsyncTaskMethodBuilder<List<T>>.Create();
        stateMachine.Client = this;
        stateMachine.Endpoint = endpoint;
        stateMachine.Limit = limit;
        stateMachine.State = -1;
        stateMachine.Builder.Start<FetchAllPagesStateMachine<T>>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// Overload resolution picks the overload. SubmitAsync(url, json) with no type argument binds
    /// here and yields a bool. SubmitAsync&lt;Foo&gt;(url, json) binds to the generic version
    /// below.
    /// </summary>
    [AsyncStateMachine(typeof(SendFlagAsyncStateMachine))]
    protected Task<bool> SubmitAsync(string url, JObject content)
    {
        SendFlagAsyncStateMachine stateMachine = new SendFlagAsyncStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Owner = this;
        stateMachine.Url = url;
        stateMachine.Payload = content;
        stateMachine.State = -1;
        stateMachine.Builder.Start<SendFlagAsyncStateMachine>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// Same inputs as the bool overload but a different machine type, whose result is typed as T.
    /// </summary>
    protected Task<T> SubmitAsync<T>(string url, JObject content)
    {
        SendResultAsyncStateMachine<T> stateMachine = new SendResultAsyncStateMachine<T>();
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Owner = this;
        stateMachine.Url = url;
        stateMachine.Payload = content;
        stateMachine.State = -1;
        stateMachine.Builder.Start<SendResultAsyncStateMachine<T>>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// Passes only the URL, with no payload or method.
    /// </summary>
    protected Task<T> RequestAsync<T>(string url)
    {
        SendValueAsyncStateMachine<T> stateMachine = new SendValueAsyncStateMachine<T>();
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Owner = this;
        stateMachine.Url = url;
        stateMachine.State = -1;
        stateMachine.Builder.Start<SendValueAsyncStateMachine<T>>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// Takes the same inputs as SubmitAsync&lt;T&gt; but starts its own machine type, so the two
    /// can behave differently.
    /// </summary>
    protected Task<T> SendPayloadAsync<T>(string url, JObject content)
    {
        SendPayloadAsyncStateMachine<T> stateMachine = new SendPayloadAsyncStateMachine<T>();
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Owner = this;
        stateMachine.Url = url;
        stateMachine.Payload = content;
        stateMachine.State = -1;
        stateMachine.Builder.Start<SendPayloadAsyncStateMachine<T>>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// The first argument is stored as Key, next to the JSON object.
    /// </summary>
    protected Task<T> SendJsonAsync<T>(string key, JObject json)
    {
        GetValueStateMachine<T> stateMachine = new GetValueStateMachine<T>();
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Owner = this;
        stateMachine.Key = key;
        stateMachine.Json = json;
        stateMachine.State = -1;
        stateMachine.Builder.Start<GetValueStateMachine<T>>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// Bool counterpart of SendJsonAsync&lt;T&gt;; an untyped call binds here.
    /// </summary>
    [AsyncStateMachine(typeof(ParseBoolStateMachine))]
    protected Task<bool> SendJsonAsync(string name, JObject payload)
    {
        ParseBoolStateMachine stateMachine = new ParseBoolStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Owner = this;
        stateMachine.Name = name;
        stateMachine.Payload = payload;
        stateMachine.State = -1;
        stateMachine.Builder.Start<ParseBoolStateMachine>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// This machine keeps its position in StateIndex instead of State, but still starts at -1.
    /// </summary>
    protected Task<T> CallAsync<T>(string requestPath)
    {
        GenericApiCallStateMachine<T> stateMachine = new GenericApiCallStateMachine<T>();
        stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
        stateMachine.Owner = this;
        stateMachine.RequestPath = requestPath;
        stateMachine.StateIndex = -1;
        stateMachine.Builder.Start<GenericApiCallStateMachine<T>>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// Bool counterpart of CallAsync&lt;T&gt;, selected when no type argument is given.
    /// </summary>
    [AsyncStateMachine(typeof(BoolApiCallStateMachine))]
    protected Task<bool> CallAsync(string requestPath)
    {
        BoolApiCallStateMachine stateMachine = new BoolApiCallStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Owner = this;
        stateMachine.RequestPath = requestPath;
        stateMachine.StateIndex = -1;
        stateMachine.Builder.Start<BoolApiCallStateMachine>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    /// <summary>
    /// Takes no arguments; the machine receives only this client.
    /// </summary>
    [AsyncStateMachine(typeof(PredictionResultFetch))]
    public Task<ApiResult> FetchResultAsync()
    {
        PredictionResultFetch stateMachine = new PredictionResultFetch();
        stateMachine.Builder = AsyncTaskMethodBuilder<ApiResult>.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start<PredictionResultFetch>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    [AsyncStateMachine(typeof(UserLoader))]
    public Task<TwitchUser> GetUserAsync(string userName)
    {
        UserLoader stateMachine = new UserLoader();
        stateMachine.Builder = AsyncTaskMethodBuilder<TwitchUser>.Create();
        stateMachine.Owner = this;
        stateMachine.UserName = userName;
        stateMachine.State = -1;
        stateMachine.Builder.Start<UserLoader>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    [AsyncStateMachine(typeof(UserByNameLoader))]
    public Task<TwitchUser> GetUserByNameAsync(string userName)
    {
        UserByNameLoader stateMachine = new UserByNameLoader();
        stateMachine.Builder = AsyncTaskMethodBuilder<TwitchUser>.Create();
        stateMachine.Owner = this;
        stateMachine.UserName = userName;
        stateMachine.State = -1;
        stateMachine.Builder.Start<UserByNameLoader>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    [AsyncStateMachine(typeof(NameLookupStateMachine))]
    public Task<ApiResult> LookupNameAsync(string name)
    {
        NameLookupStateMachine stateMachine = new NameLookupStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<ApiResult>.Create();
        stateMachine.Client = this;
        stateMachine.Name = name;
        stateMachine.State = -1;
        stateMachine.Builder.Start<NameLookupStateMachine>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
    [AsyncStateMachine(typeof(TextLookupStateMachine))]
    public Task<ApiResult> LookupTextAsync(string name)
    {
        TextLookupStateMachine stateMachine = new TextLookupStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<ApiResult>.Create();
        stateMachine.Owner = this;
        stateMachine.Name = name;
        stateMachine.State = -1;
        stateMachine.Builder.Start<TextLookupStateMachine>(ref stateMachine);
        return stateMachine.Builder.Task;
    }
}
