namespace Twitch.Common.Models.Api
{
    /// <summary>A record of a Helix list read only for the list's total.</summary>
    public class ApiItem
    {
    }
}
