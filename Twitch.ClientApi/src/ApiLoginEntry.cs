/// <summary>The reply of a chat command (TwitchApiClient.ChatModeration's SendCommandAsync); no field of it is read.</summary>
public class ApiLoginEntry
{
}
