using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Xunit;

/// <summary>
/// The chat client's extras against the stand-in: the third-party emote providers (BTTV, FFZ,
/// 7TV) that the client's base constructor finds by reflection, loaded for a channel and matched
/// in a parsed message.
/// </summary>
public class ChatExtrasTests
{
    private sealed class PluginHost : TwitchChatClientBase
    {
        public PluginHost() : base("viewer") { }

        public List<IMessageParser> Found => Plugins;

        protected override void HandleMessage(ChatViewer b) { }
    }

    private static async Task<List<IMessageParser>> LoadedProviders()
    {
        _ = StandInFixture.Address;
        var providers = new PluginHost().Found;
        foreach (var provider in providers)
        {
            provider.ProcessMessage("streamer", "1001");
            await provider.RunAsync();
        }
        return providers;
    }

    private static BadgeEmoteParser Parse(List<IMessageParser> providers, string text)
    {
        var parser = new BadgeEmoteParser(true, providers, new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase), new Dictionary<string, TwitchApiBadge>());
        parser.NotSupported("@id=m1 :viewer!viewer@viewer.tmi.twitch.tv PRIVMSG #streamer :" + text);
        return parser;
    }

    [Fact]
    public async Task BttvFfzAndSevenTvEmoteWordsAreFoundInAMessage()
    {
        var providers = await LoadedProviders();
        Assert.Contains(providers, p => p is BttvEmoteCache);
        Assert.Contains(providers, p => p is FrankerFaceZEmoteClient);
        Assert.Contains(providers, p => p is SevenTvEmoteClient);

        var message = Parse(providers, "hi catJAM pepeJAM LilZ OMEGALUL EZ Clap");

        var found = message.Emotes.OfType<ThirdPartyEmote>().ToDictionary(e => e.Name);
        Assert.Equal(new[] { "catJAM", "pepeJAM", "LilZ", "OMEGALUL", "EZ", "Clap" }, found.Keys);
        Assert.Equal("https://cdn.betterttv.net/emote/5e76d338d6581c3724c0f0b2/1x", found["catJAM"].ImageUrl);
        Assert.Equal((3, 8), (found["catJAM"].StartIndex, found["catJAM"].EndIndex));
        Assert.Equal("FrankerFaceZ", found["LilZ"].Type);
        Assert.Equal("https://cdn.7tv.app/emote/603cb219c20d020014423c34/4x", found["Clap"].ImageUrl);
    }

    [Fact]
    public void GiftsAnnouncedByANoticeAreRaisedTogetherOnceAllArrive()
    {
        var completed = new List<ChannelSession>();
        var lone = new List<ChannelSession>();
        var session = new ChannelSession("gifter", completed.Add, lone.Add);
        var gifts = Enumerable.Range(0, 3).Select(_ => new SubscriptionGift()).ToList();

        session.EnqueueMessage(gifts[0]);
        session.SetSession(new GiftSubscriptionInfo { Gifts = 3 });
        session.EnqueueMessage(gifts[1]);
        Assert.Empty(completed);
        session.EnqueueMessage(gifts[2]);

        Assert.Same(session, Assert.Single(completed));
        session.AttachMessages();
        Assert.Equal(gifts, session.Session.Messages);
        Assert.All(gifts, g => Assert.True(g.FromSubBomb && g.SubBombCount == 3));
        Thread.Sleep(700);
        Assert.Empty(lone);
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

        Assert.Same(session, lone.Task.Wait(2000) ? lone.Task.Result : null);
        Assert.InRange((DateTime.UtcNow - started).TotalMilliseconds, 450, 1500);
        Assert.Empty(completed);
    }
}
