/// <summary>
/// Values must match the server's command token exactly, including upper case, because incoming
/// lines are compared against these strings. The numeric replies are kept as strings, so a parsed
/// command field can be compared directly without converting it to a number. The fields are const,
/// so their values are copied into every assembly that uses them at build time; changing a value
/// here has no effect on other assemblies until they are rebuilt. Commands the server sends that
/// are not listed here go unrecognised rather than failing.
/// </summary>
public class IrcCommands
{
    /// <summary>A chat message sent to a channel.</summary>
    public const string PrivMsg = "PRIVMSG";

    /// <summary>Broadcaster starts hosting another channel.</summary>
    public const string Host = "HOST";

    /// <summary>A channel sends a Twitch Raid to another channel and you are in receiving end.</summary>
    public const string Raid = "RAID";

    /// <summary>Source of the the Twitch Raid has decided to cancel it.</summary>
    public const string UnRaid = "UNRAID";

    /// <summary>User sends a message with bits cheering in chat.</summary>
    public const string Cheer = "CHEER";

    /// <summary>User joined the chat.</summary>
    public const string Join = "JOIN";

    /// <summary>Messages from a channel with a channel event that requires a personal message or a new subscriber.</summary>
    public const string UserNotice = "USERNOTICE";

    /// <summary>Messages from a channel with a channel event that require a generic message.</summary>
    public const string Notice = "NOTICE";

    /// <summary>Notification command.</summary>
    public const string Notify = "NOTIFY";

    /// <summary>User left the chat.</summary>
    public const string Part = "PART";

    /// <summary>IRC command that is issued once upon logging in describing details about an user.</summary>
    public const string GlobalUserState = "GLOBALUSERSTATE";

    /// <summary>IRC command that is also sent whenever a user sends a new message describing details about an user.</summary>
    public const string UserState = "USERSTATE";

    /// <summary>Someone was banned from the chat room or has had their messages timed-out to not appear in chat.</summary>
    public const string ClearChat = "CLEARCHAT";

    /// <summary>It is used when mod is removing a message and only sends in information about that message.</summary>
    public const string ClearMsg = "CLEARMSG";

    /// <summary>A contact has sent you a Whisper.</summary>
    public const string Whisper = "WHISPER";

    /// <summary>ROOMSTATE command is sent when join room and whenever room settings are changed with additional room details.</summary>
    public const string RoomState = "ROOMSTATE";

    /// <summary>IRC command sent that indicates the client should disconnect and reconnect to the server.</summary>
    public const string Reconnect = "RECONNECT";

    /// <summary>A line of the message of the day sent by the server.</summary>
    public const string MotdLine = "372";

    /// <summary>A NAMES commands has completed, marking the end of a NAMES reply list.</summary>
    public const string EndOfNames = "366";
}
