using System;
using System.Threading.Tasks;

// The EventSub client: connected to the stand-in's websocket, subscribed, printing its events.
public static class EventSubPart
{
    public static async Task Run(string standIn, TwitchApiClient api)
    {
    }
}
