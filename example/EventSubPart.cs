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

    /// <summary>Prints what the client logs as an error (a revocation is logged so).</summary>
    private class ErrorLog : Serilog.Core.ILogEventSink
    {
        public void Emit(Serilog.Events.LogEvent e) { if (e.Level >= Serilog.Events.LogEventLevel.Error) Console.WriteLine("[eventsub] logged: " + e.RenderMessage()); }
    }

    public static async Task Run(string standIn, TwitchApiClient api)
    {
        Serilog.Log.Logger = new Serilog.LoggerConfiguration().WriteTo.Sink(new ErrorLog()).CreateLogger();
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
        client.Loaded += (s, e) => Console.WriteLine($"[eventsub] raid from {e.FromBroadcasterUserLogin} to {e.ToBroadcasterUserId} with {e.Viewers} viewers");
        client.Saved3 += (s, e) => Console.WriteLine($"[eventsub] ban of {e.Event.UserLogin} by {e.Event.ModeratorUserId}: {e.Event.Reason} (permanent {e.Event.IsPermanent})");
        client.Saved += (s, e) => Console.WriteLine($"[eventsub] poll begin {e.Id} \"{e.Title}\" choices {e.Choices.Count}, ends {e.EndsAt:o}");
        client.Expired += (s, e) => Console.WriteLine($"[eventsub] prediction lock {e.Id} at {e.LockedAt:o}, {e.Outcomes.Count} outcomes");

        await client.ConnectAsync();
        await welcome.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var subscribed = await client.SubscribeAsync(new List<NodeBase>
        {
            new ResourceText01("1001"),
            new ResourceText31("1001", "1001"),
            new Definition("channel.shoutout.create", "1001"),
            new Definition("channel.goal.progress", "1001"),
            new Definition("channel.raid", "1001"),
            new Definition("channel.ban", "1001"),
            new Definition("channel.poll.begin", "1001"),
            new Definition("channel.prediction.lock", "1001"),
        });
        Console.WriteLine("[eventsub] subscribe: " + subscribed);
        foreach (var subscription in (await api.GetEventSubsAsync()).Data)
            Console.WriteLine($"[eventsub]   {subscription.Type} v{subscription.Version} {subscription.Status}");

        using var http = new HttpClient();
        foreach (var trigger in new[]
        {
            "{\"type\":\"channel.shoutout.create\",\"event\":{\"moderator_user_id\":\"1001\",\"to_broadcaster_user_login\":\"viewer\",\"viewer_count\":42}}",
            "{\"type\":\"channel.goal.progress\",\"event\":{\"current_amount\":10,\"target_amount\":10}}",
            "{\"type\":\"channel.raid\",\"event\":{\"from_broadcaster_user_login\":\"raider\",\"to_broadcaster_user_id\":\"1001\",\"viewers\":9}}",
            "{\"type\":\"channel.ban\",\"event\":{\"user_login\":\"spammer\",\"moderator_user_id\":\"1001\",\"reason\":\"spam\",\"ends_at\":null,\"is_permanent\":true}}",
            "{\"type\":\"channel.poll.begin\",\"event\":{\"id\":\"p1\",\"title\":\"Next game?\",\"choices\":[{\"id\":\"c1\",\"title\":\"A\"},{\"id\":\"c2\",\"title\":\"B\"}],\"ends_at\":\"2026-01-01T00:01:00Z\"}}",
            "{\"type\":\"channel.prediction.lock\",\"event\":{\"id\":\"r1\",\"outcomes\":[{\"id\":\"o1\"},{\"id\":\"o2\"}],\"locked_at\":\"2026-01-01T00:02:00Z\"}}",
            "{\"type\":\"channel.raid\",\"status\":\"authorization_revoked\"}",
        })
            await http.PostAsync(standIn + "/trigger", new StringContent(trigger, Encoding.UTF8, "application/json"));
        await Task.Delay(1000);
        foreach (var subscription in (await api.GetEventSubsAsync()).Data)
            if (subscription.Status != "enabled")
                Console.WriteLine($"[eventsub]   {subscription.Type} {subscription.Status}");
        await http.PostAsync(standIn + "/ws/reconnect", null);
        await Task.Delay(1000);
        client.Disconnect();
        await Task.Delay(500);
    }
}
