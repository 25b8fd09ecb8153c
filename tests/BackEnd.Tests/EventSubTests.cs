using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class EventSubTests
{
    /// <summary>A subscription definition of a named type, as the catalogue's ResourceText classes are built.</summary>
    private class Definition : NodeBase
    {
        public Definition(string type, string broadcasterId)
        {
            Kind = type;
            Label = "1";
            Attributes.Add("broadcaster_user_id", broadcasterId);
        }
    }

    private static async Task<TwitchEventSubClient> ConnectedAsync(TwitchApiClient api = null)
    {
        var client = new TwitchEventSubClient(api ?? ApiClientTests.Client());
        var welcome = new TaskCompletionSource<bool>();
        client.Closed += (s, e) => welcome.TrySetResult(true);
        Assert.True(await client.ConnectAsync());
        await welcome.Task.WaitAsync(TimeSpan.FromSeconds(10));
        return client;
    }

    /// <summary>Sends the event to the type's subscriptions, or with <paramref name="field"/> "status" revokes them for that reason.</summary>
    private static async Task<int> TriggerAsync(string type, string eventJson, string field = "event")
    {
        using var http = new HttpClient();
        var reply = await http.PostAsync(StandInFixture.Address + "/trigger", new StringContent("{\"type\":\"" + type + "\",\"" + field + "\":" + eventJson + "}", Encoding.UTF8, "application/json"));
        return int.Parse(System.Text.Json.JsonDocument.Parse(await reply.Content.ReadAsStringAsync()).RootElement.GetProperty("sent").ToString());
    }

    private static async Task<T> Within<T>(TaskCompletionSource<T> source) => await source.Task.WaitAsync(TimeSpan.FromSeconds(10));

    [Fact]
    public async Task TheCatalogueIsSubscribedForTheSessionAndConnectedIsRaisedAfterwards()
    {
        var client = await ConnectedAsync();
        var opened = new TaskCompletionSource<bool>();
        client.Opened += (s, e) => opened.TrySetResult(true);
        var catalogue = new List<NodeBase> { new ResourceText01("1001"), new ResourceText31("1001", "1001"), new ResourceText41("1001") };
        Assert.True(await client.SubscribeAsync(catalogue));
        Assert.True(await Within(opened));
        var listed = (await ApiClientTests.Client().GetEventSubSubscriptionsAsync()).Data;
        foreach (var definition in catalogue)
            Assert.Contains(listed, s => s.Type == definition.Kind && s.Status == "enabled" && s.Transport.Method == "websocket");
        client.Disconnect();
    }

    [Fact]
    public async Task ATriggeredShoutoutComesBackAsItsTypedEventWithTheBodysFields()
    {
        var client = await ConnectedAsync();
        Assert.True(await client.SubscribeAsync(new List<NodeBase> { new Definition("channel.shoutout.create", "1001") }));
        var raised = new TaskCompletionSource<ShoutoutEventArgs>();
        client.ThirdEvent += (s, e) => raised.TrySetResult(e);
        Assert.Equal(1, await TriggerAsync("channel.shoutout.create", "{\"moderator_user_id\":\"1001\",\"to_broadcaster_user_login\":\"viewer\",\"viewer_count\":42}"));
        var shoutout = await Within(raised);
        Assert.Equal("1001", shoutout.ModeratorUserId);
        Assert.Equal("viewer", shoutout.ToBroadcasterUserLogin);
        Assert.Equal(42, shoutout.ViewerCount);
        client.Disconnect();
    }

    [Fact]
    public async Task TriggeredRaidBanPollAndPredictionEventsComeBackCarryingTheirFields()
    {
        var client = await ConnectedAsync();
        Assert.True(await client.SubscribeAsync(new List<NodeBase> { new Definition("channel.raid", "1001"), new Definition("channel.ban", "1001"),
            new Definition("channel.poll.begin", "1001"), new Definition("channel.prediction.lock", "1001") }));
        var raid = new TaskCompletionSource<ListRefreshedArgs>();
        var ban = new TaskCompletionSource<PlaylistUpdatedArgs>();
        var poll = new TaskCompletionSource<ProfileUpdatedArgs>();
        var locked = new TaskCompletionSource<StockChangedArgs>();
        client.Loaded += (s, e) => raid.TrySetResult(e);
        client.Saved3 += (s, e) => ban.TrySetResult(e);
        client.Saved += (s, e) => poll.TrySetResult(e);
        client.Expired += (s, e) => locked.TrySetResult(e);
        await TriggerAsync("channel.raid", "{\"from_broadcaster_user_login\":\"raider\",\"to_broadcaster_user_id\":\"1001\",\"viewers\":9}");
        await TriggerAsync("channel.ban", "{\"user_login\":\"spammer\",\"moderator_user_id\":\"1002\",\"reason\":\"spam\",\"ends_at\":null,\"is_permanent\":true}");
        await TriggerAsync("channel.poll.begin", "{\"id\":\"p1\",\"title\":\"Next?\",\"choices\":[{\"id\":\"c1\",\"title\":\"A\"}],\"channel_points_voting\":{\"is_enabled\":true,\"amount_per_vote\":10},\"ends_at\":\"2026-01-01T00:01:00Z\"}");
        await TriggerAsync("channel.prediction.lock", "{\"id\":\"r1\",\"outcomes\":[{\"id\":\"o1\",\"users\":3,\"channel_points\":300}],\"locked_at\":\"2026-01-01T00:02:00Z\"}");
        var raided = await Within(raid);
        Assert.Equal(("raider", "1001", 9), (raided.FromBroadcasterUserLogin, raided.ToBroadcasterUserId, raided.Viewers));
        var banned = (await Within(ban)).Event;
        Assert.Equal(("spammer", "1002", "spam", true, (DateTime?)null), (banned.UserLogin, banned.ModeratorUserId, banned.Reason, banned.IsPermanent, banned.EndsAt));
        var begun = await Within(poll);
        Assert.Equal(("p1", "Next?", "A", 10, 1), (begun.Id, begun.Title, begun.Choices[0].Title, begun.ChannelPointsVoting.AmountPerVote, begun.EndsAt.Minute));
        var prediction = await Within(locked);
        Assert.Equal(("r1", 300, 2), (prediction.Id, prediction.Outcomes[0].ChannelPoints, prediction.LockedAt.Minute));
        client.Disconnect();
    }

    [Fact]
    public async Task APollEndRaisesTheEventOfItsStatusAndAnotherStatusRaisesNone()
    {
        // The three end statuses are hidden strings: the branch is reached with the placeholder.
        var client = await ConnectedAsync();
        Assert.True(await client.SubscribeAsync(new List<NodeBase> { new Definition("channel.poll.end", "1001") }));
        var ended = new TaskCompletionSource<TicketClosedArgs>();
        var others = 0;
        client.Changed += (s, e) => ended.TrySetResult(e);
        client.Reset += (s, e) => others++;
        client.Failed2 += (s, e) => others++;
        const string choices = ",\"choices\":[{\"id\":\"c1\",\"votes\":1},{\"id\":\"c2\",\"votes\":4}]}";
        await TriggerAsync("channel.poll.end", "{\"status\":\"not-an-end-state\"" + choices);
        await TriggerAsync("channel.poll.end", "{\"status\":\"" + Module.r<string>(202339426) + "\"" + choices);
        var end = await Within(ended);
        Assert.Equal((Module.r<string>(202339426), "c2"), (end.Status, end.WinningChoice.Id));
        Assert.Equal(0, others);
        client.Disconnect();
    }

    [Fact]
    public async Task GoalProgressRaisesTargetReachedOnlyOnceTheTargetIsReached()
    {
        var client = await ConnectedAsync();
        Assert.True(await client.SubscribeAsync(new List<NodeBase> { new Definition("channel.goal.progress", "1001") }));
        var progress = new List<int>();
        var reached = new TaskCompletionSource<TargetReachedArgs>();
        client.Started4 += (s, e) => progress.Add(e.Event.CurrentAmount);
        client.Stopped2 += (s, e) => reached.TrySetResult(e);
        await TriggerAsync("channel.goal.progress", "{\"current_amount\":5,\"target_amount\":10}");
        await TriggerAsync("channel.goal.progress", "{\"current_amount\":10,\"target_amount\":10}");
        Assert.Equal(10, ((Invoice)(await Within(reached)).Event).CurrentAmount);
        Assert.Equal(new[] { 5, 10 }, progress);
        client.Disconnect();
    }

    [Fact]
    public async Task ANotificationOfATypeWithNoRegisteredModelRaisesNothingAndTheSessionGoesOn()
    {
        var client = await ConnectedAsync();
        Assert.True(await client.SubscribeAsync(new List<NodeBase> { new Definition("channel.unknown.thing", "1001"), new Definition("channel.shoutout.create", "1001") }));
        var raised = new TaskCompletionSource<ShoutoutEventArgs>();
        client.ThirdEvent += (s, e) => raised.TrySetResult(e);
        Assert.Equal(1, await TriggerAsync("channel.unknown.thing", "{}"));
        await TriggerAsync("channel.shoutout.create", "{\"viewer_count\":1}");
        Assert.Equal(1, (await Within(raised)).ViewerCount);
        Assert.True(client.IsSocketOpen);
        client.Disconnect();
    }

    [Fact]
    public async Task SubscribingWithARefusedTokenReturnsFalseAndDropsTheSocket()
    {
        var client = await ConnectedAsync(ApiClientTests.Client("bad-token"));
        var closed = new TaskCompletionSource<WebSocketCloseStatus>();
        client.ClosedWithStatus += (s, e) => closed.TrySetResult(e);
        Assert.False(await client.SubscribeAsync(new List<NodeBase> { new ResourceText01("1001") }));
        Assert.Equal(WebSocketCloseStatus.NormalClosure, await Within(closed));
    }

    [Fact]
    public async Task ADuplicateSubscriptionIsAnApiErrorThatStopsTheSubscribing()
    {
        var client = await ConnectedAsync();
        var opened = false;
        client.Opened += (s, e) => opened = true;
        Assert.False(await client.SubscribeAsync(new List<NodeBase> { new ResourceText02("1001"), new ResourceText02("1001") }));
        Assert.False(opened);
    }

    [Fact]
    public async Task AReconnectMessageClosesTheSessionWithNormalClosure()
    {
        var client = await ConnectedAsync();
        var closed = new TaskCompletionSource<WebSocketCloseStatus>();
        client.ClosedWithStatus += (s, e) => closed.TrySetResult(e);
        using var http = new HttpClient();
        await http.PostAsync(StandInFixture.Address + "/ws/reconnect", null);
        Assert.Equal(WebSocketCloseStatus.NormalClosure, await Within(closed));
        Assert.False(client.IsSocketOpen);
    }

    private class Errors : Serilog.Core.ILogEventSink
    {
        public readonly TaskCompletionSource<string> Logged = new TaskCompletionSource<string>();
        public void Emit(Serilog.Events.LogEvent e) { if (e.Level == Serilog.Events.LogEventLevel.Error && e.RenderMessage().Contains("channel.vip.add")) Logged.TrySetResult(e.RenderMessage()); }
    }

    [Fact]
    public async Task ARevocationIsLoggedWithItsTypeAndStatusAndTheSessionGoesOn()
    {
        var client = await ConnectedAsync();
        Assert.True(await client.SubscribeAsync(new List<NodeBase> { new Definition("channel.vip.add", "1001") }));
        var errors = new Errors();
        var previous = Serilog.Log.Logger;
        Serilog.Log.Logger = new Serilog.LoggerConfiguration().WriteTo.Sink(errors).CreateLogger();
        try
        {
            Assert.Equal(1, await TriggerAsync("channel.vip.add", "\"authorization_revoked\"", "status"));
            Assert.Contains("authorization_revoked", await Within(errors.Logged));
        }
        finally
        {
            Serilog.Log.Logger = previous;
        }
        Assert.True(client.IsSocketOpen);
        Assert.Contains((await ApiClientTests.Client().GetEventSubsAsync()).Data, s => s.Type == "channel.vip.add" && s.Status == "authorization_revoked");
        client.Disconnect();
    }

    [Fact]
    public async Task WithoutKeepalivesTheWatchdogClosesTheSessionAfterTheTimeoutPlusFiveSeconds()
    {
        _ = StandInFixture.Address;
        var url = Environment.GetEnvironmentVariable("TWITCH_EVENTSUB_URL");
        var client = new TwitchEventSubClient(ApiClientTests.Client());
        var closed = new TaskCompletionSource<WebSocketCloseStatus>();
        client.ClosedWithStatus += (s, e) => closed.TrySetResult(e);
        Environment.SetEnvironmentVariable("TWITCH_EVENTSUB_URL", url + "?keepalive_timeout_seconds=1&silent=1");
        try
        {
            var started = DateTime.UtcNow;
            await client.ConnectAsync();
            await closed.Task.WaitAsync(TimeSpan.FromSeconds(15));
            Assert.True(DateTime.UtcNow - started >= TimeSpan.FromSeconds(5.5));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TWITCH_EVENTSUB_URL", url);
        }
    }

    [Fact]
    public async Task CleanupDeletesDisconnectedWebsocketSubscriptionsAndKeepsEnabledAndWebhookOnes()
    {
        var api = ApiClientTests.Client();
        var gone = await ConnectedAsync();
        Assert.True(await gone.SubscribeAsync(new List<NodeBase> { new Definition("channel.raid", "1001") }));
        var closed = new TaskCompletionSource<WebSocketCloseStatus>();
        gone.ClosedWithStatus += (s, e) => closed.TrySetResult(e);
        gone.Disconnect();
        await Within(closed);
        var live = await ConnectedAsync();
        Assert.True(await live.SubscribeAsync(new List<NodeBase> { new Definition("channel.ban", "1001") }));
        await Task.Delay(200);
        var listed = (await api.GetEventSubsAsync()).Data;
        Assert.Contains(listed, s => s.Type == "channel.raid" && s.Status == "websocket_disconnected");
        var stale = listed.Where(s => s.Status == "websocket_disconnected").Select(s => s.Id).ToList();

        await live.ProcessEventsAsync();

        var left = (await api.GetEventSubsAsync()).Data;
        Assert.DoesNotContain(left, s => stale.Contains(s.Id));
        Assert.Contains(left, s => s.Id == "sub-webhook-1");
        Assert.Contains(left, s => s.Type == "channel.ban" && s.Status == "enabled");
        live.Disconnect();
    }
}
