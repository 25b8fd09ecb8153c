/// <summary>
/// Holds IRC command names and numeric reply codes as string constants, so message handling can
/// compare a parsed command against them. RECONNECT is grouped as a lifecycle message, and 372 and
/// 366 are numeric replies that are kept as strings rather than integers.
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

	// Lifecycle messages
	public const string Reconnect = "RECONNECT";

	// Response codes
	public const string MotdLine = "372";
	public const string NamesEnd = "366";
}
