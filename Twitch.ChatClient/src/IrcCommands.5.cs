/// <summary>
/// String constants for IRC command names and two numeric replies, so parsed messages are matched
/// against one shared spelling.
/// </summary>
public class IrcCommands
{
    public const string PrivMsg = "PRIVMSG";

    public const string Host = "HOST";
    public const string Raid = "RAID";
    public const string UnRaid = "UNRAID";

    public const string Cheer = "CHEER";
    public const string Join = "JOIN";

    public const string UserNotice = "USERNOTICE";

    public const string Notice = "NOTICE";

    public const string Notify = "NOTIFY";
    public const string Part = "PART";
    public const string GlobalUserState = "GLOBALUSERSTATE";
    public const string UserState = "USERSTATE";
    public const string ClearChat = "CLEARCHAT";
    public const string ClearMsg = "CLEARMSG";
    public const string Whisper = "WHISPER";
    public const string RoomState = "ROOMSTATE";

    public const string Reconnect = "RECONNECT";

    /// <summary>
    /// Numeric replies arrive as three-digit strings; 372 is a message-of-the-day line and 366 ends
    /// a names list.
    /// </summary>
    public const string RplMotd = "372";

    public const string RplEndOfNames = "366";
}
