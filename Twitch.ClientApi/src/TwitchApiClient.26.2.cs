/*
 * Sends an HTTP request through a send helper picked by the request's method name, then turns the
 * response into a typed result or an exception. Success bodies are read as JSON into T, while 204
 * gives true for bool and default otherwise. A null response gives false or a new T. Status 429,
 * 5xx, 401 and other failures each log and throw a different exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Serilog;

public partial class TwitchApiClient
{
    /// <summary>
    /// Sends a request with the given HTTP method to the endpoint and reads the typed result.
    /// </summary>
    /// <param name="url">The HTTP method of the request.</param>
    /// <param name="endpoint">The endpoint.</param>
    /// <param name="root">The request body.</param>
    /// <param name="payload">The request payload.</param>
    /// <returns>An asynchronous operation that returns the result.</returns>
    private async Task<T> FetchAsync<T>(HttpMethod url, string endpoint, object root, string payload)
    {
        // Stays null when no branch matches the method name, which leads to the fallback result
        // below.
        HttpResponseMessage response = null;
        var method = url.Method;
        if (method == "")
        {
            // The get and delete helpers take no body, so only the post, put and patch helpers
            // receive root.
            response = await HttpClientExtensions.SendGetAsync(_httpClient, endpoint, payload).ConfigureAwait(false);
        }
        else if (method == "")
        {
            response = await HttpClientExtensions.SendPostAsync(_httpClient, endpoint, root, payload).ConfigureAwait(false);
        }
        else if (method == "")
        {
            response = await HttpClientExtensions.SendPutAsync(_httpClient, endpoint, root, payload).ConfigureAwait(false);
        }
        else if (method == "")
        {
            response = await HttpClientExtensions.SendPatchAsync(_httpClient, endpoint, root, payload).ConfigureAwait(false);
        }
        else if (method == "")
        {
            response = await HttpClientExtensions.SendDeleteAsync(_httpClient, endpoint, payload).ConfigureAwait(false);
        }

        if (response == null)
        {
            Log.Debug("" + endpoint);
            // For any T other than bool, Activator.CreateInstance<T> needs a parameterless
            // constructor or it throws.
            if (typeof(T) == typeof(bool))
            {
                return (T)(object)false;
            }

            return Activator.CreateInstance<T>();
        }

        if (response.IsSuccessStatusCode)
        {
            // A 204 response has no body to parse, so a bool caller gets true and a class type
            // gets null.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                if (typeof(T) == typeof(bool))
                {
                    return (T)(object)true;
                }

                return default(T);
            }

            return await ReadJsonAsync<T>(response).ConfigureAwait(false);
        }

        // 429 and 5xx are handled before any body is read, so those responses are never parsed as
        // ErrorResponse.
        if (response.StatusCode == (HttpStatusCode)429)
        {
            Log.Warning("" + endpoint + "");
            throw new RateLimitExceededException(response);
        }

        if ((int)response.StatusCode >= 500)
        {
            Log.Warning(string.Format("", (int)response.StatusCode, endpoint));
            throw new ServerErrorException(response.StatusCode, string.Format("", (int)response.StatusCode, response.ReasonPhrase));
        }

        // error may be null, hence the null-conditional reads of Message below.
        var error = await ReadJsonAsync<ErrorResponse>(response).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Log.Warning("" + endpoint + "");
            throw new UnauthorizedAccessException(error?.Message);
        }

        // Any other non-success status, such as 400 or 404, ends here.
        Log.Error(string.Format("", response.StatusCode, error?.Message, endpoint));
        throw new ClientApiResponseException(response.StatusCode, error?.Message);
    }
}
