public partial class ApiClient
{
    /// <summary>
    /// Nested inside ApiClient, so outside code refers to it as ApiClient.PredictionEndType.
    /// </summary>
    public enum PredictionEndType
    {
        Resolved,
        Canceled,
        Locked,
    }

    /// <summary>
    /// Snake_case chat setting keys kept as constants so each is spelled in one place; the class is
    /// private, so only ApiClient code can use them.
    /// </summary>
    private static class ChatModeNames
    {
        public const string SlowMode = "slow_mode";
        public const string SlowModeWaitTime = "slow_mode_wait_time";
        public const string EmoteMode = "emote_mode";
        public const string FollowerMode = "follower_mode";
        public const string FollowerModeDuration = "follower_mode_duration";
        public const string NonModeratorChatDelay = "non_moderator_chat_delay";
        public const string NonModeratorChatDelayDuration = "non_moderator_chat_delay_duration";
        public const string SubscriberMode = "subscriber_mode";
        public const string UniqueChatMode = "unique_chat_mode";
    }

    /// <summary>
    /// Also nested in ApiClient; with no values assigned, Terminated is 0 and Archived is 1.
    /// </summary>
    public enum EndStatus
    {
        Terminated,
        Archived,
    }
}
