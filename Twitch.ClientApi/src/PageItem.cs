/// <summary>The reward UpdateRewardFlags returns (TwitchApiClient.Redemptions.cs); no field of it is read.</summary>
public class PageItem
{
}
