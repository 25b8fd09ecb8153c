namespace Twitch.Common.Models.Api
{
    /// <summary>A channel's Guest Star settings as the API returns them.</summary>
    public class GuestStarSettings
    {
    }
}
