using Newtonsoft.Json;

namespace Twitch.Common.Models
{
    /// <summary>A Helix user record.</summary>
    public class TwitchUser
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        /// <summary>The followed and the following user of a follow record (users/follows).</summary>
        [JsonProperty("to_id")]
        public string toId { get; set; }

        [JsonProperty("from_id")]
        public string fromId { get; set; }

        [JsonProperty("display_name")]
        public string DisplayName { get; set; }

        /// <summary>The login, as the chatter lists fill it; a Helix user record (Login) reads its login here.</summary>
        public string Name { get => name ?? Login; set => name = value; }

        private string name;

        /// <summary>The display name, as the chatter lists fill it.</summary>
        public string Display { get; set; }

        public Twitch.Common.Enums.ViewerRole Role { get; set; }

        public bool Subscribed { get; set; }

        public string SubscriptionTier { get; set; }
    }
}
