/// <summary>
/// Holds the command strings of IRC message types as constants, so code can match a message's
/// command field against one shared spelling; most are word commands, while the last two are
/// numeric server reply codes from the IRC standard.
/// </summary>
public class IrcMessageTypes
{
    public const string PrivMsg = "PRIVMSG";
    public const string Host = "HOST";
    public const string Raid = "RAID";
    public const string Unraid = "UNRAID";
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
    /// Numeric reply 372 carries one line of the server's message of the day.
    /// </summary>
    public const string MotdLine = "372";
    /// <summary>
    /// Numeric reply 366 marks the end of a channel's NAMES member list.
    /// </summary>
    public const string EndOfNames = "366";
}
