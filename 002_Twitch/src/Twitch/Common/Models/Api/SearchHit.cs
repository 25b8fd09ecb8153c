namespace Twitch.Common.Models.Api
{
    /// <summary>A record Twitch.ClientApi.10 reads from a list reply; no field of it is read.</summary>
    public class SearchHit
    {
    }
}
