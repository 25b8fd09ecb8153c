namespace Twitch.Common.Models.Api
{
    /// <summary>How a prediction ends; the member name, upper-cased, is the status sent.</summary>
    public enum PredictionEndType
    {
        Resolved,
        Canceled,
        Locked
    }
}
