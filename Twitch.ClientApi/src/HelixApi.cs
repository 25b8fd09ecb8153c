/// <summary>The API host TwitchApiClient.Follows reads the older API's address from: the host of the Helix setting (TWITCH_HELIX_URL).</summary>
public static class HelixApi
{
    public static string TwitchUrl => new System.Uri(new System.Uri(Twitch.Common.Api.Constants.API_URL), "/").ToString().TrimEnd('/');
}
