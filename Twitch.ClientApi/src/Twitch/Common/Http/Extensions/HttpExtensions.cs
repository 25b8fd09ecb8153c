using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Twitch.Common.Http.Extensions
{
    /// <summary>Reading replies and writing request bodies for the Helix calls of TwitchApiClient.Helix.</summary>
    public static class HttpExtensions
    {
        /// <summary>The body as a stream, unzipped when the reply says it is gzip.</summary>
        public static async Task<Stream> ReadAsGZipStreamAsync(this HttpContent content)
        {
            var stream = await content.ReadAsStreamAsync().ConfigureAwait(false);
            return content.Headers.ContentEncoding.Contains("gzip") ? new GZipStream(stream, CompressionMode.Decompress) : stream;
        }

        public static Task<string> GetJsonString(this HttpResponseMessage response) => response.Content.ReadAsStringAsync();

        /// <summary>The pairs as a JSON object body.</summary>
        public static HttpContent ToStringContent(this Dictionary<string, string> content) =>
            new StringContent(JsonConvert.SerializeObject(content), System.Text.Encoding.UTF8, "application/json");

        public static HttpContent ToFormUrlEncodedContent(this Dictionary<string, string> content) => new FormUrlEncodedContent(content);
    }
}
