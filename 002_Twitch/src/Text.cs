/// <summary>The error texts TwitchApiClient.4.5 checks replies against.</summary>
public static class Text
{
    public const string MissingChannel = "Channel not found";
}
