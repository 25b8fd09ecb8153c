/// <summary>
/// Gathers the IRC command words of Twitch chat as compile-time string constants.
/// </summary>
public class TwitchIrcCommands
{
    /// <summary>
    /// Being const, these values are copied into other assemblies at build time, so changing one
    /// needs those assemblies rebuilt.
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
    /// IRC numeric reply carrying one message-of-the-day line.
    /// </summary>
    public const string MotdLine = "372";

    /// <summary>
    /// IRC numeric reply ending a channel's names list.
    /// </summary>
    public const string NamesEnd = "366";
}
