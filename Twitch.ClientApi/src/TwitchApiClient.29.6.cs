/*
 * Sends one HTTP request through RequestFactory, chosen by the upper-cased method name, and turns
 * the response into a typed result or an exception. A missing response yields false or a fresh
 * instance of T, a 204 yields true or the default, and any other success is read as JSON into T.
 * Failures are sorted by status in order: 429 first, then 500 and above, then 401, then any other
 * code; each is logged with the key before throwing.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Serilog;

public partial class TwitchApiClient
{
	private async Task<T> SendApiRequestAsync<T>(string endpoint, string apiKey, string path, object payload)
	{
		HttpResponseMessage response = null;
		// Upper-casing lets callers pass the verb in any case; a verb matching no branch sends
		// nothing and leaves response null.
		string method = endpoint.ToUpper();
		if (method == Module.s<string>(1705237480))
		{
			response = await RequestFactory.GetAsync(_httpClient, apiKey, path).ConfigureAwait(continueOnCapturedContext: false);
		}
		else if (method == Module.o<string>(922729881))
		{
			response = await RequestFactory.PostAsync(_httpClient, apiKey, payload, path).ConfigureAwait(continueOnCapturedContext: false);
		}
		else if (method == Module.s<string>(2098697424))
		{
			response = await RequestFactory.PutAsync(_httpClient, apiKey, payload, path).ConfigureAwait(continueOnCapturedContext: false);
		}
		else if (method == Module.r<string>(1319627487))
		{
			response = await RequestFactory.PatchAsync(_httpClient, apiKey, payload, path).ConfigureAwait(continueOnCapturedContext: false);
		}
		else if (method == Module.o<string>(-1901200910))
		{
			response = await RequestFactory.DeleteAsync(_httpClient, apiKey, path).ConfigureAwait(continueOnCapturedContext: false);
		}

		// Reached when no branch matched; for a reference type T, Activator needs a public
		// parameterless constructor or it throws.
		if (response == null)
		{
			Log.Debug(Module.p<string>(-816707592) + apiKey);
			if (typeof(T) == typeof(bool))
			{
				return (T)(object)false;
			}
			return Activator.CreateInstance<T>();
		}

		if (!response.IsSuccessStatusCode)
		{
			if ((int)response.StatusCode == 429)
			{
				Log.Warning(Module.r<string>(546477816) + apiKey + Module.r<string>(-969064076));
				throw CreateRateLimitException(response);
			}
			if ((int)response.StatusCode >= 500)
			{
				Log.Warning(string.Format(Module.p<string>(2095821739), (int)response.StatusCode, apiKey));
				throw CreateServerError(string.Format(Module.r<string>(2137517222), (int)response.StatusCode, response.ReasonPhrase));
			}
			// The error body is read only for 4xx codes other than 429; the parsed error may be
			// null, so Message is read with ?.
			ErrorInfo error = await ReadJsonAsync<ErrorInfo>(response).ConfigureAwait(continueOnCapturedContext: false);
			if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				Log.Warning(Module.q<string>(251906553) + apiKey + Module.o<string>(179434249));
				throw CreateUnauthorizedError(error?.Message);
			}
			Log.Error(string.Format(Module.o<string>(-1838981874), response.StatusCode, error?.Message, apiKey));
			throw CreateApiError(response.StatusCode, error?.Message);
		}

		// A 204 has no body to parse, so bool callers get true to signal success and other types
		// get their default.
		if (response.StatusCode == HttpStatusCode.NoContent)
		{
			if (typeof(T) == typeof(bool))
			{
				return (T)(object)true;
			}
			return default(T);
		}

		return await ReadJsonAsync<T>(response).ConfigureAwait(continueOnCapturedContext: false);
	}
}
