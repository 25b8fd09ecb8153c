/// <summary>The reply to a device-flow authorisation request (Twitch.ClientApi.2.6).</summary>
public class ApiItem2
{
}
