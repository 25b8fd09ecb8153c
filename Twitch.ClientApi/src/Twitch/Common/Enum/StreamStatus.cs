namespace Twitch.Common.Enum
{
    public enum StreamStatus
    {
        Online,
        Offline,
    }
}
