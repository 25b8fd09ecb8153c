namespace Twitch.Common.Enums
{
    /// <summary>The role a chatter holds in a channel.</summary>
    public enum ViewerRole
    {
        Viewer,
        Moderator,
        Subscriber,
        Vip,
        Broadcaster
    }
}
