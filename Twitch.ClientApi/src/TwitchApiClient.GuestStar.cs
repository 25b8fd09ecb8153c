/*
 * Builds request paths and JSON bodies for raids, EventSub subscriptions, chat messages, whispers,
 * and Guest Star sessions, settings and invites, then hands each one to a shared helper of the
 * partial class. Each method makes exactly one request: it formats route and query values into a
 * relative path, builds a compact JSON body (with JObject or a literal string) or passes an empty
 * one, and awaits the helper's typed or boolean result. No state is kept between calls. Only the
 * guest-session methods forward a caller-supplied authKey to the helpers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.ClientApi.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<bool> CancelRaidAsync ( string @from )
    {
        // The raid is picked by the from value alone, so no body is sent, and the delete helper's
        // boolean is returned unchanged.
        string path = $"api/v4/raids/{@from}";
        return await DeleteApi ( path );
    }

    public async Task<EventSubResponse> GetEventSubsAsync ( )
    {
        string path = "api/v3/event_sub_subscriptions";
        return await GetObjectApi<EventSubResponse> ( path );
    }

    public async Task<EventSubResponse> RefreshEventSubAsync ( )
    {
        string path = "api/v3/event_sub_subscriptions";
        // The path is the same as the GET above, but posting this body asks for one event type,
        // guest_star_session_update.
        string body = "{\"events\":[{\"type\":\"event_stream.guest_star_session_update\"}]}";

        return await PostObjectApi<EventSubResponse> ( path, body );
    }

    public async Task<bool> RemoveEventSubAsync ( string subscriptionId )
    {
        // The subscription id travels in the query string, not in a body.
        string path = $"helix/eventsub/subscriptions?id={subscriptionId}";
        return await DeleteApi ( path );
    }

    public async Task<EventSubResponse> CreateEventSubAsync ( string topic, string sessionId, Dictionary<string, string> conditions, string version )
    {
        string path = $"helix/eventsub/subscriptions";

        JObject condition = new JObject ( );
        // When conditions is null, condition stays an empty object and is serialized as {}.
        if ( conditions != null )
        {
            foreach ( KeyValuePair<string, string> pair in conditions )
                condition[pair.Key] = pair.Value;
        }

        // For example, topic T, version 1, conditions {a:b} and session S give
        // {"type":"T","version":"1","condition":{"a":"b"},"transport":{"method":"websocket","session_id":"S"}}.
        JObject jObject = new JObject ( )
        {
            ["type"] = topic,
            ["version"] = version,
            ["condition"] = condition,
            ["transport"] = new JObject ( )
            {
                ["method"] = "websocket",
                ["session_id"] = sessionId,
            },
        };

        // Formatting.None writes the JSON on one line with no indentation.
        return await PostObjectApi<EventSubResponse> ( path, jObject.ToString ( Newtonsoft.Json.Formatting.None ) );
    }

    public async Task<bool> SendChatMessageAsync ( string broadcasterId, string senderId, string message )
    {
        string path = $"helix/chat/messages";

        JObject jObject = new JObject ( )
        {
            ["broadcaster_id"] = broadcasterId,
            ["sender_id"] = senderId,
            ["message"] = message,
        };

        // The helper returns a boolean; no response object is read back.
        return await PostApiClient ( path, jObject.ToString ( Newtonsoft.Json.Formatting.None ) );
    }

    public async Task<bool> SendWhisperAsync ( string fromUserId, string toUserId, string message )
    {
        // Both user ids go in the query string, so the body holds only the message.
        string path = $"helix/whispers?from_user_id={fromUserId}&to_user_id={toUserId}";

        JObject jObject = new JObject ( )
        {
            ["message"] = message,
        };

        return await PostApiClient ( path, jObject.ToString ( Newtonsoft.Json.Formatting.None ) );
    }

    public async Task<GuestStarSettings> GetGuestStarSettingsAsync ( string sessionId, string channelId )
    {
        string path = $"api/v1/channels/{channelId}/host/sessions/{sessionId}/settings";
        return await GetObjectApi<GuestStarSettings> ( path );
    }

    public async Task<bool> UpdateGuestStarSettingsAsync ( string channelId, JObject settings )
    {
        string path = $"api/v1/channels/{channelId}/host/settings";

        // The settings object is nested under data beside the event name. Unlike the GET above,
        // this path has no session id.
        JObject jObject = new JObject ( )
        {
            ["event"] = "update_settings",
            ["data"] = settings,
        };

        return await PatchApi ( path, jObject.ToString ( Newtonsoft.Json.Formatting.None ) );
    }

    //Create guest star session in host
    public async Task<GuestSession> CreateGuestSessionAsync ( string channelId, string authKey )
    {
        string path = $"api/v1/channels/{channelId}/host/sessions";
        // An empty body is posted; the authKey is passed to the helper explicitly.
        return await PostObjectApi<GuestSession> ( path, string.Empty, authKey );
    }

    /// <summary>
    /// Obatin the guest star session
    /// </summary>
    /// <param name="channelId"></param>
    /// <returns></returns>
    public async Task<GuestSession> GetGuestSessionAsync ( string channelId, string authKey )
    {
        string path = $"api/v1/channels/{channelId}/host/sessions";
        return await GetObjectApi<GuestSession> ( path, authKey );
    }

    public async Task<GuestSession> JoinGuestSessionAsync ( string sessionId, string guestId, string authKey )
    {
        string path = $"api/v1/sessions/{sessionId}/guests/{guestId}";
        return await PostObjectApi<GuestSession> ( path, string.Empty, authKey );
    }

    /// <summary>
    /// Invite a person to the conversation via GraphQL
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="sessionId"></param>
    /// <returns></returns>
    public async Task<List<GuestStarInvite>> InviteGuestStarUserAsync ( string userId, string sessionId, string stage )
    {
        string path = GqlUrl;
        // This is a JSON array holding one operation. The doubled braces in the interpolated
        // string produce literal braces. The query is named by the fixed hash under extensions
        // rather than sent as text, and stage is sent as layoutSource.
        string body = $"[{{\"operationName\":\"InviteGuestStarUser\",\"variables\":{{\"input\":{{\"guestID\":\"{userId}\",\"layoutSource\":\"{stage}\",\"sessionID\":\"{sessionId}\"}}}},\"extensions\":{{\"persistedQuery\":{{\"version\":1,\"sha256Hash\":\"d19c1a091ef359ae43ba76500d58c01bdaab3d1a5b72ec88b7731e28ab262341\"}}}}}}]";
        // The reply is deserialized as a list of invites.
        return await StreamChatGqlPostOne<List<GuestStarInvite>> ( path, body );
    }

    public async Task<bool> SendGuestStarInviteAsync ( string broadcasterId, string moderatorId, string sessionId, string guestId )
    {
        // Every value goes in the query string and the body is empty.
        string path = $"helix/guest_star/invites?broadcaster_id={broadcasterId}&moderator_id={moderatorId}&session_id={sessionId}&guest_id={guestId}";
        return await PostApiClient ( path, string.Empty );
    }

    /// <summary>
    /// Accept the guest star invite.
    /// </summary>
    public async Task<bool> AcceptGuestStarInviteAsync ( string channelId, string stage, string sessionId, string inviteId )
    {
        // inviteId is used twice, once in this path and once in the body below. stage fills a path
        // segment.
        string path = $"api/v1/channels/{channelId}/{stage}/sessions/{sessionId}/invites/{inviteId}";
        // The update_invite event carries status ACCEPT for the named invite.
        string body = $"{{\"event\":\"update_invite\",\"data\":{{\"invite_id\":\"{inviteId}\",\"message\":{{\"status\":\"ACCEPT\"}}}}}}";
        return await PatchApi ( path, body );
    }
}
