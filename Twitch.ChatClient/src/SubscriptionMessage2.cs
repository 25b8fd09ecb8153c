/// <summary>
/// An announcement notice as TwitchChatClient.UserNotices (RaiseResponded) raises it.
/// </summary>
public class SubscriptionMessage2 : SubscriptionMessage
{
    public string MessageId { get; set; }

    public bool IsSubscriber { get; set; }

    public int MonthsSubscribed { get; set; }

    public string AnnouncementColor { get; set; }
}
