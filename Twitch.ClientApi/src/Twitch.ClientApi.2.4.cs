/*
 * Builds JSON request bodies for event-subscription, clip and poll endpoints and sends each
 * through the shared SendRequest helper, returning the parsed response. Clip creation takes two
 * calls in order: a post that yields a clip id, then a lookup of that id, retried once after a
 * pause when it comes back empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{

    public async Task<EventSubResponse> RegisterEventSubscription(string sessionId, string callbackUrl, Dictionary<string, string> formParams, string eventType)
    {

        // The first argument is sent as the subscription type, the second as its version and the
        // fourth as the websocket session id, while formParams becomes the condition object key
        // for key.
        var content = new JObject();
        content.Add("type", sessionId);
        content.Add("version", callbackUrl);
        content.Add("condition", JObject.FromObject(formParams));
        var transport = new JObject();
        transport.Add("method", "websocket");
        transport.Add("session_id", eventType);
        content.Add("transport", transport);


        var response = await SendRequest<EventSubResponse>(ApiUrls.EVENTSUBS_POST_URL, content).ConfigureAwait(false);

        return response;
    }

    // Create a clip from a streamer given their broadcaster id
    public async Task<ClipData?> CreateClip(string requestPath)
    {
        var url = $"{ApiUrls.CLIPS_POST_URL}?broadcaster_id={requestPath}";
        try
        {
            // The post carries an empty body, and the broadcaster id travels only in the query
            // string.
            var responseIDs =
                await SendRequest<ApiResponse<ClipCreated>>(url, new JObject()).ConfigureAwait(false);

            if (responseIDs.Data.Count <= 0)
            {
                return null;
            }

            var id = responseIDs.Data[0];
            var clipUrl = $"{ApiUrls.CLIPS_PATCH_URL}?id={id.Id}";

            var response = await SendRequest<ApiResponse<ClipData>>(clipUrl);

            // An empty lookup gets exactly one more try after 15 seconds, and if that is still
            // empty the method falls through to return null.
            if (response.Data.Count == 0)
            {
                TimeSpan time = TimeSpan.FromSeconds(15);
                await Task.Delay(time);

                response = await SendRequest<ApiResponse<ClipData>>(clipUrl).ConfigureAwait(false);
            }

            if (response.Data.Count > 0)
            {
                var clip = response.Data[0];
                return clip;
            }

            return null;
        }
        catch (TwitchApiError)
        {
            // A TwitchApiError from any of the requests becomes null, so callers cannot tell a
            // failed creation from a clip that never appeared.
            return null;
        }
    }

    public async Task<Poll?> EndPoll(string pollField, JObject requestBody)
    {
        var content = new JObject();
        content.Add("broadcaster_id", pollField);
        // Json.NET Merge replaces broadcaster_id when requestBody carries a non-null value for it,
        // so the caller's body can override pollField.
        content.Merge(requestBody);

        var response = await SendRequest<ApiResponse<Poll>>(ApiUrls.POLLS_POST_URL, content).ConfigureAwait(false);

        // Only the first poll in Data is returned, and an empty list yields null.
        if (response.Data.Count > 0)
        {
            var poll = response.Data[0];
            return poll;
        }

        return null;

    }


}
