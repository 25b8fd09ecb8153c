/// <summary>The error texts TwitchApiClient.PredictionsAndClips checks replies against.</summary>
public static class Text
{
    public const string MissingChannel = "Channel not found";
}
