/*
 * Implements a set of asynchronous request helpers for a loader that sends requests through a
 * shared HttpClient. Each public or protected method fills a matching nested state-machine struct
 * with this instance, its arguments and a state of -1, starts it through an AsyncTaskMethodBuilder
 * and returns the builder's task. The instance holds the client id, the access token, the
 * HttpClient and three lists or arrays. SetAccessToken writes the token into both the accessToken
 * field and the client's default headers, so it affects every request sent after it.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using obj_lib_Twitch;

public partial class PageLoader
{
	/// <summary>
	/// An absolute URL constant ending in a slash.
	/// </summary>
	private const string BaseUrl = "https://api.twitch.tv/helix/";

	private const string ClientIdHeaderName = "Client-ID";

	private readonly string clientId;

	private readonly HttpClient httpClient;

	private string accessToken;

	private readonly List<int> userIds;

	private readonly int[] batchSizes;

	private readonly List<string> userLogins;

	/// <summary>
	/// When the object is finalized, the shared httpClient is passed to DisposeInvoker, so it is
	/// released only when the garbage collector runs the finalizer.
	/// </summary>
	~PageLoader()
	{
		DisposeInvoker(httpClient);
	}

	/// <summary>
	/// The attribute stops the JIT from inlining this method into its callers.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetAccessToken(string token)
	{
		// The token is kept in a field as well as in the header, so state machines that read
		// accessToken see the same value that the header carries.
		accessToken = token;
		// The authorization header is built from Module.o's result as the scheme and the given
		// token, then set on the client's default headers, so it replaces any earlier value for
		// every later request on this client.
		SetAuthorization(GetDefaultRequestHeaders(httpClient), CreateAuthenticationHeader(Module.o<string>(1109719453L), token));
	}

	/// <summary>
	/// Takes only the response and no owner, so reading and converting the JSON does not depend on
	/// this instance's fields.
	/// </summary>
	protected Task<T0> ReadJsonResponseAsync<T0>(HttpResponseMessage response)
	{
		PageLoader.ReadJsonResponseStateMachine<T0> stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<T0>.Create();
		stateMachine.Response = response;
		// A state of -1 marks the machine as not yet run; Start then runs its first step on the
		// calling thread before the task is returned.
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// When callerName is omitted, the C# compiler fills in the calling member's name. That name is
	/// stored as pathSuffix. method defaults to "GET" and body to null.
	/// </summary>
	protected Task<T0> SendAsync<T0>(string endpoint, string method = "GET", JObject body = null, [CallerMemberName] string callerName = null)
	{
		PageLoader.FetchStateMachine<T0> stateMachine = default;
		stateMachine.builder = AsyncTaskMethodBuilder<T0>.Create();
		stateMachine.owner = this;
		stateMachine.resourceId = endpoint;
		stateMachine.httpMethod = method;
		stateMachine.requestBody = body;
		stateMachine.pathSuffix = callerName;
		stateMachine.state = -1;
		stateMachine.builder.Start(ref stateMachine);
		return stateMachine.builder.Task;
	}

	protected Task<T0> GetValueAsync<T0>(string endpoint)
	{
		PageLoader.GetValueStateMachine<T0> stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<T0>.Create();
		stateMachine.Owner = this;
		stateMachine.Endpoint = endpoint;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// The endpoint is stored in the field named channelName. limit defaults to -1 when the caller
	/// gives no value.
	/// </summary>
	protected Task<List<T0>> GetListAsync<T0>(string endpoint, int limit = -1)
	{
		PageLoader.ListFetch<T0> stateMachine = default;
		stateMachine.builder = AsyncTaskMethodBuilder<List<T0>>.Create();
		stateMachine.owner = this;
		stateMachine.channelName = endpoint;
		stateMachine.limit = limit;
		stateMachine.state = -1;
		stateMachine.builder.Start(ref stateMachine);
		return stateMachine.builder.Task;
	}

	/// <summary>
	/// The attribute ties this method to BoolQueryRunner. This overload returns a bool, while the
	/// generic PostAsync below returns a T0 from its own state machine.
	/// </summary>
	[System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.BoolQueryRunner))]
	protected Task<bool> PostAsync(string endpoint, JObject payload)
	{
		PageLoader.BoolQueryRunner stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
		stateMachine.Owner = this;
		stateMachine.ChannelName = endpoint;
		stateMachine.Payload = payload;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	protected Task<T0> PostAsync<T0>(string endpoint, JObject body)
	{
		PageLoader.PostJsonStateMachine2<T0> stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<T0>.Create();
		stateMachine.Owner = this;
		stateMachine.Endpoint = endpoint;
		stateMachine.Body = body;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	protected Task<T0> GetJsonAsync<T0>(string endpoint)
	{
		PageLoader.GetJsonStateMachine<T0> stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<T0>.Create();
		stateMachine.Owner = this;
		stateMachine.Endpoint = endpoint;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// Has the same inputs as the generic PostAsync but runs PostJsonFallbackStateMachine instead.
	/// </summary>
	protected Task<T0> PostWithFallbackAsync<T0>(string endpoint, JObject body)
	{
		PageLoader.PostJsonFallbackStateMachine<T0> stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<T0>.Create();
		stateMachine.Owner = this;
		stateMachine.Endpoint = endpoint;
		stateMachine.Body = body;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	protected Task<T0> SendJsonAsync<T0>(string endpoint, JObject payload)
	{
		PageLoader.SendJsonStateMachine<T0> stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<T0>.Create();
		stateMachine.Owner = this;
		stateMachine.ChannelName = endpoint;
		stateMachine.Payload = payload;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// The key is stored as EntryKey, and the bool result comes from ExistsCheckStateMachine.
	/// </summary>
	[System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.ExistsCheckStateMachine))]
	protected Task<bool> ExistsAsync(string key)
	{
		PageLoader.ExistsCheckStateMachine stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
		stateMachine.Owner = this;
		stateMachine.EntryKey = key;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// Takes no arguments; the machine receives only this instance as its owner.
	/// </summary>
	[System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.ResolveValueStateMachine))]
	public Task<Article> ResolveArticleAsync()
	{
		PageLoader.ResolveValueStateMachine stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<Article>.Create();
		stateMachine.Owner = this;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// Passes the suffix string to LoadPageStateMachine, which produces a BatchResponse.
	/// </summary>
	[System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.LoadPageStateMachine))]
	public Task<BatchResponse> LoadPageAsync(string suffix)
	{
		PageLoader.LoadPageStateMachine stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<BatchResponse>.Create();
		stateMachine.Owner = this;
		stateMachine.Suffix = suffix;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	[System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.FetchPageStateMachine))]
	public Task<BatchResponse> FetchPageAsync(string name)
	{
		PageLoader.FetchPageStateMachine stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<BatchResponse>.Create();
		stateMachine.Owner = this;
		stateMachine.Name = name;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// Its state machine uses fields with a FetchItem prefix but is set up in the same order as the
	/// others.
	/// </summary>
	[System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.FetchItemStateMachine))]
	public Task<Article> FetchItemAsync(string key)
	{
		PageLoader.FetchItemStateMachine stateMachine = default;
		stateMachine.FetchItemBuilder = AsyncTaskMethodBuilder<Article>.Create();
		stateMachine.FetchItemOwner = this;
		stateMachine.FetchItemKey = key;
		stateMachine.FetchItemState = -1;
		stateMachine.FetchItemBuilder.Start(ref stateMachine);
		return stateMachine.FetchItemBuilder.Task;
	}

	/// <summary>
	/// Set up like FetchItemAsync, but runs FetchEntryStateMachine with fields that carry a
	/// FetchEntry prefix.
	/// </summary>
	[System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.FetchEntryStateMachine))]
	public Task<Article> FetchEntryAsync(string key)
	{
		PageLoader.FetchEntryStateMachine stateMachine = default;
		stateMachine.FetchEntryBuilder = AsyncTaskMethodBuilder<Article>.Create();
		stateMachine.FetchEntryOwner = this;
		stateMachine.FetchEntryKey = key;
		stateMachine.FetchEntryState = -1;
		stateMachine.FetchEntryBuilder.Start(ref stateMachine);
		return stateMachine.FetchEntryBuilder.Task;
	}

	/// <summary>
	/// The key sequence is stored unchanged as Segments, and the machine produces a sequence of
	/// BatchResponse values.
	/// </summary>
	[System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.SplitKeysStateMachine))]
	public Task<IEnumerable<BatchResponse>> LoadPagesAsync(IEnumerable<string> keys)
	{
		PageLoader.SplitKeysStateMachine stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<IEnumerable<BatchResponse>>.Create();
		stateMachine.Owner = this;
		stateMachine.Segments = keys;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// A private helper that takes an address and produces an Article.
	/// </summary>
	[System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.LoadFirstPageStateMachine))]
	private Task<Article> LoadFirstPageAsync(string address)
	{
		PageLoader.LoadFirstPageStateMachine stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<Article>.Create();
		stateMachine.Owner = this;
		stateMachine.Address = address;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}
}
