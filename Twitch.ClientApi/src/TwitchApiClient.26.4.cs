/*
 * Sends an HTTP request through the ApiRequests helper that matches the method name, using the
 * shared HttpClient, and turns the response into a typed result or an exception. Success bodies
 * are parsed as JSON, and a 204 reply yields true for bool and the default value otherwise. Rate
 * limiting, server errors, unauthorized replies and other failures each log a message and throw
 * their own exception type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.Common.Helpers;

public partial class TwitchApiClient
{
    private async Task<T> SendAsync<T>(string method, string uri, HttpContent content, Dictionary<string, string> headers) where T : new()
    {
        HttpResponseMessage response = null;
        // Upper-casing lets "get" or "Get" match Method.GET.ToString(); a name outside the five
        // branches leaves response null.
        string id = method.ToUpper();

        if (id == Method.GET.ToString())
        {
            response = await ApiRequests.GetAsync(HttpClient, uri, headers).ConfigureAwait(false);
        }
        else if (id == Method.POST.ToString())
        {
            response = await ApiRequests.PostAsync(HttpClient, uri, content, headers).ConfigureAwait(false);
        }
        else if (id == Method.PUT.ToString())
        {
            response = await ApiRequests.PutAsync(HttpClient, uri, content, headers).ConfigureAwait(false);
        }
        else if (id == Method.PATCH.ToString())
        {
            response = await ApiRequests.PatchAsync(HttpClient, uri, content, headers).ConfigureAwait(false);
        }
        else if (id == Method.DELETE.ToString())
        {
            response = await ApiRequests.DeleteAsync(HttpClient, uri, headers).ConfigureAwait(false);
        }

        if (response == null)
        {
            Serilog.Log.Debug("No response received for request to " + uri);

            // With no response, bool callers get false and other types get a fresh instance from
            // the new() constraint.
            if (typeof(T) == typeof(bool))
            {
                return (T)(object)false;
            }

            return new T();
        }

        if (response.IsSuccessStatusCode)
        {
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                // Empty body, but response messages
                if (typeof(T) == typeof(bool))
                {
                    return (T)(object)true;
                }

                // For reference types default(T) is null, unlike the new T() returned when there
                // is no response.
                return default(T);
            }

            return await ReadAsJsonAsync<T>(response).ConfigureAwait(false);
        }

        if (response.StatusCode == (HttpStatusCode)429 /* Rate limited */)
        {
            Serilog.Log.Warning($"Rate limited when attempting to reach {uri}.");
            throw new RateLimitException(response);
        }

        if ((int)response.StatusCode >= 500)
        {
            Serilog.Log.Warning(string.Format("Server error {0} received for request to {1}", (int)response.StatusCode, uri));
            throw new ServerErrorException(response.StatusCode, string.Format("Server error {0}: {1}", (int)response.StatusCode, response.ReasonPhrase));
        }

        // The error body is read only after the 429 and 5xx checks, so those paths never parse it;
        // error may still be null, hence the ?. accesses.
        ApiError error = await ReadAsJsonAsync<ApiError>(response).ConfigureAwait(false);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Serilog.Log.Warning($"Bearer token not recognized when attempting to reach {uri}.");
            throw new UnauthorizedException(error?.Message);
        }

        Serilog.Log.Error(string.Format("! API {0} - {1} - {2}", response.StatusCode, error?.Message, uri));
        // Any remaining non-success status, such as 400 or 404, ends here.
        throw new ApiException(response.StatusCode, error?.Message);
    }
}
