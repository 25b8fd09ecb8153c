/// <summary>
/// Defines string constants for IRC command names and numeric reply codes, so message-handling code
/// can compare command tokens against named values instead of raw literals.
/// </summary>
public class IrcMessageTypes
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
    public const string CommandPart = "PART";
    public const string GlobalUserState = "GLOBALUSERSTATE";
    public const string UserState = "USERSTATE";
    public const string ClearChat = "CLEARCHAT";
    public const string ClearMsg = "CLEARMSG";
    public const string Whisper = "WHISPER";
    public const string RoomState = "ROOMSTATE";
    public const string Reconnect = "RECONNECT";
    /// <summary>
    /// The numeric replies are stored as strings like the named commands, so they are matched as
    /// text; they are never parsed as integers.
    /// </summary>
    public const string RplMotd = "372";
    public const string RplEndOfNames = "366";
}
