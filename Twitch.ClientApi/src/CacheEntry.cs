/// <summary>An entry of the older API's emote-image reply (TwitchApiClient.Follows); no member of it is read.</summary>
public class CacheEntry
{
}
