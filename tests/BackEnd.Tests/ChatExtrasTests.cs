using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Xunit;

/// <summary>
/// The chat client's extras through the built client (TwitchChatClient) against the stand-in: the
/// third-party emote providers (BTTV, FFZ, 7TV) that the base constructor finds by reflection,
/// loaded on join and matched in a message; gift-bomb grouping; viewer join/part batching.
/// </summary>
public class ChatExtrasTests
{
    // The built client, as the example creates it (EmotesEnabled on, the default), joined through
    // its connect path; it also keeps each line as the client's parser read it.
    private sealed class Joined : TwitchChatClient
    {
        public readonly BlockingCollection<ChatViewer> Parsed = new BlockingCollection<ChatViewer>();

        public Joined(TwitchApiClient api) : base(api, "streamer", "token-1001") { }

        protected override void HandleMessage(ChatViewer b)
        {
            Parsed.Add(b);
            base.HandleMessage(b);
        }
    }

    private static async Task<Joined> JoinedAsync()
    {
        var client = new Joined(ApiClientTests.Client());
        await client.JoinChannelAsync("streamer", "1001");
        return client;
    }

    // The dispatcher's commands and tag keys are hidden strings: lines carry their placeholders.
    private static readonly string UserNotice = " " + Module.r<string>(-753616552) + " #streamer";
    private static readonly string MsgId = Module.s<string>(-1017178722);

    [Fact]
    public async Task JoinLoadsTheProvidersAndTheirEmoteWordsAreFoundInAMessage()
    {
        var client = await JoinedAsync();
        Assert.NotEmpty(client.Cheermotes);

        // The parser looks up third-party words only in a line whose command is the plain PRIVMSG.
        client.QueueMessage(":viewer!viewer@viewer.tmi.twitch.tv PRIVMSG #streamer :hi catJAM pepeJAM LilZ OMEGALUL EZ Clap");
        ChatViewer message;
        while (client.Parsed.TryTake(out message, 5000) && message.ChannelName != "PRIVMSG") { }
        client.Disconnect();

        var found = message.Emotes.OfType<ThirdPartyEmote>().ToDictionary(e => e.Name);
        Assert.Equal(new[] { "catJAM", "pepeJAM", "LilZ", "OMEGALUL", "EZ", "Clap" }, found.Keys);
        Assert.Equal("https://cdn.betterttv.net/emote/5e76d338d6581c3724c0f0b2/1x", found["catJAM"].ImageUrl);
        Assert.Equal((3, 8), (found["catJAM"].StartIndex, found["catJAM"].EndIndex));
        Assert.Equal("FrankerFaceZ", found["LilZ"].Type);
        Assert.Equal("https://cdn.7tv.app/emote/603cb219c20d020014423c34/4x", found["Clap"].ImageUrl);
    }

    [Fact]
    public async Task ACommunityGiftAndItsGiftsAreRaisedAsOneGroupedEvent()
    {
        var client = await JoinedAsync();
        var bombs = new ConcurrentQueue<GiftSubscriptionInfo>();
        var gifts = new ConcurrentQueue<SubscriptionGift>();
        client.UserLeft += (s, e) => bombs.Enqueue(e);
        client.ModeChanged += (s, e) => gifts.Enqueue(e);

        client.QueueMessage("@" + MsgId + "=" + Module.q<string>(1987007364) + ";" + Module.r<string>(2068004365) + "=gifter;" + Module.q<string>(-2105382430) + "=3;" + Module.p<string>(-805891724) + "=10;" + Module.r<string>(2117743682) + "=1000 :tmi.twitch.tv" + UserNotice);
        foreach (var n in new[] { "1", "2", "3" })
            client.QueueMessage("@" + MsgId + "=" + Module.s<string>(100913389) + ";" + Module.r<string>(-1530612493) + "=R" + n + ";" + Module.o<string>(1263432546) + "=" + n + ";" + Module.o<string>(1378611417) + "=r" + n + ";" + Module.q<string>(-1341488863) + "=1000;" + Module.o<string>(-233892777) + "=gifter;user-id=1003 :tmi.twitch.tv" + UserNotice);
        await Task.Delay(1000);
        client.Disconnect();

        Assert.Equal(3, Assert.Single(bombs).Gifts);
        Assert.Equal(new[] { "r1", "r2", "r3" }, gifts.Select(g => g.RecipientUsername));
        Assert.All(gifts, g => Assert.True(g.FromSubBomb && g.SubBombCount == 3 && g.UserId == "1003"));
    }

    [Fact]
    public async Task JoinsAndPartsInABurstAreRaisedAsOneBatchEach()
    {
        var client = await JoinedAsync();
        var joined = new ConcurrentQueue<List<ChatEntry>>();
        var left = new ConcurrentQueue<List<ChatEntry>>();
        client.ViewersJoined += (s, e) => joined.Enqueue(e);
        client.ViewersLeft += (s, e) => left.Enqueue(e);

        foreach (var login in new[] { "v1", "v2", "v3" })
            client.QueueMessage(":" + login + "!" + login + "@" + login + ".tmi.twitch.tv " + Module.r<string>(501939428) + " #streamer");
        foreach (var login in new[] { "v1", "v2" })
            client.QueueMessage(":" + login + "!" + login + "@" + login + ".tmi.twitch.tv " + Module.r<string>(-125838562) + " #streamer");
        // The next join comes once the burst has been raised (50 ms after its last line).
        for (var waited = 0; joined.IsEmpty && waited < 5000; waited += 50) await Task.Delay(50);
        client.QueueMessage(":v4!v4@v4.tmi.twitch.tv " + Module.r<string>(501939428) + " #streamer");
        for (var waited = 0; (joined.Count < 2 || left.IsEmpty) && waited < 5000; waited += 50) await Task.Delay(50);
        await Task.Delay(200);
        client.Disconnect();

        Assert.Equal(new[] { "v1,v2,v3", "v4" }, joined.Select(b => string.Join(",", b.Select(v => v.User.Name))));
        Assert.Equal("v1,v2", string.Join(",", Assert.Single(left).Select(v => v.User.Name)));
        Assert.All(joined.First(), v => Assert.Equal("streamer", v.Channel));
    }

    [Fact]
    public void AGiftWithNoNoticeIsReleasedAloneAfterTheWindow()
    {
        var completed = new List<ChannelSession>();
        var lone = new TaskCompletionSource<ChannelSession>();
        var session = new ChannelSession("gifter", completed.Add, s => lone.TrySetResult(s));
        var started = DateTime.UtcNow;

        session.EnqueueMessage(new SubscriptionGift());
        session.EnqueueMessage(new SubscriptionGift());

        Assert.Same(session, lone.Task.Wait(5000) ? lone.Task.Result : null);
        Assert.InRange((DateTime.UtcNow - started).TotalMilliseconds, 450, 5000);
        Assert.Empty(completed);
    }
}
