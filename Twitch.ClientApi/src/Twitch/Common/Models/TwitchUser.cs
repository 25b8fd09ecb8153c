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

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("broadcaster_type")]
        public string BroadcasterType { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("profile_image_url")]
        public string ProfileImageUrl { get; set; }

        [JsonProperty("offline_image_url")]
        public string OfflineImageUrl { get; set; }

        [JsonProperty("view_count")]
        public int ViewCount { get; set; }

        [JsonProperty("created_at")]
        public System.DateTime? CreatedAt { get; set; }

        /// <summary>The rest of a follow record (users/follows).</summary>
        [JsonProperty("from_login")]
        public string FromLogin { get; set; }

        [JsonProperty("from_name")]
        public string FromName { get; set; }

        [JsonProperty("to_login")]
        public string ToLogin { get; set; }

        [JsonProperty("to_name")]
        public string ToName { get; set; }

        [JsonProperty("followed_at")]
        public System.DateTime? FollowedAt { get; set; }

        /// <summary>The blocked user of a block-list record (users/blocks).</summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("user_login")]
        public string UserLogin { get; set; }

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
