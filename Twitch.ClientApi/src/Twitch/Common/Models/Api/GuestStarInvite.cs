using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A Guest Star invite link.</summary>
    public class GuestStarInvite
    {
        [JsonProperty("inviteID")]
        public string InviteId { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
