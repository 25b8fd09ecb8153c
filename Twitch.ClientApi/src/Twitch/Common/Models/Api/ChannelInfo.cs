namespace Twitch.Common.Models.Api
{
    /// <summary>A record TwitchApiClient.LegacyLookups reads from a list reply; no field of it is read.</summary>
    public class ChannelInfo
    {
    }
}
