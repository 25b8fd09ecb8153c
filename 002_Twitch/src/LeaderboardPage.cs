/// <summary>A page of the leaderboard PageLoader.6 reads.</summary>
public class LeaderboardPage
{
}
