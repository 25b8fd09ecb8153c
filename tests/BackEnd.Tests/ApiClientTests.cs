using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Exceptions;
using Xunit;

public class ApiClientTests
{
    internal static TwitchApiClient Client(string token = "token-1001")
    {
        _ = StandInFixture.Address;
        var api = new TwitchApiClient("standin-client");
        api.SetOauth(token);
        return api;
    }

    [Fact]
    public async Task UserLookUpByLoginReturnsTheStoredUserAndNullForAnUnknownLogin()
    {
        var api = Client();
        var user = await api.GetUserByLoginAsync("viewer");
        Assert.Equal("1002", user.Id);
        Assert.Equal("Viewer", user.DisplayName);
        Assert.Null(await api.GetUserByLoginAsync("nobody-here"));
    }

    [Fact]
    public async Task AUserIsFoundByIdAndAnUnknownLoginIsNullAfterOneLookUpEachWay()
    {
        var api = Client();
        Assert.Equal("Viewer", (await api.GetItemAsync("1002", null)).DisplayName);
        Assert.Null(await api.FetchItemAsync("nobody-here", null).WaitAsync(System.TimeSpan.FromSeconds(10)));
        Assert.True(await api.CheckExists("viewer"));
        Assert.False(await api.CheckExists("nobody-here"));
    }

    [Fact]
    public async Task AnUnknownTokenIsMappedToTwitchApiUnauthorized()
    {
        await Assert.ThrowsAsync<TwitchApiUnauthorized>(() => Client("bad-token").GetCurrentUserAsync());
    }

    [Fact]
    public async Task TopGamesFollowThePageCursorUntilItRunsOut()
    {
        // 105 games: a page of 100, then one of 5 reached through pagination.cursor.
        var games = await Client().GetTopGamesAsync();
        Assert.Equal(105, games.Count);
        Assert.Equal("Just Chatting", games[0].Name);
        Assert.Equal("Game 105", games[104].Name);
    }

    [Fact]
    public async Task CollectedItemsKeepTheLastPageThatHasNoCursor()
    {
        Assert.Equal(105, (await Client().CollectItems<Newtonsoft.Json.Linq.JObject>("games/top?first=20")).Count);
    }

    [Fact]
    public async Task ARateLimitedPageIsAskedAgainAfterTheBackOff()
    {
        // token-limited earns one request point a second: the second page gets 429 until the
        // waits (500 ms, then 1000 ms) have earned the point back.
        var watch = System.Diagnostics.Stopwatch.StartNew();
        var games = await Client("token-limited").GetTopGamesAsync();
        Assert.Equal(105, games.Count);
        Assert.True(watch.ElapsedMilliseconds >= 1000);
    }

    [Fact]
    public async Task ChattersOfAChannelComeBackAsViewersAndInGroups()
    {
        var chatters = (await Client().GetChatters("1001")).ToList();
        Assert.Equal(new[] { "streamer", "viewer", "moderator" }, chatters.Select(c => c.Name));
        Assert.All(chatters, c => Assert.Equal(ViewerRole.Viewer, c.Role));
        var grouped = await Client().GetGroupedUsersAsync("1001");
        Assert.Equal(new[] { "1001", "1002", "1003" }, grouped.Select(u => u.Id).OrderBy(i => i));
    }

    [Fact]
    public async Task ChannelInfoSetByItsOwnerIsWhatTheNextReadReturns()
    {
        var api = Client("token-1002");
        Assert.True(await api.SetChannelInfoAsync("1002", "Now playing", "27471"));
        var channel = (await api.GetChannelAsync("1002")).Data.Single();
        Assert.Equal("Now playing", (string)channel["title"]);
        Assert.Equal("Minecraft", (string)channel["game_name"]);
        Assert.False(await api.SetChannelInfoAsync("1002", "x", "no-such-game"));
        Assert.False(await api.SetChannelInfoAsync("1001", "not mine", "27471"));
    }

