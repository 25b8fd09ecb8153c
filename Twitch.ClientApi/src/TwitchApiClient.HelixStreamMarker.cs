/*
 * Creates a Helix stream marker for a user by sending a JSON payload and returning the first
 * marker or null. Small private helpers pass a URL on to the shared request methods.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<StreamMarker> HelixCreateStreamMarker(string user_id, string description = null)
    {
        JObject payload = new JObject { { "user_id", user_id ?? "" } };
        // A null or empty description is left out, so the payload then holds only user_id.
        if (!string.IsNullOrEmpty(description))
            payload["description"] = description;
        try
        {
            var response = await TwitchHelixGenericRequest<HelixResponse<StreamMarker>>("/streams/markers", payload).ConfigureAwait(false);
            // An empty Data list gives null instead of throwing.
            return response.Data.Count > 0 ? response.Data[0] : null;
        }
        catch (TwitchApiError)
        {
            // API errors are caught, so a failed request and an empty response both return null.
            return null;
        }
    }

    private async Task<T> SendAsync<T>(string url)
        => await SendApiRequestAsync<T>(url, "", null, "").ConfigureAwait(false);

    private async Task<bool> SendBoolAsync(string url)
        => await SendApiRequestAsync<bool>(url, "", null, "").ConfigureAwait(false);

    private async Task<bool> PostAsync(string first, string second)
    {
        var url = "" + first + "" + second;
        return await PostRequestAsync(url).ConfigureAwait(false);
    }
}
