/*
 * Private helpers that forward calls to SendRequestAsync and decode JSON responses with the shared
 * Serializer; the three generic wrappers differ only in whether a JObject body is passed, and
 * ExistsAsync builds a URL for CheckUrlAsync.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
    #region http request

    private async Task<T> SendJsonRequestAsync<T>(string url, JObject body)
    {
        return await SendRequestAsync<T>(url, "", body, "").ConfigureAwait(false);
    }

    private async Task<T> DeleteAsync<T>(string url)
    {
        // Passes null where the other wrappers pass their JObject body.
        return await SendRequestAsync<T>(url, "", null, "").ConfigureAwait(false);
    }

    private async Task<T> SendJsonBodyAsync<T>(string url, JObject body)
    {
        return await SendRequestAsync<T>(url, "", body, "").ConfigureAwait(false);
    }

    private async Task<bool> ExistsAsync(string prefix, string suffix)
    {
        // The prefix is joined into the URL twice, followed by the suffix.
        var url = string.Concat(new string[] { "", prefix, "", prefix, "", suffix });

        return await CheckUrlAsync(url).ConfigureAwait(false);
    }

    private static async Task<T> ReadJsonAsync<T>(HttpResponseMessage response)
    {
        // Json.NET deserializes straight from the response stream, and the nested usings dispose
        // the readers and stream afterwards.
        using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
        using (var reader = new StreamReader(stream))
        using (var json = new JsonTextReader(reader))
        {
            var list = Serializer.Deserialize<T>(json);

            return list;
        }
    }
    #endregion
}
