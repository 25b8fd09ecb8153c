/*
 * Sends one API request by HTTP verb and turns the response into a typed result or an exception.
 * The verb chooses the gateway call, and only POST, PUT and PATCH pass a body. With no response,
 * false or default is returned; a success yields the parsed body, or true or a new T for 204.
 * Failures are logged, then thrown by status: 429, 5xx, 401, then the rest.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    private async Task<T> SendAsync<T>(string method, string path, object body, string token)
    {
        HttpResponseMessage response = null;
        string id = ApiHelpers<T>.ToUpper(method);
        switch (id)
        {
            case "GET":
                response = await HttpGateway.GetAsync(_httpClient, path, token).ConfigureAwait(false);
                break;
            case "POST":
                response = await HttpGateway.PostAsync(_httpClient, path, body, token).ConfigureAwait(false);
                break;
            case "PUT":
                response = await HttpGateway.PutAsync(_httpClient, path, body, token).ConfigureAwait(false);
                break;
            case "DELETE":
                response = await HttpGateway.DeleteAsync(_httpClient, path, token).ConfigureAwait(false);
                break;
            case "PATCH":
                response = await HttpGateway.PatchAsync(_httpClient, path, body, token).ConfigureAwait(false);
                break;
        }

        // Also reached when the verb matched no case, so an unlisted verb is logged and returns
        // false or default instead of throwing.
        if (response == null)
        {
            ApiHelpers<T>.LogDebug("HTTPERRoR " + path);
            if (typeof(T) == typeof(bool))
            {
                return (T)(object)false;
            }
            return default(T);
        }

        if (response.IsSuccessStatusCode)
        {
            // A 204 has no body to parse, so a DELETE with T = bool gives true.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                if (typeof(T) == typeof(bool))
                {
                    return (T)(object)true;
                }
                return Activator.CreateInstance<T>();
            }
            return await ReadResponseAsync<T>(response).ConfigureAwait(false);
        }

        if (response.StatusCode == (HttpStatusCode)429)
        {
            ApiHelpers<T>.LogWarning("Rate limit reached for " + path + ", request rejected");
            throw ApiHelpers<T>.CreateRateLimitException(response);
        }

        // Checked before any failure body is read, so 5xx errors carry only the status code and
        // reason phrase.
        if ((int)response.StatusCode >= 500)
        {
            ApiHelpers<T>.LogWarning(string.Format("Server error {0} for {1}", (int)response.StatusCode, path));
            throw ApiHelpers<T>.CreateServerError(response.StatusCode, string.Format("Twitch Api returned non-successful status code: {0}\n{1}", (int)response.StatusCode, response.ReasonPhrase));
        }

        // Reached by non-2xx codes below 500 other than 429; the ?. below covers a failure body
        // that parsed to null.
        FailureInfo failure = await ReadResponseAsync<FailureInfo>(response).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            ApiHelpers<T>.LogWarning("Unauthorized request to " + path + ", request rejected");
            throw ApiHelpers<T>.CreateUnauthorizedException(failure?.Message);
        }

        // Any other code, such as 400 or 404, ends here.
        ApiHelpers<T>.LogError(string.Format("Request failed with {0}: {1} ({2})", response.StatusCode, failure?.Message, path));
        throw ApiHelpers<T>.CreateApiError(response.StatusCode, failure?.Message);
    }
}
