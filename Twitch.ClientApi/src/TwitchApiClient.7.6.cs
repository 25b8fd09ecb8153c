/*
 * Sends four kinds of request to a remote JSON API, each building an endpoint from strings fetched
 * through Module lookups joined with caller arguments. Guards return false or null before any
 * request when two inputs are equal. UpdateModeAsync checks its mode against _allowedModes before
 * sending. TimeoutUserAsync nests optional fields in an outer object and keeps a result only when
 * exactly one item comes back. CheckExistsAsync turns a TwitchApiError into false.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{
    public async Task<bool> PostPairAsync(string LeftValue, string RightValue)
    {
        // nothing to send when both sides are the same
        if (LeftValue == RightValue)
        {
            return false;
        }

        string endpoint = Module.p<string>(-1140157219) + LeftValue + Module.p<string>(-1957396111) + RightValue;
        // No body object is built here, and SendJsonAsync's result is returned unchanged.
        return await SendJsonAsync(endpoint, (JObject) null).ConfigureAwait(false);
    }

    public async Task<bool> UpdateModeAsync(string Key, string BaseUrl, string PathSuffix, string Value)
    {
        string mode = Key;

        // no mode given, use the default one
        if (string.IsNullOrEmpty(mode))
        {
            mode = Module.o<string>(-1626097032);
        }

        // unknown mode, use the fallback one
        if (!_allowedModes.Any(allowed => allowed == mode))
        {
            // This check runs after the default is filled in, so an empty Key keeps the default
            // only if _allowedModes lists it; otherwise it also becomes the fallback.
            mode = Module.r<string>(-654491101);
        }

        string endpoint = Module.q<string>(1501027939) + BaseUrl + Module.o<string>(1159653896) + PathSuffix;

        var request = new JObject();
        request[Module.r<string>(-1905791694)] = Value;
        request[Module.q<string>(1899044084)] = mode;

        return await SendJsonAsync(endpoint, request).ConfigureAwait(false);
    }

    public async Task<UserTimeout> TimeoutUserAsync(string Host, string Query, int PageSize, string Cursor)
    {
        // a channel can't do this to itself
        if (Host == Query)
        {
            return null;
        }

        // Host fills both places in the endpoint, while Query travels in the body, with null sent
        // as an empty string.
        string endpoint = Module.q<string>(-1887761165) + Host + Module.s<string>(228029327) + Host;

        var data = new JObject();
        data.Add(Module.o<string>(-1875747668), Query ?? "");

        // A PageSize of zero or below leaves the field out, so only the query is sent.
        if (PageSize > 0)
        {
            data[Module.s<string>(901840546)] = PageSize;
        }

        if (!string.IsNullOrEmpty(Cursor))
        {
            data[Module.o<string>(-1623268894)] = Cursor;
        }

        var request = new JObject();
        request.Add(Module.q<string>(711248393), data);

        ApiResponse<UserTimeout> response = await SendJsonAsync<ApiResponse<UserTimeout>>(endpoint, request).ConfigureAwait(false);

        // Zero items and several items both give null; two matches return null, not the first.
        if (response.Data.Count == 1)
        {
            return response.Data.First();
        }

        return null;
    }

    public async Task<bool> CheckExistsAsync(string ChannelName)
    {
        string endpoint = Module.q<string>(-2114305713) + ChannelName;

        try
        {
            return await RequestAsync(endpoint).ConfigureAwait(false);
        }
        catch (TwitchApiError ex)
        {
            if (ex.ErrorCode == HttpStatusCode.NotFound)
            {
                Log.Error(Module.q<string>(-1829561842));
            }

            // Every TwitchApiError gives false, but only a 404 is logged; other exception types
            // still propagate.
            return false;
        }
    }
}
