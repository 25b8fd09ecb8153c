using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.Channel;
using Twitch.Common.Models.Chat;
using Twitch.Common.Models.Misc;

/// <summary>
///     Represents a Twitch Client API instance.
/// </summary>
public partial class TwitchApiClient
{
    /// <summary>
    ///     Gets the current EventSub subscriptions.
    /// </summary>
    public async Task<EventSubResponse> GetEventSubStatusAsync()
    {
        // ConfigureAwait(false) lets the continuation run off the caller's synchronization
        // context, so callers that block on the task from a UI context do not deadlock. Every call
        // in this class follows the same rule.
        return await Request<EventSubResponse>(Methods.GET, Endpoints.BaseEndpoint(), Endpoints.CreateEventSub)
            .ConfigureAwait(false);
    }

    /// <summary>
    ///     Polls the EventSub endpoint.
    /// </summary>
    public async Task<EventSubResponse> PollEventSubAsync()
    {
        // This posts to the same path used for creating subscriptions, but with no content.
        return await Request<EventSubResponse>(Methods.POST, Endpoints.BaseEndpoint(), Endpoints.CreateEventSub)
            .ConfigureAwait(false);
    }

    /// <summary>
    ///     Checks whether a token is accepted by the API.
    /// </summary>
    public async Task<bool> CheckTokenAsync(string token)
    {
        // The top-categories endpoint serves only as a probe here. Any 2xx status means the token
        // is accepted, and every other status, including server errors, yields false.
        var result = await Request(Methods.GET, Endpoints.BaseEndpoint(), Endpoints.GetTopCategoriesAsync, UserToken: token).ConfigureAwait(false);
        return result.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Creates an EventSub subscription.
    /// </summary>
    public async Task<EventSubResponse> CreateEventSubSubscriptionAsync(string sessionId, string eventType,
        Dictionary<string, string> condition, string secret)
    {
        // A null condition still sends an empty condition object. Each value is written as a JSON
        // string, so numeric ids must be passed in string form.
        var conditionJson = new JObject();
        if (condition != null)
        {
            foreach (var pair in condition)
                conditionJson[pair.Key] = pair.Value;
        }

        // The transport ties the subscription to the websocket session named by sessionId. The
        // version is fixed at "1" for every event type.
        var json = new JObject
        {
            ["type"] = eventType,
            ["version"] = "1",
            ["condition"] = conditionJson,
            ["transport"] = new JObject
            {
                ["method"] = "websocket",
                ["session_id"] = sessionId
            }
        };
        return await Request<EventSubResponse>(Methods.POST, Endpoints.BaseEndpoint(), Endpoints.CreateEventSub, content: json.ToString())
            .ConfigureAwait(false);
    }

    /// <summary>
    ///     Sends a request and reports whether it succeeded.
    /// </summary>
    public async Task<bool> RequestSucceededAsync(string baseUrl, string path, string userToken)
    {
        // Only the status code matters here, and the response body is never read.
        var result = await Request(Methods.GET, baseUrl, path, UserToken: userToken).ConfigureAwait(false);
        return result.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Invites a user to a guest star session.
    /// </summary>
    public async Task<bool> SendGuestStarInviteAsync(string broadcasterId, string sessionId, string guestId)
    {
        // A new idempotency key is generated on each call, so calling again sends a second,
        // distinct invite request rather than a repeat of the first.
        var invite = new JObject
        {
            ["broadcaster_id"] = broadcasterId,
            ["session_id"] = sessionId,
            ["invitee_user_id"] = guestId,
            ["idempotency_key"] = Guid.NewGuid().ToString()
        };

        var result = await Request(Methods.POST, Endpoints.BaseEndpoint(), "guest-star/v1/queue/invite", invite)
            .ConfigureAwait(false);
        return result.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Returns guest star settings for a channel
    /// </summary>
    /// <param name="channelId"></param>
    /// <returns></returns>
    public async Task<GuestStarSettings> GetGuestStarSettingsAsync(string channelId, string userToken)
    {
        // channelId is inserted into the query string as is, so it must already be URL-safe.
        var result = await Request(Methods.GET, Endpoints.BaseEndpoint(),
            "guest-star/v1/moderator_settings?broadcaster_id=" + channelId, UserToken: userToken).ConfigureAwait(false);
        // The body is deserialized whatever the status code. The create and join calls differ:
        // they return null on failure.
        return await result.Content.ReadAsAsync<GuestStarSettings>().ConfigureAwait(false);
    }

    /// <summary>
    ///     Saves guest star settings for a channel
    /// </summary>
    /// <param name="channelId"></param>
    /// <param name="payload"></param>
    /// <returns></returns>
    public async Task<bool> SaveGuestStarSettingsAsync(string channelId, JObject payload)
    {
        // When payload is given, the caller's own object gets broadcaster_id set, overwriting any
        // value it already held.
        var json = payload ?? new JObject();
        json["broadcaster_id"] = channelId;

        var result = await Request(Methods.PUT, Endpoints.BaseEndpoint(), "guest-star/v1/moderator_settings", json)
            .ConfigureAwait(false);
        return result.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Create a guest star session
    /// </summary>
    /// <param name="channelId"></param>
    /// <returns></returns>
    public async Task<GuestSession> CreateGuestSessionAsync(string channelId, string userToken)
    {
        var payload = new JObject();
        payload["broadcaster_id"] = channelId;

        var result = await Request(Methods.POST, Endpoints.BaseEndpoint(), "guest-star/v1/session", payload, UserToken: userToken).ConfigureAwait(false);
        // A non-success status yields null instead of throwing, so callers must check the result.
        if (!result.IsSuccessStatusCode) return null;
        return await result.Content.ReadAsAsync<GuestSession>().ConfigureAwait(false);
    }

    /// <summary>
    ///     Get a guest star session
    /// </summary>
    /// <param name="channelId"></param>
    /// <returns></returns>
    public async Task<GuestSession> RefreshGuestSessionAsync(string channelId, string userToken)
    {
        var result =
            await Request(Methods.GET, Endpoints.BaseEndpoint(), $"guest-star/v1/session/current?broadcaster_id={channelId}", UserToken: userToken)
                .ConfigureAwait(false);
        // As with the settings read, no status check comes before deserialization.
        return await result.Content.ReadAsAsync<GuestSession>().ConfigureAwait(false);
    }

    /// <summary>
    ///     Starts a guest star session
    /// </summary>
    /// <param name="channelId"></param>
    /// <param name="sessionId"></param>
    /// <returns></returns>
    public async Task<GuestSession> JoinGuestSessionAsync(string channelId, string sessionId, string userToken)
    {
        var joinerPayload = new JObject
        {
            ["broadcaster_id"] = channelId,
            ["session_id"] = sessionId
        };

        var result = await Request(Methods.PATCH, Endpoints.BaseEndpoint(), "guest-star/v1/session/state",
            joinerPayload, UserToken: userToken).ConfigureAwait(false);
        if (!result.IsSuccessStatusCode) return null;
        return await result.Content.ReadAsAsync<GuestSession>().ConfigureAwait(false);
    }

    /// <summary>
    ///     Gets a list of pending invites.
    /// </summary>
    /// <param name="channelId"></param>
    /// <param name="sessionId"></param>
    public async Task<List<GuestStarInvite>> GetGuestStarInvitesAsync(string channelId, string sessionId, string userToken)
    {
        var result = await Request(Methods.GET, Endpoints.BaseEndpoint(),
            $"guest-star/v1/queue/invites?broadcaster_id={channelId}&session_id={sessionId}", UserToken: userToken)
            .ConfigureAwait(false);

        // A null deserialized body yields an empty list rather than null.
        var content = await result.Content.ReadAsAsync<GuestStarInviteResponse>().ConfigureAwait(false);
        if (content != null) return content.Invites;

        return new List<GuestStarInvite>();
    }

    /// <summary>
    /// Moves a user on stage.
    /// </summary>
    /// <param name="broadcasterId"></param>
    /// <param name="sessionId"></param>
    /// <param name="invitationId"></param>
    /// <param name="slotId"></param>
    /// <returns></returns>
    public async Task<bool> AcceptGuestStarInviteAsync(string broadcasterId, string sessionId, string invitationId, string slotId)
    {
        var json = new JObject
        {
            ["broadcaster_id"] = broadcasterId,
            ["session_id"] = sessionId,
            ["invitation_id"] = invitationId,
            ["slot_id"] = slotId
        };

        // No user token is passed, so this request goes out with whatever token Request uses when
        // none is given.
        var result = await Request(Methods.POST, Endpoints.BaseEndpoint(), "guest-star/v1/queue/invite/accept",
            json).ConfigureAwait(false);

        return result.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Rejects a pending invite.
    /// </summary>
    /// <param name="broadcasterId"></param>
    /// <param name="sessionId"></param>
    /// <param name="invitationId"></param>
    /// <param name="userToken"></param>
    /// <returns></returns>
    public async Task<bool> RejectGuestStarInviteAsync(string broadcasterId, string sessionId, string invitationId, string userToken)
    {
        var json = new JObject
        {
            ["broadcaster_id"] = broadcasterId,
            ["session_id"] = sessionId,
            ["invitation_id"] = invitationId
        };

        var result = await Request(Methods.DELETE, Endpoints.BaseEndpoint(), "guest-star/v1/queue/invite",
            json, UserToken: userToken).ConfigureAwait(false);

        return result.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Moves a user to stage.
    /// </summary>
    /// <param name="broadcasterId"></param>
    /// <param name="sessionId"></param>
    /// <param name="guestId"></param>
    /// <param name="userToken"></param>
    /// <param name="slotNumber"></param>
    /// <returns></returns>
    public async Task<bool> SetGuestStarSlotAsync(string broadcasterId, string sessionId, string guestId,
        string userToken, int slotNumber)
    {
        // slotNumber is sent as a JSON number, while the accept call takes the slot id as a
        // string.
        var json = new JObject
        {
            ["broadcaster_id"] = broadcasterId,
            ["session_id"] = sessionId,
            ["guest_id"] = guestId,
            ["slot_number"] = slotNumber
        };

        var result = await Request(Methods.POST, Endpoints.BaseEndpoint(),
                "guest-star/v1/slot", json, UserToken: userToken)
            .ConfigureAwait(false);

        return result.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Moves a guest from one slot to another.
    /// </summary>
    /// <param name="broadcasterId"></param>
    /// <param name="sessionId"></param>
    /// <param name="userToken"></param>
    /// <param name="sourceSlot"></param>
    /// <param name="destinationSlot"></param>
    /// <returns></returns>
    public async Task<bool> MoveGuestStarSlotAsync(string broadcasterId, string sessionId, string userToken,
        int sourceSlot, int destinationSlot)
    {
        // Both slots are sent as JSON numbers under the source and destination slot id keys.
        var json = new JObject
        {
            ["broadcaster_id"] = broadcasterId,
            ["session_id"] = sessionId,
            ["source_slot_id"] = sourceSlot,
            ["destination_slot_id"] = destinationSlot
        };

        var result = await Request(Methods.PATCH, Endpoints.BaseEndpoint(),
                "guest-star/v1/slot", json, UserToken: userToken)
            .ConfigureAwait(false);

        return result.IsSuccessStatusCode;
    }
}
