using System;
using System.Threading.Tasks;

// The chat client: connected to the stand-in's IRC relay, joined to a channel, printing its events.
public static class ChatPart
{
    public static async Task Run(string standIn, TwitchApiClient api)
    {
        Environment.SetEnvironmentVariable("TWITCH_IRC_URL", standIn.Replace("http://", "ws://") + "/irc");
        Environment.SetEnvironmentVariable("BTTV_API_URL", standIn + "/bttv/");
        Environment.SetEnvironmentVariable("FFZ_API_URL", standIn + "/ffz/");
        Environment.SetEnvironmentVariable("SEVENTV_API_URL", standIn + "/7tv/");
        var chat = new TwitchChatClient(api, "streamer", "token-1001");
        chat.MessageReceived += (s, line) => Console.WriteLine("[chat] <- " + line);
        chat.MessageSent += (s, line) => Console.WriteLine("[chat] -> " + line);
        chat.Connected += (s, e) => Console.WriteLine($"[chat] message {e.Message.DisplayName}: {e.Message.MessageText}");
        chat.ChatCleared += (s, e) => Console.WriteLine("[chat] chat cleared");
        chat.UserTimedOut += (s, e) => Console.WriteLine($"[chat] {e.UserName} timed out for {e.Duration}s");
        chat.ViewersJoined += (s, e) => Console.WriteLine($"[chat] {e.Count} viewer(s) joined");
        chat.ViewersLeft += (s, e) => Console.WriteLine($"[chat] {e.Count} viewer(s) left");
        chat.UserLeft += (s, e) => Console.WriteLine($"[chat] gift bomb of {e.Gifts} by {e.DisplayName}");

        // Loads the user, cheermotes, badges and the BTTV/FFZ/7TV emotes (EmotesEnabled is on)
        // through the API and the providers, then opens the socket; the login lines carry the token
        // and the login, but their command words are hidden strings, so the relay answers them with
        // 451 (not registered).
        await chat.JoinChannelAsync("streamer", "1001");
        await Task.Delay(1000);
        Console.WriteLine("[chat] user loaded through the API: " + chat.User?.Login + ", " + chat.Cheermotes.Count + " cheermotes loaded");
        await chat.JoinChannelAsync("streamer");
        await chat.SendMessageAsync("Kappa hello from the example");
        await Task.Delay(500);
        chat.Disconnect();
    }
}
