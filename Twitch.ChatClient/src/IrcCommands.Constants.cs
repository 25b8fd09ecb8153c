/// <summary>
/// Holds the command words of IRC lines as string constants, so code that reads or writes chat
/// lines can compare against one shared spelling instead of repeating literals.
/// </summary>
public class IrcCommands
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
	/// IRC numeric reply 372 carries one line of the server's message of the day.
	/// </summary>
	public const string MotdLine = "372";

	/// <summary>
	/// IRC numeric reply 366 ends the list of names a server sends after a JOIN.
	/// </summary>
	public const string EndOfNames = "366";
}
