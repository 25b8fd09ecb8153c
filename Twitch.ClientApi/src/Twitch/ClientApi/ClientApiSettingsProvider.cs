namespace Twitch.ClientApi
{
    /// <summary>
    /// The token the channel and moderation calls send. Null leaves the token set on the client
    /// (SetOauth) in use.
    /// </summary>
    public class ClientApiSettingsProvider
    {
        public static ClientApiSettingsProvider Settings { get; } = new ClientApiSettingsProvider();

        public string ApiToken { get; set; }
    }
}
