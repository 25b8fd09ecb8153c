namespace Twitch.Common.Models.Api
{
    /// <summary>A record of a Helix list that QueryRecordsAsync reads.</summary>
    public class QueryRecord
    {
    }
}
