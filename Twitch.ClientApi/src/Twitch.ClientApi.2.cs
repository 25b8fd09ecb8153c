using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Logger = Serilog.Log;
using Newtonsoft.Json;
using Twitch.ClientApi;
using Twitch.Common;
using Common.Death;
using Twitch.Death;
using Common.Helpers;

public partial class PageLoader
{
    /// <summary>
    /// Reads the whole body as a stream into one T using the shared Serializer. Reading stops when
    /// the first JSON value is complete. A "null" body yields default(T).
    /// </summary>
    private static async Task<T> ReadJsonAsync<T>(HttpResponseMessage response)
    {
        T result;
        // The response is not disposed here, so the caller still owns it. Only its content stream
        // is closed.
        using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                using (JsonTextReader jsonReader = new JsonTextReader(reader))
                {
                    T newSummoner = Serializer.Deserialize<T>(jsonReader);
                    result = newSummoner;
                }
            }
        }
        return result;
    }

    private async Task<bool> CheckConcatenatedAsync(string first, string second)
    {
        // Unlike the other checks, this one still sends a request when both users are the same. It
        // puts the first value into the URL twice.
        string url = Module.o<string>(322478491) + first + Module.p<string>(-1036636166) + first + Module.q<string>(1304817566) + second;
        return await this.CheckUrlAsync(url).ConfigureAwait(false);
    }

    private async Task<bool> CheckKeyAsync(string first, string second)
    {
        bool result;
        // Uses ordinal string equality, so the same user is answered false without a request. Two
        // nulls also count as equal.
        if (first == second)
        {
            result = false;
        }
        else
        {
            result = await this.CheckUrlAsync(Module.p<string>(1445292573) + first + Module.q<string>(-1447881593) + second).ConfigureAwait(false);
        }
        return result;
    }

    private async Task<bool> CheckValueAsync(string first, string second)
    {
        bool result;
        if (first == second)
        {
            result = false;
        }
        else
        {
            result = await this.CheckUrlAsync(Module.s<string>(-2062235474) + first + Module.p<string>(1816325809) + second).ConfigureAwait(false);
        }
        return result;
    }
}
