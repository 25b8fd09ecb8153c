using System;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;
using Xunit;

/// <summary>The game-by-name, follows and blocks, and drops jobs.</summary>
public class ApiExtrasTests
{
    [Fact]
    public async Task AGameFoundByNameIsSetOnTheChannelAndAnUnknownNameChangesNothing()
    {
        var api = ApiClientTests.Client("token-1003");
        Assert.Equal("33214", (await api.GetGameInfo("Fortnite", "1003")).Id);
        Assert.Equal("Fortnite", (string)(await api.GetChannelAsync("1003")).Data.Single()["game_name"]);
        Assert.Null(await api.GetGameInfo("No Such Game", "1003"));
        Assert.Null(await api.GetGameInfo("Minecraft", "1001")); // not the token's channel
    }

    [Fact]
    public async Task ADropsEntitlementIsFoundByIdAmongTheTokensOwnOnly()
    {
        var api = ApiClientTests.Client();
        var own = Assert.Single((await api.GetDropsEntitlement("fb78259e-fb81-4d1b-8333-34a06ffc24c0")).Datas);
        Assert.Equal("CLAIMED", (string)own["fulfillment_status"]);
        Assert.Empty((await api.GetDropsEntitlement("862750a5-265e-4ab6-9f0a-c64df3d54dd0")).Datas); // another user's
    }

    [Fact]
    public async Task FollowerAndFollowingListsCountsAndStatusComeFromTheFollowRecords()
    {
        var api = ApiClientTests.Client();
        Assert.Equal(new[] { "1002", "1003" }, (await api.GetFollowerListAsync("1001")).Select(f => f.fromId));
        Assert.Equal(new[] { "1003" }, (await api.GetFollowingListAsync(new TwitchUser { Id = "1001" })).Select(f => f.toId));
        Assert.Equal(Tuple.Create(2, 1), await api.GetFollowCountsAsync("streamer"));
        Assert.Equal(Tuple.Create(-1, -1), await api.GetFollowCountsAsync("nobody-here"));
        Assert.Equal(FollowStatus.Follows, await api.GetFollowStatusAsync("viewer"));
        Assert.Equal(FollowStatus.NotFound, await api.GetFollowStatusAsync("streamer"));
    }

    [Fact]
    public async Task AFullLastPageOfFollowersEndsThePaging()
    {
        var api = ApiClientTests.Client();
        Assert.Equal(100, (await api.GetFollowerListAsync("1099").WaitAsync(TimeSpan.FromSeconds(10))).Count);
        Assert.Equal(100, (await api.GetFollowersAsync("1099").WaitAsync(TimeSpan.FromSeconds(10))).Count());
    }

    [Fact]
    public async Task TheBlockListIsTheTokensOwnUsers()
    {
        var api = ApiClientTests.Client();
        var blocked = Assert.Single(await api.GetBlockedUsersAsync("1001"));
        Assert.Equal(("1002", "Viewer"), (blocked.UserId, blocked.DisplayName));
    }
}
