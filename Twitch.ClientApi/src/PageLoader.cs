/*
 * A Twitch Helix API client whose public and protected request methods return tasks. Every method
 * follows one pattern: it fills a state-machine struct with its arguments and usually with this
 * instance, sets its state to -1, starts it through AsyncTaskMethodBuilder and returns that
 * builder's Task. Start runs the machine synchronously on the calling thread until its first
 * incomplete await, so the caller gets the task back only after that point. Instances share one
 * HttpClient, whose default headers SetAuthorization changes, and that client is handed to
 * DisposeInvoker when the object is finalized.
 */
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class PageLoader
{
    /// <summary>
    /// Base address of the Helix REST endpoints.
    /// </summary>
    private const string API_URL = "https://api.twitch.tv/helix/";
    /// <summary>
    /// Name of the HTTP header that carries the application's client identifier.
    /// </summary>
    private const string ClientIdHeader = "Client-ID";

    private readonly string _clientId;
    private readonly HttpClient httpClient;
    /// <summary>
    /// Holds the last value given to SetAuthorization; it is the only field that is not readonly,
    /// so later calls replace it.
    /// </summary>
    private string _auth;
    private readonly System.Collections.Generic.List<int> numericIds;
    private readonly int[] allowedStatusCodes;
    private readonly System.Collections.Generic.List<string> channelNames;

    /// <summary>
    /// A finalizer runs on the garbage collector's thread at an unpredictable time, so the client
    /// is released only once this object becomes unreachable, not when callers finish with it.
    /// </summary>
    ~PageLoader()
    {
        DisposeInvoker(httpClient);
    }

    /// <summary>
    /// NoInlining keeps this method from being inlined by the JIT, so it always runs as its own
    /// call frame.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAuthorization(string auth)
    {
        _auth = auth;
        // The header is added to the shared client's default headers, so it affects every later
        // request made through httpClient, including requests that are already queued on it.
        SetAuthorization(GetDefaultHeaders(httpClient), CreateAuthHeader("Authorization", auth));
    }

    /// <summary>
    /// Wraps the given response in a ReadStreamStateMachine, which produces the typed result; no
    /// other argument or instance state reaches it.
    /// </summary>
    protected Task<T> WrapBaseResponse<T>(HttpResponseMessage data)
    {
        var stateMachine = new ReadStreamStateMachine<T>
        {
            Builder = AsyncTaskMethodBuilder<T>.Create(),
            Response = data,
            State = -1
        };
        // Start runs the machine immediately; the Task returned below completes when the machine
        // sets a result or exception on the builder.
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// The HTTP verb defaults to "GET" and is stored in Path, and the optional JSON body is stored
    /// in Json. The tag parameter is filled in automatically with the calling member's name and is
    /// stored in Body.
    /// </summary>
    protected Task<T> CallAPI<T>(string url, string method = "GET", JObject body = null, [CallerMemberName] string tag = null)
    {
        var stateMachine = new CallApiStateMachine<T>
        {
            Builder = AsyncTaskMethodBuilder<T>.Create(),
            Owner = this,
            BaseUrl = url,
            Path = method,
            Json = body,
            Body = tag,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    protected Task<T> GET<T>(string url)
    {
        var stateMachine = new GenericLoadStateMachine<T>
        {
            builder = AsyncTaskMethodBuilder<T>.Create(),
            owner = this,
            input = url,
            state = -1
        };
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    /// <summary>
    /// The path goes into the machine's ChannelName field, and the limit defaults to -1 when the
    /// caller gives none.
    /// </summary>
    protected Task<System.Collections.Generic.List<T>> GetPaginatedEntries<T>(string path, int limit = -1)
    {
        var stateMachine = new PaginatedEntriesStateMachine<T>
        {
            Builder = AsyncTaskMethodBuilder<System.Collections.Generic.List<T>>.Create(),
            Owner = this,
            ChannelName = path,
            Limit = limit,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// This overload completes with a bool, while the generic overload below completes with a value
    /// of type T; both take the same URL and JSON payload.
    /// </summary>
    protected Task<bool> POST(string url, JObject obj)
    {
        var stateMachine = new PostFlagStateMachine
        {
            Builder = AsyncTaskMethodBuilder<bool>.Create(),
            Host = this,
            Endpoint = url,
            Payload = obj,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    protected Task<T> POST<T>(string url, JObject obj)
    {
        var stateMachine = new PostValueStateMachine<T>
        {
            Builder = AsyncTaskMethodBuilder<T>.Create(),
            Owner = this,
            Endpoint = url,
            Payload = obj,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    protected Task<T> GetValue<T>(string url)
    {
        var stateMachine = new GetValueStateMachine<T>
        {
            Builder = AsyncTaskMethodBuilder<T>.Create(),
            Host = this,
            Endpoint = url,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    protected Task<T> PostResult<T>(string url, JObject obj)
    {
        var stateMachine = new PostResultStateMachine<T>
        {
            Builder = AsyncTaskMethodBuilder<T>.Create(),
            Host = this,
            Endpoint = url,
            Payload = obj,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// The generic PUT yields T through PutValueStateMachine, while the non-generic overload
    /// further down yields a bool and stores the payload in a field named Body instead of Payload.
    /// </summary>
    protected Task<T> PUT<T>(string url, JObject obj)
    {
        var stateMachine = new PutValueStateMachine<T>
        {
            Builder = AsyncTaskMethodBuilder<T>.Create(),
            Owner = this,
            Endpoint = url,
            Payload = obj,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    protected Task<bool> PUT(string url, JObject obj)
    {
        var stateMachine = new PutFlagStateMachine
        {
            Builder = AsyncTaskMethodBuilder<bool>.Create(),
            Owner = this,
            Endpoint = url,
            Body = obj,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// DELETE comes in the same two forms: a typed result here and a bool result below, where the
    /// URL is kept in a field named Key.
    /// </summary>
    protected Task<T> DELETE<T>(string url)
    {
        var stateMachine = new AwaitResultStateMachine<T>
        {
            Builder = AsyncTaskMethodBuilder<T>.Create(),
            Owner = this,
            Endpoint = url,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    protected Task<bool> DELETE(string url)
    {
        var stateMachine = new BoolResultStateMachine
        {
            Builder = AsyncTaskMethodBuilder<bool>.Create(),
            Owner = this,
            Key = url,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// The id is stored in the machine's FileName field, and the task completes with a Viewer.
    /// </summary>
    public Task<Viewer> GetChannelVideos(string id)
    {
        var stateMachine = new LoadPathStateMachine
        {
            Builder = AsyncTaskMethodBuilder<Viewer>.Create(),
            Owner = this,
            FileName = id,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    public Task<Viewer> GetUserStream(string username)
    {
        var stateMachine = new LoadFileStateMachine
        {
            Builder = AsyncTaskMethodBuilder<Viewer>.Create(),
            Owner = this,
            FileName = username,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Takes no arguments, so the only input the machine gets is this instance.
    /// </summary>
    public Task<UsersListResponse> GetAuthenticatedUser()
    {
        var stateMachine = new GetItemStateMachine
        {
            builder = AsyncTaskMethodBuilder<UsersListResponse>.Create(),
            repository = this,
            state = -1
        };
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    public Task<UsersListResponse> GetUser(string id)
    {
        var stateMachine = new FetchPageStateMachine
        {
            Builder = AsyncTaskMethodBuilder<UsersListResponse>.Create(),
            Owner = this,
            Key = id,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Unlike GetUser, which starts FetchPageStateMachine, this overload starts
    /// FetchPageByKeyStateMachine; both put their string in Key.
    /// </summary>
    public Task<UsersListResponse> GetUserByUsername(string username)
    {
        var stateMachine = new FetchPageByKeyStateMachine
        {
            Builder = AsyncTaskMethodBuilder<UsersListResponse>.Create(),
            Owner = this,
            Key = username,
            State = -1
        };
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }
}
