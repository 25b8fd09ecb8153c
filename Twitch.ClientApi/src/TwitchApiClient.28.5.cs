/*
 * Sends one HTTP request through HttpHelper and turns the response into a typed result or an
 * exception. RequestAsync picks the helper call from the upper-cased Url value. It then checks the
 * outcome in a fixed order: no response, success, 429, 5xx, 401, then any other failure. Body is
 * both passed to the helper and written to the logs.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

public partial class TwitchApiClient
{
    private async Task<T> RequestAsync<T>(string Url, string Body, string content, CancellationToken Token)
    {
        HttpResponseMessage response = null;
        // Upper-casing lets a lower-case Url value select the same branch as its upper-case form.
        string method = Url.ToUpper();

        if (method == Module.s<string>(512738962))
            response = await HttpHelper.GetAsync(httpClient, Body, Token).ConfigureAwait(false);
        else if (method == Module.p<string>(-1648403465))
            response = await HttpHelper.PostAsync(httpClient, Body, content, Token).ConfigureAwait(false);
        else if (method == Module.p<string>(-606093948))
            response = await HttpHelper.DeleteAsync(httpClient, Body, Token).ConfigureAwait(false);
        else if (method == Module.q<string>(1430422286))
            response = await HttpHelper.PutAsync(httpClient, Body, content, Token).ConfigureAwait(false);
        else if (method == Module.o<string>(-1694612182))
            response = await HttpHelper.PatchAsync(httpClient, Body, content, Token).ConfigureAwait(false);

        // response stays null when Url matches none of the five branches. Callers expecting bool
        // get false; other callers get a new T, so T needs a parameterless constructor.
        if (response == null)
        {
            Log.Debug(Module.r<string>(2073279657) + Body);
            if (typeof(T) == typeof(bool))
                return (T)(object)false;
            return Activator.CreateInstance<T>();
        }

        if (response.IsSuccessStatusCode)
        {
            // A 204 response has no body to read, so bool callers get true and other callers get
            // default(T).
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                if (typeof(T) == typeof(bool))
                    return (T)(object)true;
                return default(T);
            }
            return await ReadResponseAsync<T>(response).ConfigureAwait(false);
        }

        // 429 and 5xx are handled before any error body is read, so those responses never parse
        // ErrorBody.
        if (response.StatusCode == (HttpStatusCode)429)
        {
            Log.Warning(Module.r<string>(-889203386) + Body + Module.o<string>(128455494));
            throw CreateRateLimitException(response);
        }

        if ((int)response.StatusCode >= 500)
        {
            Log.Warning(string.Format(Module.o<string>(201158424), (int)response.StatusCode, Body));
            throw CreateServerError(response.StatusCode, string.Format(Module.r<string>(-552804580), (int)response.StatusCode, response.ReasonPhrase));
        }

        // error may be null, which is why the lines below read error?.Message.
        ErrorBody error = await ReadResponseAsync<ErrorBody>(response).ConfigureAwait(false);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Log.Warning(Module.o<string>(395032904) + Body + Module.o<string>(128455494));
            throw CreateUnauthorizedException(error?.Message);
        }

        // Any remaining status, such as 404, ends here as a general API error.
        Log.Error(string.Format(Module.p<string>(-1527745036), response.StatusCode, error?.Message, Body));
        throw CreateApiError(response.StatusCode, error?.Message);
    }
}
