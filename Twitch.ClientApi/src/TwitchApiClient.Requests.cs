/*
 * Sends the client's plain HTTP, GraphQL and persisted-query requests and returns replies as text
 * or as parsed objects. HttpRequest and GqlRequest each build a fresh HttpClient, send once, and
 * on a 429 ask RateLimiter for a wait, sleep, then retry once with rate handling switched off so
 * the retry cannot loop. PersistedQueryRequest sends a query either as a JSON POST body or, in
 * search form, as a GET URL, and does no rate handling. Each generic overload only runs its string
 * version and hands the text to JsonExtensions.ParseJson.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Twitch.ClientApi.Extensions;
using Twitch.ClientApi.Models;

public partial class TwitchApiClient
{
	/// <summary>
	/// Overridable through the TWITCH_GQL_URL environment variable; the property reads it on every
	/// access, so a change applies from the next request.
	/// </summary>
	static string GqlUrl => Environment.GetEnvironmentVariable("TWITCH_GQL_URL") ?? "https://gql.twitch.tv/gql";

	// HTTP REQUEST
	internal async Task<string> HttpRequest(HttpMethod method, string apiUrl, string authToken, string content = null, bool handleRate = true)
	{
		// The client is created and disposed per call, so the headers set on DefaultRequestHeaders
		// belong to this request and its token alone.
		using (HttpClient httpClient = new HttpClient())
		{
			httpClient.DefaultRequestHeaders.Accept.Clear();
			httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
			httpClient.DefaultRequestHeaders.Add("User-Agent", "spade-ext");
			httpClient.DefaultRequestHeaders.Add("Client-Id", ClientId);
			httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + authToken);

			HttpRequestMessage request = new HttpRequestMessage(method, apiUrl);

			// With no content the request has no body; given content goes as a StringContent,
			// which carries the default text/plain media type, not JSON.
			if (content != null)
			{
				request.Content = new StringContent(content);
			}

			HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(false);
			// The body is read whatever the status, so error replies come back as their text and
			// callers must inspect it.
			string responseMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			Log.Debug($"{(int)response.StatusCode} {response.StatusCode} @ {method} {apiUrl}");

			// A 429 is retried only while handleRate is true; the retry passes false, so one call
			// sends at most twice and a second 429 body is returned as is.
			if ((int)response.StatusCode == 429 && handleRate)
			{
				int rateLimitMs = RateLimiter.AddTimeout(apiUrl);

				// A positive value from RateLimiter.AddTimeout is used as the wait in
				// milliseconds; zero or less falls back to a fixed 120000 ms (2 × 60 × 1000).
				if (rateLimitMs > 0)
				{
					Log.Warning($"Rate limited repeatedly on '{apiUrl}', increasing sleep time, sleeping for {rateLimitMs} ms...");
					await Task.Delay(rateLimitMs).ConfigureAwait(false);
					Log.Debug($"Awake, retrying...");
				}
				else
				{
					Log.Warning($"Rate limited repeatedly on '{apiUrl}', sleeping for 120 seconds...");
					await Task.Delay(2 * 60 * 1000).ConfigureAwait(false);
					Log.Debug($"Awake, retrying...");
				}

				responseMessage = await HttpRequest(method, apiUrl, authToken, content, false).ConfigureAwait(false);
			}

			return responseMessage;
		}
	}

	internal async Task<TResponse> HttpRequest<TResponse>(HttpMethod method, string apiUrl, string authToken, string content = null, bool handleRate = true)
	{
		string stringResponse = await HttpRequest(method, apiUrl, authToken, content, handleRate).ConfigureAwait(false);
		return JsonExtensions.ParseJson<TResponse>(stringResponse);
	}

	// GRAPHQL REQUEST
	internal async Task<string> GqlRequest(JObject parameters, bool handleRate = true)
	{
		// Unlike HttpRequest, this client sends no Authorization or User-Agent header and posts
		// the parameters as JSON to GqlUrl.
		using (HttpClient httpClient = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate }))
		{
			httpClient.DefaultRequestHeaders.Accept.Clear();
			httpClient.DefaultRequestHeaders.Add("Client-Id", ClientId);
			httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
			// Advertises gzip and deflate, which the client's handler decompresses automatically.
			httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");

			string payloadString = parameters.ToString();

			HttpContent payload = new StringContent(payloadString, Encoding.UTF8, "application/json");
			HttpResponseMessage response = await httpClient.PostAsync(GqlUrl, payload).ConfigureAwait(false);

			string responseMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			Log.Debug($"{(int)response.StatusCode} {response.StatusCode} @ POST GQL");
			Log.Verbose("  [REQ] " + payloadString);
			Log.Verbose("  [RESP] " + responseMessage);

			if ((int)response.StatusCode == 429 && handleRate)
			{
				// GqlUrl is passed to RateLimiter for every GraphQL call, whatever the payload.
				int rateLimitMs = RateLimiter.AddTimeout(GqlUrl);

				if (rateLimitMs > 0)
				{
					Log.Warning($"Rate limited repeatedly on GQL v1, increasing sleep time, sleeping for {rateLimitMs} ms...");
					await Task.Delay(rateLimitMs).ConfigureAwait(false);
					Log.Debug($"Awake, retrying...");
				}
				else
				{
					Log.Warning("Rate limited repeatedly on GQL v1, sleeping for 120 seconds...");
					await Task.Delay(2 * 60 * 1000).ConfigureAwait(false);
					Log.Debug($"Awake, retrying...");
				}

				responseMessage = await GqlRequest(parameters, false).ConfigureAwait(false);
			}

			return responseMessage;
		}
	}

	internal async Task<TResponse> GqlRequest<TResponse>(JObject parameters, bool handleRate = true)
	{
		string stringResponse = await GqlRequest(parameters, handleRate).ConfigureAwait(false);
		return JsonExtensions.ParseJson<TResponse>(stringResponse);
	}

	// PERSISTED REQUESTS
	internal async Task<string> PersistedQueryRequest(string query, JObject param, bool auth = false, bool searchFor = false, JObject headers = null)
	{
		JObject data = new JObject();
		// operationName is sent as JSON null, and variables appear only when param is given, so a
		// query without parameters has no variables field.
		data["operationName"] = null;
		data["query"] = query;

		if (param != null)
		{
			data["variables"] = param;
		}

		using (HttpClient httpClient = new HttpClient())
		{
			httpClient.DefaultRequestHeaders.Accept.Clear();
			httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
			httpClient.DefaultRequestHeaders.Add("User-Agent", "spade-ext");
			httpClient.DefaultRequestHeaders.Add("Client-Id", ClientId);
			// authToken is not a parameter of this method but a member of the class, so every
			// persisted query carries that one token.
			httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + authToken);

			// Each property of headers becomes a request header with its value as a string;
			// CreatePoll and EndPoll use this to send Client-Integrity.
			if (headers != null)
			{
				foreach (var child in headers.Children<JProperty>())
				{
					httpClient.DefaultRequestHeaders.Add(child.Name, child.Value.ToString());
				}
			}

			HttpMethod method;
			HttpRequestMessage request;
			
			string payloadString;
			// The search form is a GET with variables and extensions in the URL; the query is then
			// the persisted query's hash.
			if (searchFor)
			{
				data["extensions"] = new JObject { ["persistedQuery"] = new JObject { ["version"] = 1, ["sha256Hash"] = query } };
				method = HttpMethod.Get;
				var builder = new UriBuilder(GqlUrl);
				// The search form needs param, since data["variables"] is read here without a
				// check; both JSON values are escaped into the query string and the operation name
				// is fixed to SearchResultsPage_SearchResults.
				builder.Query = "operationName=SearchResultsPage_SearchResults&variables=" + Uri.EscapeDataString(data["variables"].ToString()) + "&extensions=" + Uri.EscapeDataString(data["extensions"].ToString());
				// In this branch payloadString holds the whole URL, so the verbose request log
				// shows the URL instead of a body.
				payloadString = builder.ToString();
				request = new HttpRequestMessage(method, payloadString);
			}
			else
			{
				method = HttpMethod.Post;
				payloadString = data.ToString();
				request = new HttpRequestMessage(method, GqlUrl);

				request.Content = new StringContent(payloadString, Encoding.UTF8, "application/json");
			}
			
			HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(false);

			string responseMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			Log.Debug($"{(int)response.StatusCode} {response.StatusCode} @ {method} PERSISTED QUERY");
			Log.Verbose("  [REQ] " + payloadString);
			Log.Verbose("  [RESP] " + responseMessage);

			// No 429 handling happens here: whatever the status, its body text is returned.
			return responseMessage;
		}
	}

	public async Task<TResponse> PersistedQueryRequest<TResponse>(string query, JObject param, bool auth = false, bool searchFor = false, JObject headers = null)
	{
		string stringResponse = await PersistedQueryRequest(query, param, auth, searchFor, headers).ConfigureAwait(false);

		return JsonExtensions.ParseJson<TResponse>(stringResponse);
	}
}
