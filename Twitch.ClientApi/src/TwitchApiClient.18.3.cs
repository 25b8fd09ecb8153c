/*
 * Fetches Twitch emotes, badges and guest-star invites, plus one guest session. Each method builds
 * a request string, passes it to GetApiResponse with an ApiResponse wrapper, and reads the
 * wrapper's Data list. Empty results are handled per method: emotes and badges become an empty
 * list when Data has no items, invites when Data is null, and the session yields null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<TwitchApiEmote>> GetTwitchEmojis()
    {
        var api = "https://emojidb.twitch.tv/v1/emojis?from=20000&to=0";

        var emoteResponse = await GetApiResponse<ApiResponse<TwitchApiEmote>>(api).ConfigureAwait(false);

        // When Data has items, that same list instance is returned rather than a copy.
        return emoteResponse.Data.Count > 0
                   ? emoteResponse.Data
                   : new List<TwitchApiEmote>();
    }

    public async Task<GuestSession> GetGuestSession(string clientId, string authToken)
    {
        var api = Module.r<string>(-1834620509) + clientId + Module.q<string>(-832205900) + authToken;

        var response = await GetApiResponse<ApiResponse<GuestSession>>(api)
                                      .ConfigureAwait(false);

        // FirstOrDefault gives null for an empty Data list and ignores any items after the first.
        return response.Data.FirstOrDefault();
    }

    public async Task<List<GuestStarInvite>> GetGuestStarInvites(string channelLogin, string inviteId, string userLogin)
    {
        var api =
            string.Concat(Module.p<string>(-1833067059), channelLogin,
                Module.o<string>(-870934003), inviteId, Module.r<string>(-1958315205), userLogin);

        var response = await GetApiResponse<ApiResponse<GuestStarInvite>>(api).ConfigureAwait(false);

        // Only a null Data is replaced; an empty list is passed through unchanged.
        return response.Data
            ?? new List<GuestStarInvite>();
    }

    public async Task<List<TwitchApiBadge>> GetTwitchBadgesForChannel()
    {
        var badges = new List<TwitchApiBadge>();
        var api = Module.o<string>(86094550);

        var badgesResponse = await GetApiResponse<ApiResponse<TwitchApiBadge>>(api).ConfigureAwait(false);

        // Items are copied into a separate list, so the caller's list is not the response object's
        // Data.
        if (badgesResponse.Data.Count > 0)
        {
            badges.AddRange(badgesResponse.Data);
        }

        return badges;
    }
}
