/// <summary>A page of the leaderboard TwitchApiClient.AdsAndBans reads.</summary>
public class LeaderboardPage
{
}
