using System;
using System.Threading.Tasks;

// The chat client: connected to the stand-in's IRC relay, joined to a channel, printing its events.
public static class ChatPart
{
    public static async Task Run(string standIn, TwitchApiClient api)
    {
        Environment.SetEnvironmentVariable("TWITCH_IRC_URL", standIn.Replace("http://", "ws://") + "/irc");
        // The connection base (TwitchChatClientBase) and the parser (BadgeEmoteParser) are built;
        // no concrete chat client is built yet (notes/chat.md), so there is nothing to connect here.
        Console.WriteLine("Chat: IRC relay at " + Environment.GetEnvironmentVariable("TWITCH_IRC_URL") + " (no concrete chat client built yet)");
        await Task.CompletedTask;
    }
}
