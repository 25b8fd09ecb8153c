/*
 * Sends an HTTP request through one of several HttpClientExtensions helpers, chosen by the
 * upper-cased method text, and turns the response into a typed result or an exception. Failed
 * responses map by status: 429 to a rate-limit exception, 5xx to a server error, 401 to an
 * unauthorized error, and anything else to a general API error carrying the error body's message.
 * Successful responses are read through ReadResponseAsync.
 */
#pragma warning disable IDE0007 // Use implicit type

#nullable enable

using System;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
	#region Methods
	private async System.Threading.Tasks.Task<T> SendRequestAsync<T>(string httpMethod, string url, JObject? body, string? accessToken)
	{
		// Stays null when no branch matches the method text, which leads to the fallback below.
		HttpResponseMessage? response = null;
		var method = ApiHelpers<T>.ToUpperText(httpMethod);
		if (method == "")
			response = await HttpClientExtensions.GetWithLogAsync(_httpClient, url, accessToken).ConfigureAwait(false);
		else if (method == "")
			response = await HttpClientExtensions.SendJsonBodyAsync(_httpClient, url, body, accessToken).ConfigureAwait(false);
		else if (method == "")
			response = await HttpClientExtensions.SendJsonContentAsync(_httpClient, url, body, accessToken).ConfigureAwait(false);
		else if (method == "")
			response = await HttpClientExtensions.SendJsonAsync(_httpClient, url, body, accessToken).ConfigureAwait(false);
		else if (method == "")
			response = await HttpClientExtensions.SendRequestAsync(_httpClient, url, accessToken).ConfigureAwait(false);

		// Without a response, a bool caller gets false and any other caller gets a new instance of
		// T rather than an exception.
		if (response is null)
		{
			ApiHelpers<T>.LogDebug("" + url);
			if (typeof(T) == typeof(bool))
				return (T) (object) false;
			return Activator.CreateInstance<T>();
		}

		if (!response.IsSuccessStatusCode)
		{
			if (response.StatusCode == (HttpStatusCode) 429)
			{
				ApiHelpers<T>.LogWarning("" + url + "");
				throw ApiHelpers<T>.CreateRateLimitException(response);
			}
			if ((int) response.StatusCode >= 500)
			{
				ApiHelpers<T>.LogWarning(string.Format("", (int) response.StatusCode, url));
				throw ApiHelpers<T>.CreateServerError(response.StatusCode, string.Format("", (int) response.StatusCode, response.ReasonPhrase));
			}
			// The error body is read only for failures other than 429 and 5xx, and its message may
			// be null.
			var errorBody = await ReadResponseAsync<ErrorBody>(response).ConfigureAwait(false);
			if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				ApiHelpers<T>.LogWarning("" + url + "");
				throw ApiHelpers<T>.CreateUnauthorizedError(errorBody?.Message);
			}
			ApiHelpers<T>.LogError(string.Format("", response.StatusCode, errorBody?.Message, url));
			throw ApiHelpers<T>.CreateApiError(response.StatusCode, errorBody?.Message);
		}

		// A 204 response has no body to read, so a bool caller gets true and any other caller gets
		// default, which is null for reference types.
		if (response.StatusCode == HttpStatusCode.NoContent)
		{
			if (typeof(T) == typeof(bool))
				return (T) (object) true;
			return default!;
		}
		return await ReadResponseAsync<T>(response).ConfigureAwait(false);
	}
	#endregion
}
