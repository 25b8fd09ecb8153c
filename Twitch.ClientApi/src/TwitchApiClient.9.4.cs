/*
 * Creates stream markers by posting a JSON body to "markers", and builds endpoint strings for
 * SubAsync or TwitchHttpRequestAsync. CreateMarkerAsync returns the first marker in the response,
 * or null when there is none or a TwitchApiError is thrown.
 */
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
    public async Task<StreamMarker> CreateMarkerAsync(string firstArgument, string secondArgument = null)
    {
        var body = new JObject();
        // A null user id becomes an empty string, so "user_id" is always present.
        body.Add("user_id", firstArgument ?? string.Empty);
        // Null or empty descriptions leave the key out entirely.
        if (!string.IsNullOrEmpty(secondArgument))
        {
            body["description"] = secondArgument;
        }
        try
        {
            var result = await TwitchHttpRequestAsync<ApiResponse<StreamMarker>>("markers", body).ConfigureAwait(false);
            if(result.Data.Count > 0)
            {
                return result.Data[0];
            }
            return null;
        }
        catch (TwitchApiError)
        {
            // Only TwitchApiError becomes null; any other exception reaches the caller.
            return null;
        }
    }

    private async Task<bool> UnsubAsync(string endpoint)
    {
        // Returns the request's boolean result unchanged.
        return await TwitchHttpRequestAsync<bool>(endpoint, Module.p<string>(859715177), null, Module.r<string>(-1160179907)).ConfigureAwait(false);
    }

    public async Task<bool> RegisterForFollows(string baseUrl, string path)
    {
        // Caller strings are inserted verbatim between the Module values.
        var url = $"{Module.r<string>(158571583)}{baseUrl}{Module.p<string>(1314194026)}{path}";
        return await SubAsync(url).ConfigureAwait(false);
    }

    public async Task<bool> RegisterBroadcasterEvents(string urlSegmentOne, string urlSegmentTwo, string urlSegmentThree)
    {
        // The three caller segments alternate with Module values in a fixed order.
        var url = $"{Module.s<string>(1834498248)}{urlSegmentOne}{Module.p<string>(-329172741)}{urlSegmentTwo}{Module.o<string>(-2062811352)}{urlSegmentThree}";
        return await SubAsync(url).ConfigureAwait(false);
    }

    public async Task<bool> RegisterTopicAsync(string resourceName)
    {
        var url = $"{Module.p<string>(-273972860)}{resourceName}";
        return await SubAsync(url).ConfigureAwait(false);
    }
}
