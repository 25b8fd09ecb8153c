using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
using Xunit;

/// <summary>Polls, predictions, clips, stream markers, teams, Guest Star and the GraphQL calls.</summary>
public class ApiContentTests
{
    private static JObject PollOptions(string title) => new JObject
    {
        ["title"] = title,
        ["choices"] = new JArray(new JObject { ["title"] = "Yes" }, new JObject { ["title"] = "No" }),
        ["duration"] = 60,
    };

    [Fact]
    public async Task APollIsReturnedUntilArchivedAndEndingSetsItsStatus()
    {
        var api = ApiClientTests.Client();
        var poll = await api.CreatePollAsync("1001", PollOptions("Next game?"));
        Assert.Equal("ACTIVE", (await api.GetPoll("1001", poll.Id)).Status);

        var ended = await api.EndPoll("1001", poll.Id, BroadcastEndState.Terminated);
        Assert.Equal("TERMINATED", ended.Status);
        Assert.Contains(await api.GetPolls("1001"), p => p.Id == poll.Id && p.Status == "TERMINATED");

        await Assert.ThrowsAsync<TwitchApiError>(() => api.EndPoll("1001", poll.Id, BroadcastEndState.Archived));
        var other = await api.CreatePollAsync("1001", PollOptions("Snack?"));
        await api.EndPoll("1001", other.Id);
        Assert.Null(await api.GetPoll("1001", other.Id));
    }

    [Fact]
    public async Task APollOnAnotherUsersChannelIsUnauthorized()
    {
        await Assert.ThrowsAsync<TwitchApiUnauthorized>(() => ApiClientTests.Client("token-1002").CreatePollAsync("1001", PollOptions("Mine?")));
    }

    [Fact]
    public async Task APredictionIsLockedThenCanceledAndAnUnknownWinnerIsRefused()
    {
        var api = ApiClientTests.Client();
        var created = await api.CreatePredictionAsync("1001", "Win or lose?", new() { "Win", "Lose" }, 120);
        var id = Guid.Parse(created.Id);
        Assert.Equal("Win or lose?", (await api.GetPrediction("1001", created.Id)).Title);
        Assert.Equal("Win or lose?", (await api.GetPredictionAsync("1001", created.Id)).Title);
        Assert.Null((await api.GetPredictionAsync("1001", Guid.NewGuid().ToString())).Id); // an unknown id gives an empty prediction

        Assert.Equal("LOCKED", (await api.EndPrediction("1001", id, PredictionEndType.Locked)).Status);
        await Assert.ThrowsAsync<TwitchApiError>(() => api.EndPrediction("1001", id, PredictionEndType.Resolved, Guid.NewGuid()));
        Assert.Equal("CANCELED", (await api.EndPrediction("1001", id, PredictionEndType.Canceled)).Status);
        await Assert.ThrowsAsync<TwitchApiError>(() => api.EndPrediction("1001", id, PredictionEndType.Locked));
    }

    [Fact]
    public async Task ClipsAreListedForTheBroadcasterAndGame()
    {
        var clips = await ApiClientTests.Client().GetTopClipsAsync("1001", "509658");
        Assert.Equal("AwkwardHelplessSalamander", Assert.Single(clips).Id);
        Assert.Equal("AwkwardHelplessSalamander", (await ApiClientTests.Client().GetClipAsync("AwkwardHelplessSalamander")).Id);
        Assert.Null((await ApiClientTests.Client().GetClipAsync("NoSuchClip")).Id); // an unknown clip gives an empty clip
        Assert.Empty(await ApiClientTests.Client().GetTopClipsAsync("1001", "1", limit: 0));
        var march = new DateTime(2024, 3, 1, 0, 0, 0, DateTimeKind.Utc);
        Assert.Single(await ApiClientTests.Client().GetTopClipsAsync("1001", "509658", march, march.AddDays(1)));
        Assert.Empty(await ApiClientTests.Client().GetTopClipsAsync("1001", "509658", march.AddDays(1), march.AddDays(2)));
        // More than one page of 100: the second page follows the first page's cursor.
        Assert.Equal(101, (await ApiClientTests.Client().GetClipsAsync("1002", 150)).Select(c => c.Id).Distinct().Count());
    }

    [Fact]
    public async Task AStreamMarkerIsAddedOnlyOnTheTokensOwnChannel()
    {
        var marker = await ApiClientTests.Client().HelixCreateStreamMarker("1001", "good moment");
        Assert.Equal("good moment", marker.Description);
        Assert.Null(await ApiClientTests.Client("token-1002").HelixCreateStreamMarker("1001", "not mine"));
    }

    [Fact]
    public async Task TheLatestStreamMarkerIsReadForTheStreamOrTheVideoGiven()
    {
        var api = ApiClientTests.Client();
        Assert.True(await api.CreateStreamMarker("1001", "just now"));
        Assert.Equal("just now", (await api.GetLatestStreamVideo("1001")).Description);
        Assert.Equal("Boss fight", (await api.GetLatestStreamVideo("1001", "50001")).Description);
        Assert.Null(await api.GetLatestStreamVideo("1002"));
    }

    [Fact]
    public async Task TeamsComeFromTheOlderApi()
    {
        var teams = await ApiClientTests.Client().GetTeams();
        Assert.Equal(new[] { "standin", "speedrunners" }, teams.Select(t => t.Name));
        var team = Assert.Single(await ApiClientTests.Client().GetTeamsAsync("streamer"));
        Assert.Equal(("standin", "http://127.0.0.1/teams/standin.png"), (team.Name, team.LogoUrl));
        Assert.Empty(await ApiClientTests.Client().GetTeamsAsync("viewer"));
    }

    [Fact]
    public async Task AnIntegrityTokenIsIssuedToASignedInClientOnly()
    {
        Assert.StartsWith("integrity-", await ApiClientTests.Client().GetClientIntegrityToken(null));
        Assert.Null(await ApiClientTests.Client("bad-token").GetClientIntegrityToken(null));
    }

    [Fact]
    public async Task AGuestStarInviteLinkRedeemsOnce()
    {
        var api = ApiClientTests.Client();
        var invite = Assert.Single(await api.GetGuestSlotInviteData("1001", "device-1", "integrity"));
        Assert.StartsWith("guest-", (await api.GetGuestToken(invite.InviteId, invite.Token)).GuestToken);
        Assert.Null(await api.GetGuestToken(invite.InviteId, invite.Token));
        Assert.Empty(await api.GetGuestSlotInviteData("1001", "device-1", "integrity"));
    }

    [Fact]
    public async Task ASessionCookieIsCurrentAndRefreshesOnlyItsOwnSession()
    {
        var api = ApiClientTests.Client();
        Assert.True(await api.VerifyFrontpageAuthCookie("cookie-1001"));
        Assert.False(await api.VerifyFrontpageAuthCookie("cookie-none"));
        Assert.True(await api.RefreshSession("cookie-1001", "session-1001"));
        Assert.False(await api.RefreshSession("cookie-1001", "session-other"));
    }
}
