/*
 * Private helpers that route Twitch API requests: two pass a path with empty defaults to the
 * generic sender, one reports whether a kraken channel follows URL succeeds, and one posts a JSON
 * body to create a helix stream marker.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

#nullable enable
public partial class TwitchApiClient
{
    private async Task<T> CallApiAsync<T>(string requestPath)
    {
        return await this.SendRequestAsync<T>(requestPath, "", null, "").ConfigureAwait(false);
    }

    private async Task<bool> CallApiBoolAsync(string requestPath)
    {
        return await this.SendRequestAsync<bool>(requestPath, "", null, "").ConfigureAwait(false);
    }

    private async Task<bool> CheckFollowsAsync(string firstPart, string secondPart)
    {
        var url = $"{ApiBaseUrl}kraken/channels/" + firstPart + "/follows/" + secondPart;

        return await this.RequestSucceededAsync(url).ConfigureAwait(false);
    }

    private async Task<StreamMarker?> CreateStreamMarkerAsync(string? description, string? userId)
    {
        var url = $"{ApiBaseUrl}helix/streams/markers";
        var j = new JObject();
        // A null description becomes an empty string; user_id is added only when non-empty.
        j["description"] = description ?? "";

        if (!String.IsNullOrEmpty(userId))
            j["user_id"] = userId;

        try
        {
            // Yields null when data is empty or the call throws TwitchApiError.
            return (await this.PostJsonAsync<ApiResponse3<StreamMarker>>(url, j).ConfigureAwait(false)).data.FirstOrDefault();
        }
        catch (TwitchApiError)
        {
            return null;
        }
    }
}
