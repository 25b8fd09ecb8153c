/*
 * Reads and deletes stream markers on the /streams/markers endpoint. The read builds a JSON object
 * holding the user ID and an optional video ID. The delete puts the user and marker IDs in the
 * query string.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<StreamMarker> GetStreamMarkerAsync(string api_key, string user_id, string video_id)
    {
        var endpoint = "/streams/markers";

        var content = new JObject
        {
            { "user_id", user_id ?? ""}
        };

        // A null or empty video ID is left out of the request rather than sent blank.
        if (!string.IsNullOrEmpty(video_id))
        {
            content["video_id"] = video_id;
        }


        try
        {
            var result = await _getHelixAuthAsync<HelixResponse<StreamMarker>>(endpoint, content).ConfigureAwait(false);

            // Only the first marker in the Helix data list is returned.
            if (result._data.Count > 0)
            {
                return result._data[0];
            }

            return null;
        }
        catch (Twitch.Common.Exceptions.TwitchApiError)
        {
            // An API error gives null, the same as an empty result, so callers cannot tell the two
            // apart.
            return null;
        }

    }

    public async Task<bool> RemoveStreamMarkerAsync(string api_key, string user_id, string video_id, string marker_id)
    {
        var endpoint = "/streams/markers";
        
        var param = $"?user_id={user_id}&id={marker_id}";

        return await _deleteHelixAuthAsync(endpoint + param).ConfigureAwait(false);
    }
}
