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

    private static async Task<int> TriggerAsync(string type, string eventJson)
    {
        using var http = new HttpClient();
        var reply = await http.PostAsync(StandInFixture.Address + "/trigger", new StringContent("{\"type\":\"" + type + "\",\"event\":" + eventJson + "}", Encoding.UTF8, "application/json"));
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
        await TriggerAsync("channel.poll.end", "{\"status\":\"not-an-end-state\"}");
        await TriggerAsync("channel.poll.end", "{\"status\":\"" + Module.r<string>(202339426) + "\"}");
        Assert.Equal(Module.r<string>(202339426), ((LoginAttempt)(await Within(ended)).Event).Status);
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
        Assert.Contains((await api.GetEventSubsAsync()).Data, s => s.Type == "channel.raid" && s.Status == "websocket_disconnected");

        await live.ProcessEventsAsync();

        var left = (await api.GetEventSubsAsync()).Data;
        Assert.DoesNotContain(left, s => s.Status == "websocket_disconnected");
        Assert.Contains(left, s => s.Id == "sub-webhook-1");
        Assert.Contains(left, s => s.Type == "channel.ban" && s.Status == "enabled");
        live.Disconnect();
    }
}
