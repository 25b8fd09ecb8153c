namespace Twitch.ClientApi
{
    using Twitch.Common.Models.Api;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public partial class TwitchApiClient
    {
        /// <summary>
        /// Retrieves badges for the specified channel.
        /// </summary>
        public async Task<List<TwitchApiBadge>> GetChannelBadges(string channel)
        {
            List<TwitchApiBadge> badges = new List<TwitchApiBadge>();

            var resp = await Get<ApiResponse<TwitchApiBadge>>($"{Module.q<string>(-776172730)}").ConfigureAwait(false);
            // The response list replaces the default only when it has entries, so an empty result
            // returns the fresh empty list made above.
            if (resp.Data.Count > 0)
                badges = resp.Data;

            return badges;
        }

        /// <summary>
        /// Retrieves emotes for the specified emote set.
        /// </summary>
        public async Task<List<TwitchApiEmote>> GetEmoteSet(int set)
        {
            List<TwitchApiEmote> emotes = new List<TwitchApiEmote>();

            var resp = await Get<ApiResponse<TwitchApiEmote>>($"{Module.q<string>(-776172730)}").ConfigureAwait(false);
            // As with badges, an empty result returns the empty list made above instead of the
            // response's own list.
            if (resp.Data.Count > 0)
                emotes = resp.Data;

            return emotes;
        }

        /// <summary>
        /// Retrieves the first guest session returned for the specified broadcast.
        /// </summary>
        public async Task<GuestSession> GetGuestSession(string slug, string broadcastId)
        {
            var resp = await Get<ApiResponse<GuestSession>>(Module.q<string>(1105756939) + slug + Module.r<string>(1514383699) + broadcastId).ConfigureAwait(false);

            // Only the first session is kept; an empty result gives null.
            return resp.Data.FirstOrDefault();
        }

        /// <summary>
        /// Gets all the users that have been invited to guest slots of a guest session.
        /// </summary>
        public async Task<List<GuestStarInvite>> GetGuestSessionStatus(string slug, string broadcastId, string guestSessionId)
        {
            // The segments are joined in a fixed order: slug, then broadcast id, then guest
            // session id, each after its own fixed piece.
            var resp = await Get<ApiResponse<GuestStarInvite>>(string.Concat(Module.o<string>(123966331), slug, Module.s<string>(50354902), broadcastId, Module.o<string>(-575837043), guestSessionId)).ConfigureAwait(false);

            // When the response carries no data list, this returns a new empty list, so callers
            // never get null here.
            return resp.Data ?? new List<GuestStarInvite>();
        }

        /// <summary>
        /// Retrieves the first user record returned for the specified id.
        /// </summary>
        public async Task<UserRecord> GetBitsSets(string id)
        {
            var resp = await Get<PagedResponse<List<UserRecord>>>(Module.o<string>(123966331) + Module.q<string>(1524471947) + id).ConfigureAwait(false);

            // This yields the first record of the page, or null when the page is empty.
            return resp.Data.FirstOrDefault();
        }

        /// <summary>
        /// Retrieves bits information for channel.
        /// </summary>
        public async Task<ApiItem> GetBitsConfiguration(string channel)
        {
            // The channel sits between two fixed path pieces; the first item, or null, is
            // returned.
            var resp = await Get<PagedResponse<List<ApiItem>>>(Module.q<string>(1668633749) + channel + Module.s<string>(-2000664806)).ConfigureAwait(false);

            return resp.Data.FirstOrDefault();
        }


    }
}
