namespace Twitch.Common.Models.Api
{
    /// <summary>A blocked term, as Twitch.ClientApi.10's GetBlockedTermsAsync reads it; ModeratorNote holds that record's fields.</summary>
    public class PredictionSummary : ModeratorNote
    {
    }
}
