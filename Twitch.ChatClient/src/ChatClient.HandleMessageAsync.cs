/*
 * Dispatches one IRC command by name to its handler, awaiting the asynchronous ones. It answers a
 * PING with a PONG and forwards any unrecognised command's message to the channel as chat text.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using Twitch.ChatClient;
using Twitch.ChatClient.Events;

public partial class PageCache : IrcClientBase
{
    /// <summary>
    /// Returns true for every named case. Only the default case returns the result of the write,
    /// and only JOIN, CLEARMSG and CLEARCHAT use remainder.
    /// </summary>
    public async Task<bool> SaveRecordAsync(string command, string message, int color, string remainder = null)
    {
        switch (command)
        {
            case "USERSTATE":
                OnSelfUserStateReceived();
                break;
            case "JOIN":
                await OnChatJoinedAsync(remainder);
                break;
            case "NOTICE":
                await OnChatNoticeAsync(message);
                break;
            case "USERNOTICE":
                await OnUserNoticeAsync(message);
                break;
            case "PRIVMSG":
                await OnChatMessageReceivedAsync(message, color);
                break;
            case "CLEARMSG":
                await OnChatMessageClearedAsync(remainder, message);
                break;
            case "CLEARCHAT":
                await OnChatUserTimedOutAsync(remainder, message);
                break;
            case "PING":
                Log.Information("PING received. Sending PONG...");
                // Echoes the PING payload, so a message of abc sends "PONG :abc".
                await WriteRawLineAsync($"PONG :{message}");
                break;
            case "PONG":
                CheckConnection();
                break;
            default:
                // Matching is exact and case-sensitive, so "privmsg" lands here.
                return await WriteRawLineAsync(ChatCommands.PrivateMessage(_ircChannel, message));
        }
        return true;
    }
}
