using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Xunit;

/// <summary>Part 2 of the API client: moderation, shield mode, chat settings, chat, raids and charity.</summary>
public class ApiModerationTests
{
    [Fact]
    public async Task ShieldModeReadsBackAsLastSetByAModerator()
    {
        var mod = ApiClientTests.Client("token-1003");
        Assert.True((await mod.UpdateShieldModeAsync("1001", "1003", true)).IsActive);
        Assert.True(await mod.IsShieldModeActiveAsync("1001", "1003"));
        Assert.False((await mod.UpdateShieldModeAsync("1001", "1003", false)).IsActive);
        Assert.False((await mod.GetShieldModeStatusAsync("1001", "1003")).IsActive);
        // A viewer is no moderator: the 403 reply gives no status.
        Assert.Null(await ApiClientTests.Client("token-1002").GetShieldModeStatusAsync("1001", "1002"));
    }

    [Fact]
    public async Task AChatSettingIsSwitchedOn()
    {
        Assert.True(await ApiClientTests.Client().SetChatSettingAsync("1001", "emote_mode"));
        var http = new HttpClient();
        http.DefaultRequestHeaders.Add("Client-ID", "standin-client");
        http.DefaultRequestHeaders.Add("Authorization", "Bearer token-1001");
        var settings = await http.GetStringAsync(StandInFixture.Address + "/helix/chat/settings?broadcaster_id=1001");
        Assert.Contains("\"emote_mode\":true", settings);
    }

    [Fact]
    public async Task AnAnnouncementIsSentAndMissingArgumentsThrow()
    {
        var api = ApiClientTests.Client();
        Assert.True(await api.SendChatAnnouncementAsync("1001", "Welcome!", "blue"));
        await Assert.ThrowsAsync<ArgumentException>(() => api.SendChatAnnouncementAsync("1001", null, "blue"));
        Assert.False(await ApiClientTests.Client("bad-token").SendChatAnnouncementAsync("1001", "Welcome!", "blue"));
    }

    [Fact]
    public async Task ChatMessagesAndWhispersAreSent()
    {
        var api = ApiClientTests.Client();
        Assert.True(await api.SendChatMessageAsync("1001", "1001", "hello chat"));
        Assert.True(await api.SendWhisperAsync("1001", "1002", "psst"));
    }

    [Fact]
    public async Task ChatErrorsMapToTheirExceptions()
    {
        await Assert.ThrowsAsync<TwitchApiUnauthorized>(() => ApiClientTests.Client("bad-token").SendChatMessageAsync("1001", "1001", "hi"));
        var error = await Assert.ThrowsAsync<TwitchApiError>(() => ApiClientTests.Client().SendChatMessageAsync("1001", "1001", ""));
        Assert.Equal(HttpStatusCode.BadRequest, error.ErrorCode);
    }

    [Fact]
    public async Task ARaidStartsOnceUntilCancelled()
    {
        var api = ApiClientTests.Client("token-1002");
        Assert.NotNull(await api.StartRaidAsync("1001", "token-1002"));
        Assert.Null(await api.StartRaidAsync("1003", "token-1002")); // 409: already raiding
        await api.CancelRaidAsync("1002", "token-1002");
        Assert.NotNull(await api.StartRaidAsync("1003", "token-1002"));
        await api.CancelRaidAsync("1002", "token-1002");
        await Assert.ThrowsAsync<ArgumentException>(() => api.StartRaidAsync(null, "token-1002"));
    }

    [Fact]
    public async Task TheCharityCampaignIsRead()
    {
        var api = ApiClientTests.Client();
        Assert.Equal("Example Trust", (await api.GetCharityAsync("1001")).CharityName);
        Assert.Null(await api.GetCharityAsync("1002"));
    }

    [Fact]
    public async Task ModeratorsAndBansAreChecked()
    {
        var api = ApiClientTests.Client();
        Assert.True(await api.CheckModeratorAsync("1001", "1003"));
        Assert.False(await api.CheckModeratorAsync("1001", "1002"));
        Assert.True(await api.CheckBanStatusAsync("1001"));
        Assert.False(await api.CheckBanStatusAsync("1002"));
    }
}
