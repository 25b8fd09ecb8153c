/*
 * Holds the shared HTTP state of a client for the Twitch Helix API: one HttpClient, a client id
 * and an access token, plus protected request helpers and public user and channel lookups that
 * work through them. Each async method has the same shape. It fills a struct state machine with
 * its arguments and a reference to this client, sets the state to -1, starts it through
 * AsyncTaskMethodBuilder and returns the builder's task. SetAccessToken writes the token into the
 * shared client's default headers, so it affects every request sent through that client
 * afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
	/// <summary>
	/// Holds the last token passed to SetAccessToken. The same value is also placed in the
	/// HttpClient's Authorization header, and only that method updates both together.
	/// </summary>
	private string accessToken;

	private const string BaseUrl = "https://api.twitch.tv/helix/";

	private const string ClientIdHeader = "Client-ID";

	private readonly string clientId;

	/// <summary>
	/// Shared by every helper, because each state machine receives this instance as its owner and
	/// sends requests through it. Only the finalizer disposes it.
	/// </summary>
	private readonly HttpClient httpClient;

	private readonly List<int> userIdList;

	private readonly int[] idArray;

	private readonly List<string> loginList;

	~TwitchApiClient()
	{
		// Runs when the garbage collector finalizes this instance, so the client is released at an
		// unpredictable time after the last reference is dropped.
		httpClient.Dispose();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetAccessToken(string token)
	{
		accessToken = token;
		// Sets the header on DefaultRequestHeaders rather than on one request, so each later
		// request from the shared client carries this token until the next call replaces it.
		httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Module.p<string>(1955989993), token);
	}

	protected Task<T> ReadResponse<T>(HttpResponseMessage response)
	{
		// Builder.Start runs the machine's first step synchronously, up to its first await that
		// has not yet completed. The returned task may therefore already be finished when the
		// caller receives it.
		ReadJsonResponseStateMachine<T> stateMachine = default(ReadJsonResponseStateMachine<T>);
		stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
		stateMachine.Response = response;
		// The state value -1 is the one the state machine expects on its first entry, before any
		// await has been reached.
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// method defaults to "GET" and body defaults to null, so a plain call needs only the URL. When
	/// the caller omits callerName, the C# compiler fills it with the calling member's name, and
	/// that value is handed to the state machine.
	/// </summary>
	protected Task<T> SendRequestAsync<T>(string url, string method = "GET", JObject body = null, [CallerMemberName] string callerName = null)
	{
		RequestStateMachine<T> stateMachine = default(RequestStateMachine<T>);
		stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
		stateMachine.owner = this;
		stateMachine.Body = url;
		stateMachine.Url = method;
		stateMachine.Payload = body;
		stateMachine.Token = callerName;
		stateMachine.state = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	protected Task<T> GetResourceAsync<T>(string endpoint)
	{
		SendRequestStateMachine<T> stateMachine = default(SendRequestStateMachine<T>);
		stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
		stateMachine.Owner = this;
		stateMachine.Endpoint = endpoint;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// limit defaults to -1 and is passed to the paging machine unchanged; the collected items come
	/// back as a single List&lt;T&gt;.
	/// </summary>
	protected Task<List<T>> GetListAsync<T>(string url, int limit = -1)
	{
		PagedRequestStateMachine<T> stateMachine = default(PagedRequestStateMachine<T>);
		stateMachine.Builder = AsyncTaskMethodBuilder<List<T>>.Create();
		stateMachine.Client = this;
		stateMachine.Url = url;
		stateMachine.Limit = limit;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	[AsyncStateMachine(typeof(JsonFlagStateMachine))]
	protected Task<bool> UpdateAsync(string path, JObject payload)
	{
		JsonFlagStateMachine stateMachine = default(JsonFlagStateMachine);
		stateMachine.methodBuilder = AsyncTaskMethodBuilder<bool>.Create();
		stateMachine.owner = this;
		stateMachine.path = path;
		stateMachine.payload = payload;
		stateMachine.state = -1;
		stateMachine.methodBuilder.Start(ref stateMachine);
		return stateMachine.methodBuilder.Task;
	}

	/// <summary>
	/// The generic counterpart needs an explicit type argument, for example
	/// UpdateAsync&lt;ChannelInfo&gt;(url, body), and returns the deserialized value instead of a
	/// flag.
	/// </summary>
	protected Task<T> UpdateAsync<T>(string url, JObject body)
	{
		JsonRequestStateMachine2<T> stateMachine = default(JsonRequestStateMachine2<T>);
		stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
		stateMachine.Owner = this;
		stateMachine.Url = url;
		stateMachine.Body = body;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	protected Task<T> DeleteAsync<T>(string url)
	{
		DeleteStateMachine<T> stateMachine = default(DeleteStateMachine<T>);
		stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
		stateMachine.Owner = this;
		stateMachine.Url = url;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	protected Task<T> PatchAsync<T>(string url, JObject body)
	{
		JsonBodyRequestStateMachine<T> stateMachine = default(JsonBodyRequestStateMachine<T>);
		stateMachine.Builder = AsyncTaskMethodBuilder<T>.Create();
		stateMachine.Owner = this;
		stateMachine.Url = url;
		stateMachine.Body = body;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	protected Task<T> PostAsync<T>(string path, JObject parameters)
	{
		GenericRequestStateMachine<T> stateMachine = default(GenericRequestStateMachine<T>);
		stateMachine.methodBuilder = AsyncTaskMethodBuilder<T>.Create();
		stateMachine.owner = this;
		stateMachine.path = path;
		stateMachine.parameters = parameters;
		stateMachine.state = -1;
		stateMachine.methodBuilder.Start(ref stateMachine);
		return stateMachine.methodBuilder.Task;
	}

	[AsyncStateMachine(typeof(ExistsStateMachine))]
	protected Task<bool> ExistsAsync(string url)
	{
		ExistsStateMachine stateMachine = default(ExistsStateMachine);
		stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
		stateMachine.Owner = this;
		stateMachine.Url = url;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	[AsyncStateMachine(typeof(ResultQueryStateMachine))]
	public Task<ChannelInfo> GetCurrentUserAsync()
	{
		ResultQueryStateMachine stateMachine = default(ResultQueryStateMachine);
		stateMachine.Builder = AsyncTaskMethodBuilder<ChannelInfo>.Create();
		stateMachine.Owner = this;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	[AsyncStateMachine(typeof(UserFetch))]
	public Task<TwitchUser> GetUserByIdAsync(string username)
	{
		UserFetch stateMachine = default(UserFetch);
		stateMachine.Builder = AsyncTaskMethodBuilder<TwitchUser>.Create();
		stateMachine.Owner = this;
		stateMachine.Username = username;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	[AsyncStateMachine(typeof(UserLookup))]
	public Task<TwitchUser> GetUserByLoginAsync(string login)
	{
		UserLookup stateMachine = default(UserLookup);
		stateMachine.Builder = AsyncTaskMethodBuilder<TwitchUser>.Create();
		stateMachine.Owner = this;
		stateMachine.Login = login;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	[AsyncStateMachine(typeof(PageKeyStateMachine))]
	public Task<ChannelInfo> GetChannelInfoAsync2(string key)
	{
		PageKeyStateMachine stateMachine = default(PageKeyStateMachine);
		stateMachine.Builder = AsyncTaskMethodBuilder<ChannelInfo>.Create();
		stateMachine.Parent = this;
		stateMachine.Key = key;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	[AsyncStateMachine(typeof(GameKeyStateMachine))]
	public Task<ChannelInfo> GetStreamAsync(string key)
	{
		GameKeyStateMachine stateMachine = default(GameKeyStateMachine);
		stateMachine.Builder = AsyncTaskMethodBuilder<ChannelInfo>.Create();
		stateMachine.Parent = this;
		stateMachine.Key = key;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	[AsyncStateMachine(typeof(GetUsersByNamesStateMachine))]
	public Task<IEnumerable<TwitchUser>> GetUsersAsync(IEnumerable<string> names)
	{
		// names is stored by reference, not copied, so changes made to the source before the state
		// machine reads it can show up in the request.
		GetUsersByNamesStateMachine stateMachine = default(GetUsersByNamesStateMachine);
		stateMachine.builder = AsyncTaskMethodBuilder<IEnumerable<TwitchUser>>.Create();
		stateMachine.owner = this;
		stateMachine.names = names;
		stateMachine.state = -1;
		stateMachine.builder.Start(ref stateMachine);
		return stateMachine.builder.Task;
	}

	[AsyncStateMachine(typeof(CacheEntryFetch))]
	private Task<ChannelInfo> LoadAsync(string key)
	{
		CacheEntryFetch stateMachine = default(CacheEntryFetch);
		stateMachine.Builder = AsyncTaskMethodBuilder<ChannelInfo>.Create();
		stateMachine.Owner = this;
		stateMachine.Key = key;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}
}
