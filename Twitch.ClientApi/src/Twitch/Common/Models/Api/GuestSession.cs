/*
 * Holds the guestToken JSON field of a redeemed guest-star invite reply.
 */
using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    public class GuestSession
    {
        #region Properties
        [JsonProperty("guestToken")]
        public string GuestToken { get; set; }
        #endregion Properties
    }
}
