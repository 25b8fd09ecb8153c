using System.Linq;

/// <summary>
/// Command names and numeric replies from the chat server, compared against the command field of
/// each parsed line.
/// </summary>
public class IrcCommands
{
    /// <summary>
    ///     Sent from the server when messages are sent to chat.
    ///     This is the only message that can contain chat messages and Bits cheers.
    /// </summary>
    public const string PrivMsg = "PRIVMSG";

    /// <summary>
    ///     Sent from the server when another broadcaster’s channel goes into Hosting mode.
    /// </summary>
    public const string Host = "HOST";

    /// <summary>
    ///     Sent from the server when a broadcaster raids another broadcaster’s channel.
    /// </summary>
    public const string Raid = "RAID";

    /// <summary>
    ///     Sent from the server when a raid is cancelled.
    /// </summary>
    public const string UnRaid = "UNRAID";

    /// <summary>
    ///     Sent from the server when a user cheers bits.
    /// </summary>
    public const string Cheer = "CHEER";

    /// <summary>
    ///     Sent from the server when a user joins a chat channel.
    /// </summary>
    public const string Join = "JOIN";

    /// <summary>
    ///     Sent from the server when a user subscribes to a channel (first-time subscription or renewal),
    ///     re-subscribes to a channel, gifts or is gifted a subscription to a channel, or upgrades from a
    ///     Prime subscription to a paid subscription.
    /// </summary>
    public const string UserNotice = "USERNOTICE";

    /// <summary>
    ///     Sent from the server to indicate a notice. 
    /// </summary>
    public const string Notice = "NOTICE";

    /// <summary>
    ///     Sent from the server as a notification.
    /// </summary>
    public const string Notify = "NOTIFY";

    /// <summary>
    ///     Sent from the server to indicate that a user left chat.
    /// </summary>
    public const string Part = "PART";

    /// <summary>
    ///     Sent from the server after authenticating the user, but before sending the USERSTATE message.
    /// </summary>
    public const string GlobalUserState = "GLOBALUSERSTATE";

    /// <summary>
    ///     Sent from the server immediately after a successful PRIVMSG from the client.
    ///     Relays to the client the special tags that are sent to chat when the user sends a PRIVMSG
    ///     message.
    /// </summary>
    public const string UserState = "USERSTATE";

    /// <summary>
    ///     Sent from the server when a channel’s chat is cleared or a user's messages are removed.
    /// </summary>
    public const string ClearChat = "CLEARCHAT";

    /// <summary>
    ///     Sent from the server to indicate that a single chat message was deleted.
    /// </summary>
    public const string ClearMsg = "CLEARMSG";

    /// <summary>
    ///     Sent from the server when a whisper message is received.
    /// </summary>
    public const string Whisper = "WHISPER";

    /// <summary>
    ///     Sent from the server after a JOIN message to chat channel, and when the sever changes
    ///     the state of the chat room.
    /// </summary>
    public const string RoomState = "ROOMSTATE";

    /// <summary>
    /// IRC command used to request that clients reconnect to the IRC server (maintenance purposes).
    /// </summary>
    public const string Reconnect = "RECONNECT";

    /// <summary>
    ///     IRC numeric reply sent from the server with a line of the message of the day.
    /// </summary>
    public const string MotdLine = "372";

    /// <summary>
    ///     IRC command sent from the server, informs the client that the list of names associated with a
    ///     given IRC channel is finished.
    /// </summary>
    public const string EndOfNames = "366";
}
