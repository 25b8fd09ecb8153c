/// <summary>A banned user record of the list TwitchApiClient.AdsAndBans reads.</summary>
public class BannedUser
{
}
