namespace Twitch.Common.Models.Api
{
    /// <summary>How a poll ends: TERMINATED keeps it visible, ARCHIVED hides it.</summary>
    public enum BroadcastEndState
    {
        Terminated,
        Archived
    }
}
