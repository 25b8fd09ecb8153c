/*
 * Sends page and ban requests through SendRequestAsync, building each URL by concatenating caller
 * arguments with other string parts. The page methods return SendRequestAsync's bool, while
 * BanUserAsync unwraps one BanRecord from the response. When two identifying arguments are equal,
 * the method returns false or null without sending anything.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
    public async Task<bool> SendPageAsync(string host, string pageKey)
    {
        // Equal values, including both being null, return false before any request is made.
        if (host == pageKey)
        {
            return false;
        }

        string url = Module.s<string>(-214281760) + host + Module.s<string>(1220474885) + pageKey;
        return await SendRequestAsync(url, (JObject)null).ConfigureAwait(false);
    }

    public async Task<bool> RefreshPageAsync(string host, string pageKey)
    {
        if (host == pageKey)
        {
            return false;
        }

        string url = Module.q<string>(258360916) + host + Module.r<string>(-1400246713) + pageKey;
        return await SendRequestAsync(url, (JObject)null).ConfigureAwait(false);
    }

    public async Task<bool> SavePageAsync(string pageId, string channelId, string path, string content)
    {
        // pageId is normalised in two steps: a null or empty value is replaced by a default name,
        // then any name that no AllowedValues entry accepts through MatchesTarget is replaced by a
        // fallback name.
        CaseInsensitiveMatcher matcher = new CaseInsensitiveMatcher();
        matcher.TargetName = pageId;
        if (string.IsNullOrEmpty(matcher.TargetName))
        {
            matcher.TargetName = Module.q<string>(-1749239079);
        }

        if (!AllowedValues.Any(matcher.MatchesTarget))
        {
            matcher.TargetName = Module.o<string>(1671140815);
        }

        string url = Module.s<string>(-1050424075) + channelId + Module.s<string>(1044583032) + path;
        JObject body = new JObject();
        body[Module.p<string>(-1023436442)] = content;
        body[Module.o<string>(-1483935041)] = matcher.TargetName;
        return await SendRequestAsync(url, body).ConfigureAwait(false);
    }

    public async Task<BanRecord> BanUserAsync(string source, string filter, int pageCount, string key)
    {
        if (source == filter)
        {
            return null;
        }

        string url = Module.o<string>(-1801563840) + source + Module.r<string>(-1299942514) + source;

        JObject data = new JObject();
        // A null filter is sent as an empty string, while a pageCount of zero or less and a null
        // or empty key leave their fields out of the body.
        data.Add(Module.q<string>(2000698373), filter ?? "");
        if (pageCount > 0)
        {
            data[Module.s<string>(837873113)] = pageCount;
        }

        if (!string.IsNullOrEmpty(key))
        {
            data[Module.p<string>(779424441)] = key;
        }

        JObject body = new JObject();
        body.Add(Module.q<string>(-14154006), data);

        ApiResponse<BanRecord> response = await SendRequestAsync<ApiResponse<BanRecord>>(url, body).ConfigureAwait(false);
        // Both zero and several records return null, so a record comes back only when exactly one
        // matches.
        if (response.Data.Count != 1)
        {
            return null;
        }

        return response.Data.First();
    }
}
