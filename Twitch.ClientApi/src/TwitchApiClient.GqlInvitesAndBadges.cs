/*
 * Sends GraphQL request bodies through SendQueryAsync to read a channel's guest-star invite links,
 * redeem an invite for a guest session token, and list badges and emotes. Each method builds a
 * JSON body with a query string and a variables object. It then deserializes the reply as
 * ApiResponse3 of the item type and reads its Data list. The invite methods splice their arguments
 * into the variables by string interpolation, while the badge and emote queries send an empty
 * variables object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    #region Methods

    public async Task<List<GuestStarInvite>> GetGuestSlotInviteData(string channelId, string deviceId, string clientIntegrityToken)
    {
        // In the interpolated part, doubled braces emit literal braces, so the closing four braces
        // end both the variables object and the outer body.
        var data =
            "{"
                + "\"query\":\" fragment tokenFields on GuestStarInviteLinkInvite { ... on GuestStarInviteLinkInvite { __typename inviteID token } ... on GuestStarInviteLink { __typename invite { __typename inviteID token } }} query getTokenInvite($channelID: ID!, $deviceID: ID!, $clientIntegrityToken: String!) { user(id: $channelID) { __typename id guestStarSettings { __typename slotSettings { __typename browserSourceToken } } incomingGuestStarInviteLinks { __typename ...tokenFields } outgoingGuestStarInviteLinks(sessionDeviceID: $deviceID, integrityToken: $clientIntegrityToken) { __typename ...tokenFields } } }\"," +
                $"\"variables\":{{\"channelID\":\"{channelId}\",\"deviceID\":\"{deviceId}\",\"clientIntegrityToken\":\"{clientIntegrityToken}\"}}}}";
        var response = await SendQueryAsync<ApiResponse3<GuestStarInvite>>(data).ConfigureAwait(false);
        // A null Data list becomes an empty list, so callers never receive null here.
        return response.Data ?? new List<GuestStarInvite>();
    }

    public async Task<GuestSession> GetGuestToken(string inviteId, string token)
    {
        var data =
            "{" +
                "\"query\":\"mutation RedeemGuestStarInviteToken($token: String!, $inviteID: ID!) { user { redeemInviteLink(input: {inviteID: $inviteID, token: $token}) { error { code __typename } guestSession { guestToken __typename } __typename } __typename } }\"," +
                $"\"variables\":{{\"inviteID\":\"{inviteId}\",\"token\":\"{token}\"}}}}";
        var response = await SendQueryAsync<ApiResponse3<GuestSession>>(data).ConfigureAwait(false);
        // Only the first guest session is returned, and an empty Data list yields null.
        return response.Data.FirstOrDefault();
    }
    public async Task<List<TwitchApiBadge>> GetAvailableBadges()
    {
        const string data =
            "{"
                + "\"query\":\"query{badges{__typename id setID version imageURL(size:DOUBLE)}}\","
                + "\"variables\":{}"
            + "}";
        var response = await SendQueryAsync<ApiResponse3<TwitchApiBadge>>(data).ConfigureAwait(false);
        var badges = new List<TwitchApiBadge>();
        // Copies the items into a new list rather than returning response.Data itself.
        if (response.Data.Count > 0)
        {
            badges.AddRange(response.Data);
        }

        return badges;
    }
    public async Task<List<TwitchApiEmote>> GetAvailableEmotes()
    {
        const string data =
            "{" +
                "\"query\":\"query{availableEmotesSets{id emotes{__typename id modifierFlags emoji assetType ownerID setID tier type}}}\"," +
                "\"variables\":{}" +
            "}";
        var response = await SendQueryAsync<ApiResponse3<TwitchApiEmote>>(data).ConfigureAwait(false);

        // A non-empty result hands back the response's own list, and only an empty one is replaced
        // with a new list.
        return response.Data.Count > 0 ? response.Data : new List<TwitchApiEmote>();
    }

    #endregion Methods
}
