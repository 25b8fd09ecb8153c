/*
 * Sends one authenticated request through httpClient, picking the helper by verb, and turns the
 * response into a typed result or an exception. Success bodies go to ParseResponse, while rate
 * limiting, server errors, unauthorized and other failures are each logged and raise their own
 * exception type.
 */
using FigBot.Common.Exceptions;
using Serilog;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;

public partial class ApiClient
{
	private async Task<T> SendRequest<T>(string method, string url, object payload, string accessToken)
	{
		HttpResponseMessage response = null;

		// Upper-casing the verb lets callers pass it in any letter case before it is matched
		// against the constants below.
		var verb = method.ToUpper();

		if (verb == Module.o<string>(-1785398193))
		{
			response = await httpClient.SendGetAsync(url, accessToken).ConfigureAwait(continueOnCapturedContext: false);
		}
		else if (verb == Module.r<string>(887152037))
		{
			response = await httpClient.SendPostAsync(url, payload, accessToken).ConfigureAwait(continueOnCapturedContext: false);
		}
		else if (verb == Module.r<string>(1580948387))
		{
			response = await httpClient.SendPutAsync(url, payload, accessToken).ConfigureAwait(continueOnCapturedContext: false);
		}
		else if (verb == Module.s<string>(1756383592))
		{
			response = await httpClient.SendPatchAsync(url, payload, accessToken).ConfigureAwait(continueOnCapturedContext: false);
		}
		else if (verb == Module.s<string>(100274367))
		{
			response = await httpClient.SendDeleteAsync(url, accessToken).ConfigureAwait(continueOnCapturedContext: false);
		}

		// If no verb branch matched, response stays null and the caller gets false or the default
		// of T instead of an exception.
		if (response == null)
		{
			Log.Debug(Module.o<string>(-581652626) + url);

			if (typeof(T) == typeof(bool))
			{
				return (T)(object)false;
			}

			return default(T);
		}

		if (response.IsSuccessStatusCode)
		{
			// A 204 has no body to parse, so bool callers get true and other types get a new
			// instance, which needs T to be constructible without arguments.
			if (response.StatusCode == HttpStatusCode.NoContent)
			{
				if (typeof(T) == typeof(bool))
				{
					return (T)(object)true;
				}

				return Activator.CreateInstance<T>();
			}

			return await ParseResponse<T>(response).ConfigureAwait(continueOnCapturedContext: false);
		}

		// Checked before the 5xx test and before any body is parsed.
		if (response.StatusCode == (HttpStatusCode)429)
		{
			Log.Warning(Module.s<string>(-308481362) + url + Module.q<string>(-432118244));
			throw new RateLimitExceededException(response);
		}

		if ((int)response.StatusCode >= 500)
		{
			Log.Warning(string.Format(Module.q<string>(-1034506546), (int)response.StatusCode, url));
			throw new ServiceUnavailableException(response.StatusCode, string.Format(Module.s<string>(-1451487136), (int)response.StatusCode, response.ReasonPhrase));
		}

		// Only non-success codes below 500 other than 429 reach here, and error may be null, so it
		// is read with null-conditionals.
		var error = await ParseResponse<ApiError>(response).ConfigureAwait(continueOnCapturedContext: false);

		if (response.StatusCode == HttpStatusCode.Unauthorized)
		{
			Log.Warning(Module.p<string>(226355372) + url + Module.p<string>(1852859990));
			throw new APIUnauthorizedException(error?.Message);
		}

		// Any remaining status, for example 404, ends here.
		Log.Error(string.Format(Module.o<string>(954242454), response.StatusCode, error?.Message, url));
		throw new APIFailedException(response.StatusCode, error?.Message);
	}
}
