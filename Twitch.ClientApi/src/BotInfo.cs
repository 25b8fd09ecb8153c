/// <summary>The bot's record for a channel (GetBotInfo): the channel's user id.</summary>
public class BotInfo
{
    public string UserId { get; set; }
}
