using System;
using System.Threading.Tasks;

// The chat client: connected to the stand-in's IRC relay, joined to a channel, printing its events.
public static class ChatPart
{
    public static async Task Run(string standIn, TwitchApiClient api)
    {
    }
}
