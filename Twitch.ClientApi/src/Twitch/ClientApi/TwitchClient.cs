/*
 * Sends an HTTP request through ItemReader with the shared _http client and a token, then turns
 * the response into a typed result or an ApiException. When no request is made, a fallback value
 * is returned; failure statuses are sorted by code before throwing, and success bodies go through
 * ReadContentAsync.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Common;
using Serilog;
using Twitch.Common.Models;

namespace Twitch.ClientApi
{
    public partial class TwitchClient
    {
        #region SendRequestAsync

        async Task<T> SendRequestAsync<T>(string method, string url, string payload, string token)
        {
            // Stays null when the uppercased method matches none of the branches below, which
            // leads to the fallback result.
            HttpResponseMessage response = null;

            string id = method.ToUpper();
            if (id == "")
                response = await ItemReader.GetAsync(_http, url, token).ConfigureAwait(false);
            else if (id == "")
                response = await ItemReader.PostAsync(_http, url, payload, token).ConfigureAwait(false);
            else if (id == "")
                response = await ItemReader.PutAsync(_http, url, payload, token).ConfigureAwait(false);
            else if (id == "")
                response = await ItemReader.PatchAsync(_http, url, payload, token).ConfigureAwait(false);
            else if (id == "")
                response = await ItemReader.DeleteAsync(_http, url, token).ConfigureAwait(false);

            // With no response, bool callers get false and other types get a new instance from the
            // parameterless constructor, so a T without one throws here.
            if (response == null)
            {
                Log.Debug("" + url);

                if (typeof(T) == typeof(bool))
                    return (T)(object)false;

                return Activator.CreateInstance<T>();
            }

            if (!response.IsSuccessStatusCode)
            {
                // A 429 or a 5xx status throws before the body is read; other failures parse an
                // ErrorResponse first so its message reaches the exception.
                if (response.StatusCode == (HttpStatusCode)429)
                {
                    Log.Warning("" + url + "");
                    throw new ApiException(response);
                }

                if ((int)response.StatusCode >= 500)
                {
                    Log.Warning(string.Format("", (int)response.StatusCode, url));
                    throw new ApiException(response.StatusCode, string.Format("", (int)response.StatusCode, response.ReasonPhrase));
                }

                ErrorResponse error = await ReadContentAsync<ErrorResponse>(response).ConfigureAwait(false);

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Log.Warning("" + url + "");
                    throw new ApiException(error?.Message);
                }

                Log.Error(string.Format("", response.StatusCode, error?.Message, url));
                throw new ApiException(response.StatusCode, error?.Message);
            }

            // A 204 has no body to parse, so bool callers get true and other types get default(T),
            // such as null for a class.
            if (response.StatusCode == HttpStatusCode.NoContent)
                return typeof(T) == typeof(bool) ? (T)(object)true : default(T);

            return await ReadContentAsync<T>(response).ConfigureAwait(false);
        }

        #endregion
    }
}
