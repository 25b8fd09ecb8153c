using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

// The EventSub client: connected to the stand-in's websocket, subscribed, printing its events.
public static class EventSubPart
{
    /// <summary>A definition of a named subscription type (the catalogue's own types are hidden strings).</summary>
    private class Definition : NodeBase
    {
        public Definition(string type, string broadcasterId)
        {
            Kind = type;
            Label = "1";
            Attributes.Add("broadcaster_user_id", broadcasterId);
        }
    }

    public static async Task Run(string standIn, TwitchApiClient api)
    {
        Environment.SetEnvironmentVariable("TWITCH_EVENTSUB_URL", standIn.Replace("http://", "ws://") + "/ws");
        var client = new TwitchEventSubClient(api);
        var welcome = new TaskCompletionSource<bool>();
        client.Closed += (s, e) => { Console.WriteLine("[eventsub] session welcome"); welcome.TrySetResult(true); };
        client.Opened += (s, e) => Console.WriteLine("[eventsub] subscribed");
        client.ClosedWithStatus += (s, e) => Console.WriteLine("[eventsub] closed: " + e);
        client.Errored += (s, e) => Console.WriteLine("[eventsub] error: " + e?.Message);
        client.ThirdEvent += (s, e) => Console.WriteLine($"[eventsub] shoutout by {e.ModeratorUserId} to {e.ToBroadcasterUserLogin} ({e.ViewerCount} viewers)");
        client.Started4 += (s, e) => Console.WriteLine($"[eventsub] goal progress {e.Event.CurrentAmount}/{e.Event.TargetAmount}");
        client.Stopped2 += (s, e) => Console.WriteLine("[eventsub] goal target reached");

        await client.ConnectAsync();
        await welcome.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var subscribed = await client.SubscribeAsync(new List<NodeBase>
        {
            new ResourceText01("1001"),
            new ResourceText31("1001", "1001"),
            new Definition("channel.shoutout.create", "1001"),
            new Definition("channel.goal.progress", "1001"),
        });
        Console.WriteLine("[eventsub] subscribe: " + subscribed);
        foreach (var subscription in (await api.GetEventSubsAsync()).Data)
            Console.WriteLine($"[eventsub]   {subscription.Type} v{subscription.Version} {subscription.Status}");

        using var http = new HttpClient();
        await http.PostAsync(standIn + "/trigger", new StringContent("{\"type\":\"channel.shoutout.create\",\"event\":{\"moderator_user_id\":\"1001\",\"to_broadcaster_user_login\":\"viewer\",\"viewer_count\":42}}", Encoding.UTF8, "application/json"));
        await http.PostAsync(standIn + "/trigger", new StringContent("{\"type\":\"channel.goal.progress\",\"event\":{\"current_amount\":10,\"target_amount\":10}}", Encoding.UTF8, "application/json"));
        await Task.Delay(1000);
        client.Disconnect();
        await Task.Delay(500);
    }
}
