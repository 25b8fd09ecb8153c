namespace Twitch.Common.Enums
{
    /// <summary>The tier of a subscription, from the msg-param-sub-plan tag (Prime, 1000, 2000, 3000).</summary>
    public enum SubscriptionTier
    {
        Unknown,
        Prime,
        Tier1,
        Tier2,
        Tier3
    }
}
