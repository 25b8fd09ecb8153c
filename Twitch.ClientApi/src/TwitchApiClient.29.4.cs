/*
 * Three methods that each report success as a bool. GetUserStatusAsync appends the channel to a
 * host template, sends the token inside a JObject through GetToUrlAsync, and maps a TwitchApiError
 * to false. The two Put methods check their input, log a warning and return false when it fails,
 * and otherwise fill their own positional slots of SendRequestAsync, passing defaults for the
 * rest.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    public async Task<bool> GetUserStatusAsync(string token_webtoken = null, string channel = null)
    {
        // A null channel concatenates as an empty string, so the URL is then the bare template.
        var url = api_TwitchHostActionTemplate + channel;

        try
        {
            var jsonObject = new JObject();
            jsonObject.Add("OAuth ", token_webtoken);
            var data = await GetToUrlAsync<bool>(url, jsonObject).ConfigureAwait(false);
            return data;
        }
        catch (Twitch.Common.Exceptions.TwitchApiError)
        {
            return false;
        }
    }

    public async Task<bool> PutChannelStatus(string Channel, bool Notifications, int seconds)
    {
        // Accepted range is 0 to 129600 inclusive; 129600 passes, while -1 and 129601 are rejected
        // before any request.
        if (seconds < 0 || seconds > 129600)
        {
            Serilog.Log.Warning(string.Format("seconds时间只能在129600以上 Con%60值{0}", seconds));
            return false;
        }

        var data = await SendRequestAsync(Channel, default(bool?), default(int?), Notifications, seconds, default(bool?), default(int?), default(bool?), default(bool?), default(bool?)).ConfigureAwait(false);
        // Any non-null response counts as success.
        return data != null;
    }

    public async Task<bool> PutBindEamil(string Email, int Hashes, bool Notifications)
    {
        // Only values contained in Hash pass; any other value returns false without sending.
        if (!Hash.Contains(Hashes))
        {
            Serilog.Log.Warning(string.Format("只能在{0}", string.Join(",", Hash), Hashes));
            return false;
        }

        var data = await SendRequestAsync(Email, default(bool?), default(int?), default(bool?), default(int?), Notifications, Hashes, default(bool?), default(bool?), default(bool?)).ConfigureAwait(false);
        return data != null;
    }
}
