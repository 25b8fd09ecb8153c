/// <summary>The reply of a chat command (Twitch.ClientApi.3.2's SendCommandAsync); no field of it is read.</summary>
public class ApiLoginEntry
{
}
