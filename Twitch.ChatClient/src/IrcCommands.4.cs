/// <summary>
/// Holds IRC command names and two numeric reply codes as string constants, so all of them can be
/// compared against a parsed command token in the same way; being const, each value is copied into
/// referencing assemblies at compile time, so changing one requires rebuilding those callers.
/// </summary>
public class IrcCommands
{
    /// <summary>
    /// Values are upper-case tokens, so an ordinal comparison matches only tokens in exactly that
    /// case.
    /// </summary>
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
    /// 372
    /// </summary>
    public const string RplMotd = "372";

    /// <summary>
    /// 366
    /// </summary>
    public const string RplEndOfNames = "366";
}
