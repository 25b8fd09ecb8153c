/// <summary>The reward UpdateRewardFlags returns (Twitch.TwitchClientApi.cs); no field of it is read.</summary>
public class PageItem
{
}
