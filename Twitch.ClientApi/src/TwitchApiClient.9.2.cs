using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Creates a clip for the specified broadcaster.
    /// </summary>
    /// <param name="BroadcasterId">ID of the broadcaster.</param>
    /// <returns>The created clip, or null if it could not be created or retrieved.</returns>
    private async Task<ClipData> CreateClip(string BroadcasterId)
    {
        // Only TwitchApiError is caught and turned into a null result. Any other exception
        // propagates to the caller.
        try
        {
            string url = "https://clips.twitch.tv/api/v2/clips/" + BroadcasterId;

            ConfiguredTaskAwaitable<Profile<ClipCreated>> createClipProfiledTask =
                PostAsync<Profile<ClipCreated>>(url, new JObject()).ConfigureAwait(false);

            // ConfigureAwait(false) lets the continuation run without returning to the captured
            // context.
            Profile<ClipCreated> createClipProfiled = await createClipProfiledTask;

            // An empty creation result means no clip was made, and the method falls through to
            // return null.
            if (createClipProfiled.Result.Count > 0)
            {
                ClipCreated clip = createClipProfiled.Result[0];
                string clipLookupPath = "https://clips.twitch.tv/api/v2/clips/" + clip.Id;

                Task<Profile<ClipData>> getClipProfiledTask = GetAsync<Profile<ClipData>>(clipLookupPath);

                Profile<ClipData> getClipProfiled = await getClipProfiledTask;
                if (getClipProfiled.Result.Count == 0)
                {
                    // Only one retry is made, 15 seconds after an empty lookup. Whatever the
                    // second lookup returns is final, so a clip that is still not visible by then
                    // yields null.
                    await Task.Delay(TimeSpan.FromSeconds(15));

                    getClipProfiled = await GetAsync<Profile<ClipData>>(clipLookupPath).ConfigureAwait(false);
                }

                // Only the first entry is used; an empty list after the retry gives null.
                return getClipProfiled.Result.Count > 0 ? getClipProfiled.Result[0] : null;
            }
        }
        catch (TwitchApiError)
        {
        }

        return null;
    }

    /// <summary>
    /// Requests the guest session for the given client.
    /// </summary>
    /// <param name="clientId">ID of the client.</param>
    /// <param name="authToken">Authentication token.</param>
    /// <returns>The first guest session returned, or null if there is none.</returns>
    private async Task<GuestSession> GetGuestSessionAsync(string clientId, string authToken)
    {
        string url = $"{DefaultGqlApiUrl}?id={clientId}&channel_id={authToken}";

        ConfiguredTaskAwaitable<Profile<GuestSession>> getGuestSessionProfiledTask =
            GetRawAsync<Profile<GuestSession>>(url).ConfigureAwait(false);

        Profile<GuestSession> getGuestSessionProfiled = await getGuestSessionProfiledTask;
        // FirstOrDefault returns null when the list is empty, which matches the documented null
        // result.
        GuestSession guestSession = getGuestSessionProfiled.Result.FirstOrDefault();

        return guestSession;
    }

    /// <summary>
    /// Requests an event subscription with the specified parameters.
    /// </summary>
    /// <returns>Event subscription response.</returns>
    private async Task<EventSubResponse> CreateEventSub(string broadcasterId, string sessionId, Dictionary<string, string> TransportParams, string secret)
    {
        string url = $"{DefaultOriginApiUrl}/eventsub/subscriptions";

        JObject body = new JObject();
        body.Add("type", broadcasterId);
        body.Add("version", sessionId);
        // Each dictionary entry becomes a JSON property of the condition object, with keys used as
        // property names.
        body.Add("condition", JObject.FromObject(TransportParams));

        JObject sessionJson = new JObject();
        sessionJson.Add("TRANSPORT_METHOD_KEY", "TRANSPORT_METHOD");
        sessionJson.Add("session_id", secret);
        body.Add("transport", sessionJson);

        ConfiguredTaskAwaitable<EventSubResponse> subscriptionProfiled =
            PostAsync<EventSubResponse>(url, body).ConfigureAwait(false);

        // The response is returned unchanged. Errors raised by PostAsync are not caught here and
        // reach the caller.
        EventSubResponse subscriptionProfiledResult = await subscriptionProfiled;

        return subscriptionProfiledResult;
    }
}
