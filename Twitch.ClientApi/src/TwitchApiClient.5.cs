/*
 * Wraps a set of GraphQL operations, each built as a JSON object holding a query (or a file-loaded
 * request body), an optional operationName and variables. Each object is sent through
 * CreateOnlineRequest, with or without an access token, and the result is read from a fixed path
 * in the response. Several members build on others: the guest-star checks call
 * GetUserGuestStarSessionsAsync or GetUserGuestSessionAsync, and the live check and BanUserAsync
 * both start from GetStreamAsync. AcceptGuestSessionAsync sends the same request twice, carrying
 * the cookie pairs captured from the first response into the second.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.ClientApi.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// The broadcaster id is sent as both targetLogin and channelLogin. The shield flag is returned
    /// as its string form rather than a bool. A missing key anywhere along
    /// data.targetUser.shieldModeStatus.isActive raises an exception instead of producing a
    /// default.
    /// </summary>
    public async Task<ShieldModeStatus> GetShieldModeStatusAsync(string broadcasterId, string accessToken, bool isModView)
    {
        var query = new JObject
        {
            { "query", "\n      query ViewerCardModLogsCheckShieldStatus($targetLogin: String!, $channelLogin: String!) @include(if: $isModView) {\n        targetUser: user(login: $targetLogin) {\n          shieldModeStatus {\n            isActive\n          }\n          id\n        }\n        channel: user(login: $channelLogin) {\n          id\n          self {\n            isModerator\n          }\n        }\n      }\n    \n" },
            { "variables", new JObject { { "targetLogin", broadcasterId }, { "channelLogin", broadcasterId }, { "isModView", isModView } } }
        };
        var final = await CreateOnlineRequest(query, accessToken);
        return new ShieldModeStatus(final["data"]["targetUser"]["shieldModeStatus"]["isActive"].ToString(), broadcasterId);
    }

    /// <summary>
    /// Sent without an access token. Success means only that the response carried a non-null raid
    /// object, and any error message in the response is not passed on.
    /// </summary>
    public async Task<RaidResponse> StartRaidAsync(string sourceId, string targetLogin)
    {
        var json = new JObject
        {
            { "query", "mutation StartRaid($input: StartRaidInput!) {\nf90b591f8c98fd1dcc3fb1c1dad85cc13d02b6da3796eecb51f21ba6f3a04687: startRaid(input: $input) {\nraid {\nid\n__typename\n}\nerror {\nmessage\n__typename\n}\n__typename\n}\n}" },
            { "variables", new JObject
            {
                { "input", new JObject
                {
                    { "sourceID", sourceId },
                    { "targetLogin", targetLogin }
                } }
            } }
        };
        var final = await CreateOnlineRequest(json);
        // If the response has no data, or data cannot be mapped, the later access to
        // data.StartRaid throws rather than reporting failure.
        var data = final["data"]!.ToObject<RaidData>();
        return new RaidResponse()
        {
            Success = data.StartRaid.Raid != null
        };
    }

    /// <summary>
    /// Success is judged by the error field under the mutation's alias. For example, {"error":
    /// null} or no error key gives true, while {"error": {"message": "..."}} gives false.
    /// </summary>
    public async Task<RaidResponse> CancelRaidAsync(string userId, string accessToken)
    {
        var json = new JObject
        {
            { "query", "mutation CancelRaid($input: CancelRaidInput!) {\nc0b501d4231520bff265ac0161758f40e9e37b34203bf769ec0ecb2bb7198d1e: cancelRaid(input: $input) {\nerror {\nmessage\n__typename\n}\n__typename\n}\n}" },
            { "operationName", "CancelRaid" },
            { "variables", new JObject
                {   
                    { "input", new JObject
                    {
                        { "sourceID", userId }
                    } }
                } }
        };
        var final = await CreateOnlineRequest(json, accessToken);
        return new RaidResponse()
        {
            Success = final["data"]!["c0b501d4231520bff265ac0161758f40e9e37b34203bf769ec0ecb2bb7198d1e"]!["error"] is null or { Type: JTokenType.Null }
        };
    }

    public async Task<bool> BanUserAsync(string channelId)
    {
        // IsChannelLiveAsync treats a null stream as offline, so an offline channel
        // returns false here.
        var stream = await GetStreamAsync(channelId);
        if (stream == null) return false;

        // The three operations go out as one batch, all keyed by the live stream's login, though
        // the third names its variable channelLogin instead of login.
        var payload = new List<ClientApiModelBase>()
        {
            new()
            {
                OperationName = "ChatHeaderFollow",
                Variables = new()
                {
                    { "login", stream.Login }
                }
            },
            new()
            {
                OperationName = "ChatHeaderSubscribe",
                Variables = new()
                {
                    { "login", stream.Login }
                }
            },
            new()
            {
                OperationName = "ChatHeaderSupportCTA",
                Variables = new()
                {
                    { "channelLogin", stream.Login }
                }
            }
        };
        // The batch response is discarded, so the true returned below reflects only that the
        // channel was live, not the outcome of the operations.
        await CreateOnlineRequest(payload);
        return true;
    }

    /// <summary>
    /// Sends the request body stored under "eventsub" as a JSON array. It returns the first
    /// response element whose Extensions is set, or null when none has one, since List.Find returns
    /// the default value.
    /// </summary>
    public async Task<EventSubResponse> GetEventSubGraphQlDataAsync()
    {
        var request = await RequestFromFileAsync("eventsub");
        var raw = await CreateOnlineRequest<JArray>(JArray.Parse(request));
        var data = raw
            .ToObject<List<EventSubResponse>>()
            .Find(x => x.Extensions != null);
        return data;
    }

    /// <summary>
    /// Sends the same "eventsub" request but takes element 0 whether or not it has Extensions. An
    /// empty response array makes the index throw.
    /// </summary>
    public async Task<EventSubResponse> GetFirstEventSubGraphQlDataAsync()
    {
        var request = await RequestFromFileAsync("eventsub");
        var raw = await CreateOnlineRequest<JArray>(JArray.Parse(request));
        var final = (JObject)raw[0];
        return final.ToObject<EventSubResponse>()!;
    }

    /// <summary>
    /// A channel counts as live exactly when GetStreamAsync returns a stream object.
    /// </summary>
    public async Task<bool> IsChannelLiveAsync(string channelId)
    {
        var stream = await GetStreamAsync(channelId);
        return stream != null;
    }

    /// <summary>
    /// Loads the "eventsub_specific" request body, sends it, and deserializes the first element of
    /// the response array. As with the method above, an empty array throws.
    /// </summary>
    public async Task<EventSubResponse> GetEventSubGraphQlDataAsync(string? userLogin, string? authToken, Dictionary<string, string?> eventSubTypes, string? eventName)
    {
        var request = await RequestFromFileAsync("eventsub_specific");
        var raw = await CreateOnlineRequest<JArray>(JArray.Parse(request));
        var final = (JObject)raw[0];
        var data = final.ToObject<EventSubResponse>()!;
        return data;
    }

    /// <summary>
    /// True when the session lists at least one invited guest. Any failure inside
    /// GetUserGuestStarSessionsAsync propagates from here.
    /// </summary>
    public async Task<bool> HasGuestStarInvitesAsync(string userLogin, string accessToken, string sessionId)
    {
        var invites = await GetUserGuestStarSessionsAsync(userLogin, accessToken, sessionId);
        return invites.Count > 0;
    }

    /// <summary>
    /// True when the session lookup for this channel and session id returns an object.
    /// </summary>
    public async Task<bool> IsInGuestStarSessionAsync(string targetLogin, string accessToken, string sessionId)
    {
        var session = await GetUserGuestSessionAsync(targetLogin, accessToken, sessionId);
        return session != null;
    }

    /// <summary>
    /// Success means the response has no errors key at all. An explicit "errors": null still yields
    /// a non-null token, so it counts as failure.
    /// </summary>
    public async Task<bool> SendGraphQlRequestAsync(string accessToken, JObject json)
    {
        var final = await CreateOnlineRequest(json, accessToken);
        return final["errors"] is null;
    }

    /// <summary>
    /// Returns null when the response's data object has no sessionById key. A missing data object
    /// throws.
    /// </summary>
    public async Task<GuestSession?> GetUserGuestSessionAsync(string? targetLogin, string? accessToken, string sessionId = "")
    {
        var json = new JObject
        {
            { "query", "query GetUserGuestStarSession($sessionId: ID!, $channel: Channel!) {\n\t\t\t\tsessionById(sessionId: $sessionId, channel: $channel) {\n\t\t\t\t\tid\n\t\t\t\t\tuserInfo {\n\t\t\t\t\t\tid\n\t\t\t\t\t}\n\t\t\t\t}\n\t\t\t}" },
            { "operationName", "GetUserGuestStarSession" },
            { "variables", new JObject
                {
                    { "sessionId", sessionId },
                    { "channel", targetLogin }
                } }
        };
        var final = await CreateOnlineRequest(json, accessToken);
        var data = (JObject?)final["data"]!["sessionById"];
        return data?.ToObject<GuestSession>();
    }

    /// <summary>
    /// Calls the lookup without a session id, so the parameter's default is used. A null result is
    /// replaced by a fresh GuestSession so callers never receive null.
    /// </summary>
    public async Task<GuestSession> GetGuestSessionAsync(string targetLogin, string accessToken)
    {
        var session = await GetUserGuestSessionAsync(targetLogin, accessToken);
        return session ?? new GuestSession();
    }

    public async Task<GuestSession> AcceptGuestSessionAsync(string targetLogin, string authToken, string sessionId)
    {
        var json = new JObject
        {
            { "query",  "mutation AcceptGuestStarInvite($channel: Channel!, $guestID: ID!, $hostID: ID!, $sessionID: ID!) {\n\t\t\t\taccept(channel: $channel, guestID: $guestID, hostID: $hostID, sessionID: $sessionID) {\n\t\t\t\t\tid\n\t\t\t\t}\n\t\t\t}" },
            { "operationName", "AcceptGuestStarInvite" },
            { "variables", new JObject
                {
                    { "channel", targetLogin },
                    { "guestID", "" },
                    { "hostID", "" },
                    { "sessionID", sessionId }
                } }
        };
        var pairs = new List<CookiePair>();
        // The first response is not read; this call exists so its callback can store the cookie
        // pairs taken from the response. Because it is awaited, pairs holds those cookies before
        // the second call is made.
        var initial = await CreateOnlineRequest(json, authToken, insideRequest:(x) =>
        {
            var cookieData = GetCategoryFromCookies(x);
            pairs = cookieData;
        });
        // The second send carries the captured cookies. Only this response is used for the result.
        var final = await CreateOnlineRequest(json, authToken, pairs, insideRequest:(x) =>
        {
            pairs = GetCategoryFromCookies(x);
        });
        var data = (JObject?)final["data"]!["accept"];
        // A missing accept result gives a default GuestSession instead of null.
        return data?.ToObject<GuestSession>() ?? new GuestSession();
    }

    /// <summary>
    /// Reads the guestInvites settings for the given login. The two flags are converted to int, and
    /// a missing flag throws, while a missing platforms list becomes null.
    /// </summary>
    public async Task<GuestStarSettings> GetUserGuestStarSettingsAsync(string targetLogin, string accessToken)
    {
        var json = new JObject
        {
            { "query", "query GetUserGuestStarSettings($targetLogin: String!) {\nuser(login: $targetLogin) {\nid\nprofileImageURL(width: 70)\nstream {\nid\ntags {\nid\nisLanguageTag\nlocalizedName: name(language: true)\nname\n__typename\n}\n__typename\n}\nuserSettings {\nguestInvites {\nguestStarModEnabled\nguestStarSelfEnabled\nplatforms\n__typename\n}\n__typename\n}\n__typename\n}\n}" },
            { "operationName", "GetUserGuestStarSettings" },
            { "variables", new JObject
                {
                    { "targetLogin", targetLogin }
                } }
        };

        var final = await CreateOnlineRequest(json, accessToken);

        var raw = final["data"]!["user"]!["userSettings"]!["guestInvites"]!;
        // Argument order matters: the moderator flag comes first, then the self flag, then
        // platforms.
        return new GuestStarSettings((int)raw["guestStarModEnabled"]!, (int)raw["guestStarSelfEnabled"]!, raw["platforms"]?.ToObject<List<string>>());
    }

    /// <summary>
    /// Returns every entry under invited for the session on the given channel. A missing
    /// sessionById or invited key throws instead of producing an empty list.
    /// </summary>
    public async Task<List<GuestStarInvite>> GetUserGuestStarSessionsAsync(string userLogin, string accessToken, string sessionId)
    {
        var json = new JObject
        {
            { "query", "query GetAllGuestsFromSession($sessionId: ID!, $channel: Channel!) {\n\t\t\t\tsessionById(sessionId: $sessionId, channel: $channel) {\n\t\t\t\t\tid\n\t\t\t\t\tlimits {\n\t\t\t\t\t\tmaxGuests\n\t\t\t\t\t}\n\t\t\t\t\tinvited {\n\t\t\t\t\t\tinviteID\n\t\t\t\t\t\tguestID\n\t\t\t\t\t\tstackedAndLiveOnly\n\t\t\t\t\t\tstatus\n\t\t\t\t\t\tjoinTime\n\t\t\t\t\t\tupdatedAt\n\t\t\t\t\t\thideControl\n\t\t\t\t\t\tcolor\n\t\t\t\t\t\tuserInfo {\n\t\t\t\t\t\t\tid\n\t\t\t\t\t\t\tdisplayName\n\t\t\t\t\t\t\tprofileImageURL(width: 70)\n\t\t\t\t\t\t}\n\t\t\t\t\t\tpeerInfo {\n\t\t\t\t\t\t\tprovider\n\t\t\t\t\t\t\tpeerID\n\t\t\t\t\t\t\tdevices {\n\t\t\t\t\t\t\t\taudioCodec\n\t\t\t\t\t\t\t\taudioInputs\n\t\t\t\t\t\t\t\taudioOutputs\n\t\t\t\t\t\t\t\tbrowser\n\t\t\t\t\t\t\t\tcamEnabled\n\t\t\t\t\t\t\t\tisHost\n\t\t\t\t\t\t\t\tmicEnabled\n\t\t\t\t\t\t\t\tmicPermission\n\t\t\t\t\t\t\t\tserver\n\t\t\t\t\t\t\t\tspeaking\n\t\t\t\t\t\t\t\tstreamEnabled\n\t\t\t\t\t\t\t\thostShare\n\t\t\t\t\t\t\t\thostShareJoinEnabled\n\t\t\t\t\t\t\t\thostVideoDownscaled\n\t\t\t\t\t\t\t\thostVideoSendAudio\n\t\t\t\t\t\t\t}\n\t\t\t\t\t\t}\n\t\t\t\t\t}\n\t\t\t\t}\n\t\t\t}" },
            { "operationName", "GetAllGuestsFromSession" },
            { "variables", new JObject
                {
                    { "sessionId", sessionId },
                    { "channel", userLogin}
                } }
        };
        var final = await CreateOnlineRequest(json, accessToken);
        var data = final["data"]!["sessionById"]!["invited"]!.ToObject<List<GuestStarInvite>>()!;
        return data;
    }
}
