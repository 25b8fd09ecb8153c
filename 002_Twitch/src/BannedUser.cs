/// <summary>A banned user record of the list PageLoader.6 reads.</summary>
public class BannedUser
{
}
