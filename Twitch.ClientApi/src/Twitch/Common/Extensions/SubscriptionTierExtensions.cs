using Twitch.Common.Enums;

namespace Twitch.Common.Extensions
{
    /// <summary>Reads a msg-param-sub-plan value ("Prime", "1000", "2000", "3000") as a SubscriptionTier.</summary>
    public static class SubscriptionTierExtensions
    {
        public static SubscriptionTier ToSubTier(this string plan)
        {
            switch (plan)
            {
                case "Prime": return SubscriptionTier.Prime;
                case "1000": return SubscriptionTier.Tier1;
                case "2000": return SubscriptionTier.Tier2;
                case "3000": return SubscriptionTier.Tier3;
                default: return SubscriptionTier.Unknown;
            }
        }
    }
}
