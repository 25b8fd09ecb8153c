/// <summary>
/// Holds the IRC command names and numeric reply codes that incoming chat lines are matched
/// against, as string constants.
/// </summary>
public class ChatCommands
{
    public const string PrivmsgCommand = "PRIVMSG";

    public const string HostCommand = "HOST";

    public const string RaidCommand = "RAID";

    public const string UnraidCommand = "UNRAID";

    public const string CheerCommand = "CHEER";

    public const string JoinCommand = "JOIN";

    public const string UserNoticeCommand = "USERNOTICE";

    public const string NoticeCommand = "NOTICE";

    public const string NotifyCommand = "NOTIFY";

    public const string PartCommand = "PART";

    public const string GlobalUserStateCommand = "GLOBALUSERSTATE";

    public const string UserStateCommand = "USERSTATE";

    public const string ClearChatCommand = "CLEARCHAT";

    public const string ClearMsgCommand = "CLEARMSG";

    public const string WhisperCommand = "WHISPER";

    public const string RoomStateCommand = "ROOMSTATE";

    public const string ReconnectCommand = "RECONNECT";

    /// <summary>
    /// IRC numeric replies arrive as three-digit strings in the command position, so they are kept
    /// as strings beside the named commands.
    /// </summary>
    public const string MotdLineCode = "372";

    public const string EndOfNamesCode = "366";
}
