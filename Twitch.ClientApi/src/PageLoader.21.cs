/*
 * Sends a request through one of several HttpClientExtensions helpers, picked by matching the
 * upper-cased path against fixed strings, and turns the response into a typed result or an
 * exception. A success returns the parsed body, or a fixed value for 204. A 429, a code of 500 or
 * more, a 401 and any other failure each throw through a different factory.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http;
using Serilog;

public partial class PageLoader
{
    private async Task<T> ExecuteAsync<T>(string path, string baseUrl, JObject json, string body)
    {
        HttpResponseMessage response = null;
        // Upper-casing lets paths that differ only in letter case pick the same helper.
        var method = path.ToUpper();

        if (method == Module.o<string>(344933062))
            response = await HttpClientExtensions.SendContentAsync(_httpClient, baseUrl, body).ConfigureAwait(false);
        else if (method == Module.o<string>(-134413495))
            response = await HttpClientExtensions.SendJsonWithMethodAsync(_httpClient, baseUrl, json, body).ConfigureAwait(false);
        else if (method == Module.o<string>(-1217362033))
            response = await HttpClientExtensions.SendJsonLoggedAsync(_httpClient, baseUrl, json, body).ConfigureAwait(false);
        else if (method == Module.p<string>(-103901290))
            response = await HttpClientExtensions.SendJsonAsync(_httpClient, baseUrl, json, body).ConfigureAwait(false);
        else if (method == Module.s<string>(-46577913))
            response = await HttpClientExtensions.SendRequestAsync(_httpClient, baseUrl, body).ConfigureAwait(false);

        // No branch matched, so no request was sent; bool callers get false and others a new T,
        // which needs a parameterless constructor or Activator throws.
        if (response == null)
        {
            Log.Debug(Module.s<string>(888100331) + baseUrl);

            if (typeof(T) == typeof(bool))
                return (T)(object)false;

            return Activator.CreateInstance<T>();
        }

        if (response.IsSuccessStatusCode)
        {
            // A 204 has no body to read, so bool callers get true and others default(T), which is
            // null for reference types.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                if (typeof(T) != typeof(bool))
                    return default(T);

                return (T)(object)true;
            }

            return await ReadResponseAsync<T>(response).ConfigureAwait(false);
        }

        // This is tested before the body is read, so a 429 body is never parsed.
        if (response.StatusCode == (HttpStatusCode)429)
        {
            // We hit the rate limit, don't retry.  Just return error to client.
            Log.Warning(Module.p<string>(1621918436) + baseUrl + Module.s<string>(407837436));
            throw CreateUnsuccessfulException(response);
        }

        if ((int)response.StatusCode >= 500)
        {
            Log.Warning(string.Format(Module.q<string>(2124333754), (int)response.StatusCode, baseUrl));
            throw CreateStatusCodeFailure(response.StatusCode, string.Format(Module.q<string>(347223054), (int)response.StatusCode, response.ReasonPhrase));
        }

        // Only codes outside 200–299 that are neither 429 nor 500 and up reach here; error? covers
        // a body that parses to null.
        var error = await ReadResponseAsync<ApiResponse>(response).ConfigureAwait(false);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Log.Warning(Module.s<string>(317885094) + baseUrl + Module.o<string>(-952089184));
            throw CreateErrorDetail(error?.Message);
        }

        // Error, log it and throw
        Log.Error(string.Format(Module.s<string>(528290963), response.StatusCode, error?.Message, baseUrl));
        throw CreateServiceStatusException(response.StatusCode, error?.Message);
    }
}