    [Fact]
    public async Task StreamsListOnlyLiveChannels()
    {
        var api = Client();
        var live = (await api.GetStreamsAsync("streamer")).Data.Single();
        Assert.Equal("live", (string)live["type"]);
        Assert.Empty((await api.GetStreamsAsync("viewer")).Data);
    }

    [Fact]
    public async Task FollowingIsTrueOnlyForAStoredFollow()
    {
        var api = Client();
        Assert.True(await api.IsFollowingAsync("1002", "1001"));
        Assert.False(await api.IsFollowingAsync("1001", "1002"));
    }

    [Fact]
    public async Task EmotesAreLookedUpByEmoteSet()
    {
        var api = Client();
        var emotes = await api.GetEmotesAsync(new System.Collections.Generic.List<string> { "0", "1001001", "no-such-set" });
        Assert.Equal(new[] { "Kappa", "PogChamp", "streamerHype" }, emotes.Select(e => e.Name));
        var set = await api.GetEmoteSetAsync(new System.Collections.Generic.List<string> { "0" });
        Assert.Equal(new[] { "25", "88" }, set.Select(e => e.Id));
    }

    [Fact]
    public async Task BadgesComeFromTheBadgesHostWithTheirVersions()
    {
        var api = Client();
        var global = await api.GetBadgesAsync();
        Assert.Equal(new[] { "broadcaster", "moderator", "subscriber" }, global.Select(b => b.Id));
        Assert.Equal(new[] { "0", "3" }, global[2].Versions.Select(v => v.Id));
        var channel = (await api.GetChannelBadgesAsync("1001")).Single();
        Assert.Equal(new[] { "0", "6" }, channel.Versions.Select(v => v.Id));
        Assert.Empty(await api.GetChannelBadgesAsync("9999"));
    }

    [Fact]
    public async Task VideosAreListedByTheQueryKeysGiven()
    {
        var api = Client();
        Assert.Equal(new[] { "3h2m1s", "5m0s" }, (await api.LoadPagesAsync(new System.Collections.Generic.List<string> { "user_id=1001" })).Select(v => v.Duration));
        Assert.Single(await api.LoadPagesAsync(new System.Collections.Generic.List<string> { "&id=50002" }));
        Assert.Empty(await api.LoadPagesAsync(new System.Collections.Generic.List<string> { "user_id=9999" }));
    }

    [Fact]
    public async Task CheermotesAreTheGlobalOnesWithTheirTiers()
    {
        var cheermotes = await Client().GetCheermotesAsync();
        Assert.Equal(new[] { "Cheer", "PogChamp" }, cheermotes.Select(c => c.Prefix));
        Assert.Equal(2, cheermotes[0].Tiers.Count);
    }

    [Fact]
    public async Task ModeratorsOfAChannelComeBackWithTheModeratorRole()
    {
        var mods = (await Client().GetModeratorsAsync("1001")).ToList();
        Assert.Equal("moderator", mods.Single().Name);
        Assert.Equal(ViewerRole.Moderator, mods[0].Role);
        Assert.Empty(await Client().GetModeratorsAsync("1002"));
    }

    [Fact]
    public async Task ChannelSearchReturnsTheFirstHitOrNullWhenNothingMatches()
    {
        var hit = await Client().GetStreamInfoAsync("stream");
        Assert.Equal(("1001", "streamer", true), (hit.Id, hit.BroadcasterLogin, hit.IsLive));
        // A channel that is not live is sent with an empty started_at.
        Assert.Null((await Client().GetStreamInfoAsync("viewer")).StartedAt);
        Assert.Null(await Client().GetStreamInfoAsync("no-such-channel"));
    }

    [Fact]
    public async Task UserAndFollowRecordsCarryTheirFields()
    {
        var api = Client();
        var user = await api.GetChannelIdAsync("streamer");
        Assert.Equal(("1001", "streamer", "partner"), (user.Id, user.Login, user.BroadcasterType));
        var followers = await api.GetFollowers("token-1001", "1001", "standin-client");
        Assert.Equal(new[] { "1002", "1003" }, followers.Select(f => f.fromId));
        Assert.Equal(42, (await api.GetStreamAsync("streamer")).ViewerCount);
    }
}
