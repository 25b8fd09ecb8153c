namespace Twitch.Common.Models.Api
{
    /// <summary>A blocked term, as TwitchApiClient.LegacyLookups's GetBlockedTermsAsync reads it; ModeratorNote holds that record's fields.</summary>
    public class PredictionSummary : ModeratorNote
    {
    }
}
