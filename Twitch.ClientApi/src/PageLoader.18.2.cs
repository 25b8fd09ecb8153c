/*
 * Sends one HTTP request through RequestSender and turns the response into a typed result or an
 * exception. The upper-cased method name is matched against looked-up strings to pick the sender
 * call. An unmatched name sends nothing and yields false or the default of T. Successes
 * deserialize the body, while 429, 5xx, 401 and other failures each log and throw a different
 * error.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Serilog;

public partial class PageLoader
{
    private async Task<T> FetchAsync<T>(string method, string resourceId, string requestBody, string pathSuffix)
    {
        HttpResponseMessage response = null;
        // Upper-casing makes the match ignore the caller's casing, so a lower-case name still
        // meets an upper-case key.
        string verb = method.ToUpper();

        if (verb == Module.LookupPrefix<string>(-50399575))
            response = await RequestSender.GetAsync(_httpClient, resourceId, pathSuffix).ConfigureAwait(false);
        else if (verb == Module.LookupPrefix<string>(-2086600365))
            response = await RequestSender.PostAsync(_httpClient, resourceId, requestBody, pathSuffix).ConfigureAwait(false);
        else if (verb == Module.LookupText<string>(1064704486))
            response = await RequestSender.PutAsync(_httpClient, resourceId, requestBody, pathSuffix).ConfigureAwait(false);
        else if (verb == Module.LookupText<string>(-1194715849))
            response = await RequestSender.PatchAsync(_httpClient, resourceId, requestBody, pathSuffix).ConfigureAwait(false);
        else if (verb == Module.LookupSeparator<string>(956330902))
            response = await RequestSender.DeleteAsync(_httpClient, resourceId, pathSuffix).ConfigureAwait(false);

        // Reached only when no branch matched, so no request was sent.
        if (response == null)
        {
            Log.Debug(Module.LookupSeparator<string>(-1306772312) + resourceId);
            return typeof(T) == typeof(bool) ? (T)(object)false : default(T);
        }

        if (response.IsSuccessStatusCode)
        {
            // A 204 has no body to deserialize, so bool callers get true and others get a new
            // instance; Activator throws if T lacks a public parameterless constructor.
            if (response.StatusCode == HttpStatusCode.NoContent)
                return typeof(T) == typeof(bool) ? (T)(object)true : Activator.CreateInstance<T>();

            return await DeserializeResult<T>(response).ConfigureAwait(false);
        }

        if ((int)response.StatusCode == 429)
        {
            Log.Warning(Module.LookupText<string>(-1675313378) + resourceId + Module.LookupBase<string>(8442842));
            throw CreateResponseFailure(response);
        }

        if ((int)response.StatusCode >= 500)
        {
            Log.Warning(string.Format(Module.LookupText<string>(2079436920), (int)response.StatusCode, resourceId));
            throw CreateStatusFailure(response.StatusCode,
                string.Format(Module.LookupText<string>(-1451440004), (int)response.StatusCode, response.ReasonPhrase));
        }

        // The error body is read only for failures other than 429 and 5xx; the result may be null,
        // hence the null-conditional Message reads.
        ErrorResponse error = await DeserializeResult<ErrorResponse>(response).ConfigureAwait(false);

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Log.Warning(Module.LookupText<string>(234912552) + resourceId + Module.LookupSeparator<string>(2110747675));
            throw CreateApiError(error?.Message);
        }

        // Catches every remaining non-success code, for example 400 or 404.
        Log.Error(string.Format(Module.LookupPrefix<string>(1482060126), response.StatusCode, error?.Message, resourceId));
        throw CreateStatusException(response.StatusCode, error?.Message);
    }
}
