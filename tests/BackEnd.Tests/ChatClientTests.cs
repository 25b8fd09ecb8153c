using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Xunit;

/// <summary>
/// The chat client's built pieces: the parser (BadgeEmoteParser over ChatViewer) and the websocket
/// connection base (TwitchChatClientBase.Connection) against the stand-in's IRC relay. No concrete chat
/// client is built yet (see notes/chat.md), so the connection tests drive the base through a
/// minimal subclass that only collects what HandleMessage receives.
/// </summary>
public class ChatClientTests
{
    private sealed class RelayClient : TwitchChatClientBase
    {
        public readonly BlockingCollection<ChatViewer> Handled = new BlockingCollection<ChatViewer>();

        public RelayClient(string username) : base(username) { }

        protected override void HandleMessage(ChatViewer b) => Handled.Add(b);

        public ChatViewer Next(string command) =>
            Enumerable.Range(0, 50).Select(_ => Handled.TryTake(out var m, 200) ? m : null).FirstOrDefault(m => m != null && m.ChannelName == command);
    }

    private static BadgeEmoteParser Parse(string line, Dictionary<string, TwitchApiBadge> badges = null, Dictionary<string, Cheermote> cheermotes = null)
    {
        var parser = new BadgeEmoteParser(true, new List<IMessageParser>(), cheermotes ?? new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase), badges ?? new Dictionary<string, TwitchApiBadge>());
        parser.NotSupported(line);
        return parser;
    }

    [Fact]
    public void ParserReadsTagsPrefixCommandChannelAndText()
    {
        var m = Parse("@display-name=Viewer;id=abc-1;tmi-sent-ts=1700000000000;color=#FF0000;badge-info=subscriber/7 :viewer!viewer@viewer.tmi.twitch.tv PRIVMSG #streamer :hello there");

        Assert.Equal("PRIVMSG", m.ChannelName);
        Assert.Equal("streamer", m.Description);
        Assert.Equal("hello there", m.ColorHex);
        Assert.Equal("Viewer", m.Locale);
        Assert.Equal("viewer", m.Bio);
        Assert.Equal("abc-1", m.Status);
        Assert.Equal("#FF0000", m.UserColor);
        Assert.Equal(7, m.Points);
        Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(1700000000000).DateTime, m.LastSeen);
    }

    [Fact]
    public void ParserTakesEmoteRangesAndSkipsOnesOutsideTheText()
    {
        var m = Parse("@emotes=25:0-4,12-16/88:6-10/99:40-45 :viewer!viewer@viewer.tmi.twitch.tv PRIVMSG #streamer :Kappa hello Kappa");

        var emotes = m.Emotes.Cast<TwitchEmote>().ToList();
        Assert.Equal(new[] { "Kappa", "Kappa", "hello" }, emotes.Select(e => e.Name));
        Assert.Equal(new[] { "25", "25", "88" }, emotes.Select(e => e.Id));
        Assert.Equal(12, emotes.Last(e => e.Id == "25").StartIndex);
        // Positions count code points, so an emoji before the emote takes one place, not two.
        var afterEmoji = Parse("@emotes=25:2-6 :viewer!viewer@viewer.tmi.twitch.tv PRIVMSG #streamer :\U0001F600 Kappa");
        Assert.Equal("Kappa", Assert.IsType<TwitchEmote>(Assert.Single(afterEmoji.Emotes)).Name);
    }

    [Fact]
    public void ParserKeepsOnlyBadgesFoundInTheBadgeMap()
    {
        var badges = new Dictionary<string, TwitchApiBadge>
        {
            ["broadcaster"] = new TwitchApiBadge { Id = "broadcaster", Versions = { new TwitchApiBadgeVersion { Id = "1", ImageLarge = "http://img/b1" } } }
        };
        var m = Parse("@badges=broadcaster/1,partner/1,broadcaster/2 :streamer!streamer@streamer.tmi.twitch.tv PRIVMSG #streamer :hi", badges);

        var badge = Assert.Single(m.Badges);
        Assert.Equal("1", badge.Version);
        Assert.Equal("http://img/b1", badge.ImageUrl);
        Assert.True(m.IsPartner);
    }

    [Fact]
    public void ParserMatchesCheerWordsToTheHighestTierReached()
    {
        var cheer = new Cheermote { Prefix = "Cheer" };
        foreach (var min in new[] { 1, 100 })
            cheer.Tiers.Add(new CheermoteTier { MinBits = min, Color = "c" + min, Images = new CheermoteImages { Dark = new CheermoteImageSet { Animated = new Dictionary<string, string> { ["1"] = "gif" + min } } } });
        var m = Parse("@bits=150 :viewer!viewer@viewer.tmi.twitch.tv PRIVMSG #streamer :Cheer150 nice", cheermotes: new Dictionary<string, Cheermote>(StringComparer.OrdinalIgnoreCase) { ["Cheer"] = cheer });

        Assert.Equal(150, m.Bits);
        var emote = Assert.Single(m.CheerEmotes);
        Assert.Equal(150, emote.Bits);
        Assert.Equal("c100", emote.Color);
        Assert.Equal(0, emote.StartIndex);
        Assert.Equal(7, emote.EndIndex);
    }

    [Fact]
    public void ParserStripsTheMeActionAndMarksIt()
    {
        var m = Parse(":viewer!viewer@viewer.tmi.twitch.tv PRIVMSG #streamer :\u0001ACTION waves\u0001");

        Assert.True(m.IsLive);
        Assert.Equal("waves", m.ColorHex);
    }

    [Fact]
    public void ParserRejectsTagsWithoutAFollowingSpace()
    {
        Assert.Throws<FormatException>(() => Parse("@id=1"));
    }

    private static async Task<RelayClient> LoggedInAsync(string login, string token, string channel)
    {
        _ = StandInFixture.Address;
        var client = new RelayClient(login);
        var ready = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        client.Ready += (s, e) => ready.TrySetResult(true);
        Assert.True(await client.ConnectAsync());
        await ready.Task.WaitAsync(TimeSpan.FromSeconds(5));
        await client.SendMessageAsync("PASS oauth:" + token);
        await client.SendMessageAsync("NICK " + login);
        Assert.NotNull(client.Next("001"));
        await client.SendMessageAsync("JOIN #" + channel);
        Assert.NotNull(client.Next("ROOMSTATE"));
        return client;
    }

    [Fact]
    public async Task TwoClientsInOneChannelSeeEachOthersMessagesWithTags()
    {
        var streamer = await LoggedInAsync("streamer", "token-1001", "streamer");
        var viewer = await LoggedInAsync("viewer", "token-1002", "streamer");

        await streamer.SendMessageAsync("PRIVMSG #streamer :Kappa welcome");
        var m = viewer.Next("PRIVMSG");

        Assert.Equal("Kappa welcome", m.ColorHex);
        Assert.Equal("Streamer", m.Locale);
        Assert.Equal("1001", m.Metadata["user-id"]);
        Assert.Contains("broadcaster/1", m.Metadata["badges"]);
        Assert.Equal("Kappa", Assert.IsType<TwitchEmote>(Assert.Single(m.Emotes)).Name);
        streamer.Disconnect();
        viewer.Disconnect();
    }

    [Fact]
    public async Task RelayedLinesAreParsedPingIsAnsweredAndReconnectCloses()
    {
        var client = await LoggedInAsync("viewer", "token-1002", "pingroom");
        using var http = new HttpClient();
        await http.PostAsync(StandInFixture.Address + "/irc/send?channel=pingroom", new StringContent("@msg-id=resub;badge-info=subscriber/3;system-msg=resubscribed :tmi.twitch.tv USERNOTICE #pingroom :again"));
        var notice = client.Next("USERNOTICE");
        Assert.Equal("resubscribed", notice.Title);
        Assert.Equal(3, notice.Points);

        var sent = new BlockingCollection<string>();
        var closed = new TaskCompletionSource<bool>();
        client.MessageSent += (s, line) => sent.Add(line);
        client.Closed += (s, status) => closed.TrySetResult(true);

        await http.PostAsync(StandInFixture.Address + "/irc/send?channel=pingroom", new StringContent("PING :tmi.twitch.tv"));
        Assert.True(sent.TryTake(out var pong, 5000));
        Assert.Equal("PONG :tmi.twitch.tv", pong);

        await http.PostAsync(StandInFixture.Address + "/irc/send?channel=pingroom", new StringContent(":tmi.twitch.tv RECONNECT"));
        await closed.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.False(client.IsSocketAlive);
    }
    // The built client, TwitchChatClient (TwitchChatClient*.cs over TwitchChatClientBase.Connection).
    private static TwitchChatClient ChatClient(string login, string token) =>
        new TwitchChatClient(ApiClientTests.Client(token), login, token);

    [Fact]
    public async Task JoinChannelLoadsTheUserThroughTheApiAndLogsInWithTheTokenAndTheLogin()
    {
        var client = ChatClient("streamer", "token-1001");
        var received = new BlockingCollection<string>();
        var sent = new BlockingCollection<string>();
        client.MessageReceived += (s, line) => received.Add(line);
        client.MessageSent += (s, line) => sent.Add(line);

        await client.JoinChannelAsync("somechannel", "1002");

        Assert.Equal("1001", client.User.Id);
        // The login lines' command words are hidden strings (TwitchChatClient.Login HandleEvent): the relay refuses them.
        string answer = null;
        while (received.TryTake(out var line, 5000) && !(answer = line).Contains(" 451 ")) { }
        Assert.Contains(" 451 ", answer);
        Assert.Equal(Module.q<string>(-1169855655) + "token-1001", NextSent(sent, "token-1001"));
        Assert.Equal(Module.r<string>(-1168917122) + "streamer", NextSent(sent, "streamer"));
        client.Disconnect();
    }

    private static async Task<TwitchChatClient> OpenAsync()
    {
        var client = ChatClient("streamer", "token-1001");
        var ready = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        client.Ready += (s, e) => ready.TrySetResult(true);
        await client.ConnectAsync();
        await ready.Task.WaitAsync(TimeSpan.FromSeconds(5));
        return client;
    }

    [Fact]
    public async Task DispatcherRaisesTheChatMessageEventWithTheParsedFields()
    {
        var client = await OpenAsync();
        var raised = new TaskCompletionSource<Twitch.ChatClient.MessageEventArgs2>(TaskCreationOptions.RunContinuationsAsynchronously);
        client.Connected += (s, e) => raised.TrySetResult(e);

        // The dispatcher's PRIVMSG case is a hidden string: the line carries its placeholder.
        client.QueueMessage("@display-name=Viewer;emotes=25:0-4;id=m-1;user-id=1002 :viewer!viewer@viewer.tmi.twitch.tv " + Module.p<string>(1383038375) + " #streamer :Kappa hi");
        var m = (await raised.Task.WaitAsync(TimeSpan.FromSeconds(5))).Message;

        Assert.Equal("1002", m.UserId);
        Assert.False(m.IsReply);
        Assert.Equal("Kappa hi", m.MessageText);
        Assert.Equal("Viewer", m.DisplayName);
        Assert.Equal("viewer", m.Username);
        Assert.Equal("streamer", m.Channel);
        Assert.Equal("Kappa", Assert.IsType<TwitchEmote>(Assert.Single(m.Emotes)).Name);
        client.Disconnect();
    }

    [Fact]
    public async Task DispatcherReadsTheReplyTheDeletedMessageAndTheRaidFromTheirTags()
    {
        var client = await OpenAsync();
        var message = new TaskCompletionSource<ChatMessage3>(TaskCreationOptions.RunContinuationsAsynchronously);
        var deleted = new TaskCompletionSource<ReplyMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        var raid = new TaskCompletionSource<ViewerStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
        client.Connected += (s, e) => message.TrySetResult(e.Message);
        client.MessageDeleted += (s, e) => deleted.TrySetResult(e);
        client.MessageReceived2 += (s, e) => raid.TrySetResult(e);

        client.QueueMessage("@id=m-2;reply-parent-msg-id=m-1;user-id=1002 :viewer!viewer@viewer.tmi.twitch.tv " + Module.p<string>(1383038375) + " #streamer :@streamer yes");
        client.QueueMessage("@login=viewer;target-msg-id=m-1;id=x :tmi.twitch.tv " + Module.q<string>(1058644255) + " #streamer :bad");
        client.QueueMessage("@" + Module.s<string>(1037405499) + "=5;" + Module.q<string>(1350620194) + "=http://img/raider;user-id=1002;" + Module.q<string>(-254675063) + "=1 :tmi.twitch.tv " + Module.q<string>(927556025) + " #streamer");

        var reply = await message.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.True(reply.IsReply);
        Assert.Equal("m-1", reply.ReplyTo);
        Assert.Equal("m-1", (await deleted.Task.WaitAsync(TimeSpan.FromSeconds(5))).TargetMessageId);
        var raider = await raid.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(("1002", "http://img/raider", 5, true), (raider.UserId, raider.ProfileImage, raider.ViewerCount, raider.IsTest));
        client.Disconnect();
    }

    [Fact]
    public async Task DispatcherClearChatWithoutATargetRaisesChatClearedAndRoomStateSetsTheFlags()
    {
        var client = await OpenAsync();
        var cleared = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        client.ChatCleared += (s, e) => cleared.TrySetResult(true);

        client.QueueMessage("@" + Module.o<string>(-141975199) + "=" + Module.q<string>(-1236618279) + " :tmi.twitch.tv " + Module.o<string>(-497599588) + " #streamer");
        client.QueueMessage(":tmi.twitch.tv " + Module.r<string>(-554659284) + " #streamer");

        Assert.True(await cleared.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        Assert.True(client.IsRestricted);
        client.Disconnect();
    }

    // Joined through the connect path; the socket opens after JoinChannelAsync returns (Ready).
    private static async Task<TwitchChatClient> JoinedAsync()
    {
        var client = ChatClient("streamer", "token-1001");
        var ready = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        client.Ready += (s, e) => ready.TrySetResult(true);
        await client.JoinChannelAsync("streamer", "1001");
        await ready.Task.WaitAsync(TimeSpan.FromSeconds(5));
        return client;
    }

    // The client's own JOIN (placeholder command) puts the channel in its list; lines are handled
    // in order, so once a later line is received the JOIN has been handled.
    private static async Task OwnJoinAsync(TwitchChatClient client)
    {
        var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        client.MessageReceived += (s, line) => { if (line.EndsWith(":end")) done.TrySetResult(true); };
        client.QueueMessage(":streamer!streamer@streamer.tmi.twitch.tv " + Module.r<string>(501939428) + " #streamer");
        client.QueueMessage(":tmi.twitch.tv 366 streamer #streamer :end");
        await done.Task.WaitAsync(TimeSpan.FromSeconds(5));
    }

    // The first line the client sent that holds the text, past its keepalive and login lines.
    private static string NextSent(BlockingCollection<string> sent, string text)
    {
        string line = null;
        while (sent.TryTake(out line, 5000) && !line.Contains(text)) { }
        return line;
    }

    [Fact]
    public async Task FollowAndModeratorChecksAskTheApi()
    {
        // TwitchChatClient.UserChecks's checks (channel, user), handed on to TwitchApiClient.Helix by id.
        var client = ChatClient("streamer", "token-1001");
        Assert.True(await client.IsFollowingAsync("1001", "1002"));
        Assert.False(await client.IsFollowingAsync("1002", "1001"));
        Assert.True(await client.IsModeratorAsync("1001", "1003"));
        Assert.False(await client.IsModeratorAsync("1001", "1002"));
    }

    [Fact]
    public async Task AReplyIsSentWithTheReplyTagBeforeTheChatLine()
    {
        var client = await JoinedAsync();
        await OwnJoinAsync(client);
        var sent = new BlockingCollection<string>();
        client.MessageSent += (s, line) => sent.Add(line);

        await client.SendMessageAsync("hi there", "m-1");

        // TwitchChatClient.SendReply: the reply tag with the parent id, then the chat line; its fixed parts are hidden.
        Assert.Equal(Module.o<string>(-2065695505) + "m-1" + Module.p<string>(-388687518) + Module.p<string>(-44937086) + "streamer" + Module.q<string>(-1317810363) + "hi there", NextSent(sent, "hi there"));
        client.Disconnect();
    }

    [Fact]
    public async Task AViewersPartIsQueuedAndTheClientsOwnPartLeavesTheChannel()
    {
        var client = await JoinedAsync();
        await OwnJoinAsync(client);
        var left = new TaskCompletionSource<List<ChatEntry>>(TaskCreationOptions.RunContinuationsAsynchronously);
        var sent = new BlockingCollection<string>();
        client.ViewersLeft += (s, e) => left.TrySetResult(e);
        client.MessageSent += (s, line) => sent.Add(line);

        await client.PartChannelAsync("streamer");
        client.QueueMessage(":v1!v1@v1.tmi.twitch.tv " + Module.r<string>(-125838562) + " #streamer");
        client.QueueMessage(":streamer!streamer@streamer.tmi.twitch.tv " + Module.r<string>(-125838562) + " #streamer");

        Assert.Equal("v1", Assert.Single(await left.Task.WaitAsync(TimeSpan.FromSeconds(5))).User.Name);
        await client.JoinChannelAsync("streamer");
        // One PART (the call's), then the JOIN of the later join: the own PART sent nothing.
        Assert.Equal("PART #streamer", NextSent(sent, "#streamer"));
        Assert.Equal("JOIN #streamer", NextSent(sent, "#streamer"));
        client.Disconnect();
    }

    [Fact]
    public async Task TheShieldCheckAsksAboutTheChannelWithTheAccountAsModerator()
    {
        // The stand-in answers only a moderator of the channel asking as itself.
        var client = ChatClient("moderator", "token-1003");
        await client.JoinChannelAsync("streamer", "1001");
        Assert.False((await client.GetShieldModeStatus("token-1003")).IsActive);
        client.Disconnect();
    }

    [Fact]
    public async Task AWhisperThroughTheClientReachesTheApi()
    {
        // TwitchChatClient.Moderation's CheckModerator is the whisper send: (own id, recipient, text) to /helix/whispers.
        var client = await JoinedAsync();
        Assert.True(await client.CheckModerator("1002", "psst"));
        await Assert.ThrowsAsync<Twitch.Common.Exceptions.TwitchApiError>(() => client.CheckModerator("9999", "psst")); // the stand-in refuses an unknown recipient (400)
        Assert.False(await client.CheckModerator("1001", "psst")); // the own id: refused without a call
        client.Disconnect();
    }
}
