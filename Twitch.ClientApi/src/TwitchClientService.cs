/*
 * Sends JSON requests over one shared HttpClient to endpoints under BaseUrl and turns the replies
 * into typed objects with Json.NET, plus public helpers that fetch users, channels, streams and a
 * game. Most verb helpers go through SendRequestAsync, which builds the request, logs the raw
 * reply with the calling member's name, then passes the response to ReadResponse. SetAccessToken
 * changes the Authorization header on the shared client, so it affects every later request. Only
 * PostAsync (bool) and ExistsAsync look at the status code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class TwitchClientService
{
	/// <summary>
	/// BaseUrl ends with a slash, so an endpoint is appended as is: an endpoint "a?b=1" becomes
	/// BaseUrl followed by "a?b=1".
	/// </summary>
	private const string BaseUrl = "https://api.twitch.tv/helix/";
	private const string ClientIdHeader = "Client-ID";
	private readonly string clientId;
	private readonly HttpClient httpClient;
	private string accessToken;
	private readonly List<int> UserIds;
	private readonly int[] StatusCodes;
	private readonly List<string> Names;

	~TwitchClientService()
	{
		httpClient.Dispose();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetAccessToken(string token)
	{
		accessToken = token;
		// The token goes into DefaultRequestHeaders, so every request sent afterwards carries it
		// unless that request sets its own Authorization header.
		httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Module.o<string>(2080472349), token);
	}

	protected async Task<T> ReadResponse<T>(HttpResponseMessage response)
	{
		string content = await response.Content.ReadAsStringAsync();
		// A body that is the JSON literal null comes back as default(T).
		T t = JsonConvert.DeserializeObject<T>(content);
		return t;
	}

	/// <summary>
	/// The compiler fills caller with the calling member's name, which is used only in the log
	/// line. A body is attached only when payload is non-null.
	/// </summary>
	protected async Task<T> SendRequestAsync<T>(string endpoint, string method = "GET", JObject payload = null, [CallerMemberName] string caller = null)
	{
		HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), new Uri(BaseUrl + endpoint));
		if (payload != null)
		{
			request.Content = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
		}

		HttpResponseMessage val = await httpClient.SendAsync(request);
		// SendAsync with the default completion option buffers the body, so reading it here and
		// again in ReadResponse yields the same text. The pattern test only skips a null string.
		if (await val.Content.ReadAsStringAsync() is string text)
		{
			Log.Debug(Module.o<string>(3448275604) + caller + Module.o<string>(170450977) + text);
		}

		return await ReadResponse<T>(val);
	}

	protected async Task<T> FetchAsync<T>(string endpoint)
	{
		Debug.Assert(endpoint != null);
		return await SendRequestAsync<T>(endpoint);
	}

	protected async Task<List<T>> GetPagedAsync<T>(string endpoint, int limit = -1)
	{
		Debug.Assert(endpoint != null);
		List<T> list = new List<T>();
		// Only one request is made. The items are read from the array stored under that key of the
		// reply object.
		JArray data = (JArray)(await SendRequestAsync<JObject>(endpoint))[Module.o<string>(1119859778)];
		int count = 0;
		foreach (JToken token in data)
		{
			list.Add(token.ToObject<T>());
			count++;
			// A limit of -1 means no cap. Limit 2 over five items returns the first two. Limit 0
			// never matches, because count is at least 1 after each increment, so all items are
			// returned.
			if (limit != -1 && count == limit)
			{
				break;
			}
		}
		return list;
	}

	protected async Task<bool> PostAsync(string endpoint, JObject payload)
	{
		HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(BaseUrl + endpoint));
		request.Content = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
		// Only the success flag is returned; the body is never read.
		HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
		return response.IsSuccessStatusCode;
	}

	protected async Task<T> PostAsync<T>(string endpoint, JObject payload)
	{
		HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(BaseUrl + endpoint));
		request.Content = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
		// This logs the outgoing payload, not the reply.
		if (await request.Content.ReadAsStringAsync() is string text)
		{
			Log.Debug(Module.o<string>(2461486940) + text);
		}

		HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
		return await ReadResponse<T>(response).ConfigureAwait(continueOnCapturedContext: false);
	}

	protected async Task<T> DeleteAsync<T>(string endpoint)
	{
		Debug.Assert(endpoint != null);
		return await SendRequestAsync<T>(endpoint, "DELETE");
	}

	protected async Task<T> PutAsync<T>(string endpoint, JObject payload)
	{
		Debug.Assert(endpoint != null);
		Debug.Assert(payload != null);
		return await SendRequestAsync<T>(endpoint, "PUT", payload);
	}

	protected async Task<T> PatchAsync<T>(string endpoint, JObject payload)
	{
		Debug.Assert(endpoint != null);
		Debug.Assert(payload != null);
		return await SendRequestAsync<T>(endpoint, "PATCH", payload);
	}

	protected async Task<bool> ExistsAsync(string key)
	{
		Debug.Assert(key != null);
		HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri(BaseUrl + Module.o<string>(999270327)));
		// The header is added to this request only, on top of the client's default headers.
		request.Headers.TryAddWithoutValidation(Module.o<string>(195211190), Module.o<string>(654960425) + key);
		HttpResponseMessage response = await httpClient.SendAsync(request);
		if (!response.IsSuccessStatusCode)
		{
			return false;
		}

		Snapshot val = await ReadResponse<Snapshot>(response);
		// A failed status or a reply that deserializes to null counts as absent. Any other parsed
		// Snapshot counts as existing.
		if (val == null)
		{
			return false;
		}

		return true;
	}

	public async Task<Snapshot> GetCurrentUserAsync()
	{
		return await SendRequestAsync<Snapshot>(Module.o<string>(2299570102));
	}

	public async Task<Viewer> GetUserAsync(string login)
	{
		Debug.Assert(login != null);
		// Mixed-case input is logged and lowercased, for example "Foo" becomes "foo". ToLower uses
		// the current culture.
		if (login.ToLower() != login)
		{
			Log.Warning(Module.o<string>(2418972217) + login + Module.o<string>(2564455851));
			login = login.ToLower();
		}

		return await SendRequestAsync<Viewer>(Module.o<string>(2299570102) + Module.o<string>(354149388) + login);
	}

	public async Task<Viewer> GetChannelAsync(string id)
	{
		Debug.Assert(id != null);
		return await SendRequestAsync<Viewer>(Module.o<string>(2299570102) + Module.o<string>(2145662643) + id);
	}

	public async Task<Snapshot> GetStreamAsync(string token)
	{
		// With no token, the request uses only the client's default headers.
		if (token == null)
		{
			return await SendRequestAsync<Snapshot>(Module.o<string>(999270327));
		}

		HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri(BaseUrl + Module.o<string>(999270327)));
		request.Headers.TryAddWithoutValidation(Module.o<string>(195211190), Module.o<string>(654960425) + token);
		Snapshot val = await ReadResponse<Snapshot>(await httpClient.SendAsync(request));
		// What gets logged is the deserialized Snapshot serialized again, so fields that Snapshot
		// does not map do not appear.
		if (JsonConvert.SerializeObject(val) is string text)
		{
			Log.Debug(Module.o<string>(1182977442) + Module.o<string>(2168820090) + text);
		}

		return val;
	}

	public async Task<Snapshot> GetGameAsync(string token)
	{
		// A non-null token is handed to GetToken. Otherwise an absolute URL is built from several
		// strings and clientId, without BaseUrl.
		if (token != null)
		{
			return await GetToken(token);
		}

		HttpRequestMessage val = new HttpRequestMessage();
		val.RequestUri = new Uri(Module.o<string>(4123831506) + Module.o<string>(96064233) + Module.o<string>(1007232820) + Module.o<string>(2553992487) + clientId + Module.o<string>(146864618));
		val.Method = HttpMethod.Get;
		Snapshot result = await ReadResponse<Snapshot>(await httpClient.SendAsync(val));
		return result;
	}

	public async Task<IEnumerable<Viewer>> GetUsersAsync(IEnumerable<string> logins)
	{
		List<Task<Viewer>> list = new List<Task<Viewer>>();
		foreach (string item in logins)
		{
			string userLogin = item;
			// Each login is copied into its own local and fetched on the thread pool, so the
			// lookups run concurrently. Duplicate logins are fetched twice.
			Task<Viewer> task = Task.Run(async () => await GetUserAsync(userLogin));
			list.Add(task);
		}

		// Results come back in input order. An empty input gives an empty array. If any lookup
		// fails, the returned task faults.
		return await Task.WhenAll(list);
	}
}
