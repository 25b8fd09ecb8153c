using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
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

    // Ban, timeout, unban (Twitch/ClientApi/TwitchApiClient.ChannelsAndBans.cs), moderators, VIPs, blocked terms, clear chat, rewards.

    [Fact]
    public async Task ABanShowsInTheBannedListUntilUnbanned()
    {
        var api = ApiClientTests.Client("token-1003");
        // The copy always sends its duration; Helix takes 1 to 1209600 seconds, so 0 is refused.
        Assert.False(await api.PatchItemAsync("1003", "moderator", "1002", "spam", 0));
        Assert.True(await api.PatchItemAsync("1003", "moderator", "1002", "spam", 1209600));
        Assert.True(await api.CheckBanStatusAsync("1003"));
        Assert.False(await api.PatchItemAsync("1003", "moderator", "1002", "again", 600)); // 400: already banned
        Assert.True(await api.UpdateItemAsync("1003", "moderator", "1002", null));
        Assert.False(await api.CheckBanStatusAsync("1003"));
        await Assert.ThrowsAsync<TwitchApiError>(() => api.UpdateItemAsync("1003", "moderator", "1002", null)); // not banned
        Assert.False(await api.PatchItemAsync("1003", "nobody-here", "1002", "spam", 600)); // no record for the channel: nothing sent
    }

    [Fact]
    public async Task ATimeoutLeavesTheBannedListWhenItExpires()
    {
        var api = ApiClientTests.Client("token-1003");
        Assert.True(await api.PatchItemAsync("1003", "moderator", "1001", "cool down", 1));
        Assert.True(await api.CheckBanStatusAsync("1003"));
        await Task.Delay(1500);
        Assert.False(await api.CheckBanStatusAsync("1003"));
    }

    [Fact]
    public async Task AModeratorIsAddedAndRemoved()
    {
        var api = ApiClientTests.Client("token-1003");
        Assert.True(await api.Helix_AddOrRemoveModerator("token-1003", "1003", "1002", true));
        Assert.True(await api.CheckModeratorAsync("1003", "1002"));
        Assert.False(await api.Helix_AddOrRemoveModerator("token-1003", "1003", "1002", true)); // already a moderator: 400
        Assert.True(await api.Helix_AddOrRemoveModerator("token-1003", "1003", "1002", false));
        Assert.False(await api.CheckModeratorAsync("1003", "1002"));
    }

    [Fact]
    public async Task VipsAreListed()
    {
        var vips = (await ApiClientTests.Client().GetVipsAsync("1001")).ToList();
        Assert.Equal("viewer", Assert.Single(vips).Name);
        Assert.Equal(ViewerRole.Vip, vips[0].Role);
        Assert.Empty(await ApiClientTests.Client().GetVipsAsync("1003"));
    }

    [Fact]
    public async Task BlockedTermsAreAddedAndBadOnesRefused()
    {
        var api = ApiClientTests.Client();
        Assert.True(await api.AddBlockedTermsAsync("1001", new List<string> { "spoiler", "leak" }));
        Assert.Contains("\"text\":\"leak\"", await Get("/helix/moderation/blocked_terms?broadcaster_id=1001&moderator_id=1001"));
        Assert.Equal(new[] { "badword", "spoiler", "leak" }, (await api.GetBlockedTermsAsync("token-1001")).Select(t => t.Text));
        await Assert.ThrowsAsync<TwitchApiUnauthorized>(() => api.GetBlockedTermsAsync("bad-token"));
        Assert.False(await api.AddBlockedTermsAsync("1001", null));
        await Assert.ThrowsAsync<ArgumentException>(() => api.AddBlockedTermsAsync("", new List<string> { "x" }));
        await Assert.ThrowsAsync<TwitchApiError>(() => api.AddBlockedTermsAsync("1001", new List<string> { "x" })); // 400: too short
    }

    [Fact]
    public async Task ChatIsClearedAndMessagesDeletedByModeratorsOnly()
    {
        var api = ApiClientTests.Client("token-1003");
        Assert.True(await api.SendChatMessageAsync("1003", "1003", "to be cleared"));
        Assert.True(await api.ClearChatAsync("1003", new[] { "messages" }));
        await api.DeleteChatMessageAsync("/helix/moderation/chat?broadcaster_id=1003&moderator_id=1003", "DELETE", true);
        var missing = await Assert.ThrowsAsync<TwitchApiError>(() => api.DeleteChatMessageAsync("/helix/moderation/chat?broadcaster_id=1003&moderator_id=1003&message_id=none", "DELETE", true));
        Assert.Equal(HttpStatusCode.NotFound, missing.ErrorCode);
        var denied = await Assert.ThrowsAsync<TwitchApiError>(() => ApiClientTests.Client("token-1002").ClearChatAsync("1003", new[] { "messages" }));
        Assert.Equal(HttpStatusCode.Forbidden, denied.ErrorCode);
    }

    [Fact]
    public async Task ACustomRewardIsUpdatedByItsBroadcaster()
    {
        var api = ApiClientTests.Client();
        var reward = new ApiResponse3 { Title = "Stretch", Prompt = "Stand up", Cost = 250, Enabled = true, GlobalCooldownSetting = new GlobalCooldownSetting { IsEnabled = true, GlobalCooldownSeconds = 60 } };
        var updated = await api.UpdateCustomReward(reward, "?broadcaster_id=1001&id=reward-1");
        Assert.Equal(("Stretch", 250, 60), (updated.Title, updated.Cost, updated.GlobalCooldownSetting.GlobalCooldownSeconds));
        Assert.Null(await api.UpdateCustomReward(null, "?broadcaster_id=1001&id=reward-1"));
        Assert.Equal(HttpStatusCode.NotFound, (await Assert.ThrowsAsync<TwitchApiError>(() => api.UpdateCustomReward(reward, "?broadcaster_id=1001&id=none"))).ErrorCode);
        await Assert.ThrowsAsync<TwitchApiError>(() => ApiClientTests.Client("token-1002").UpdateCustomReward(reward, "?broadcaster_id=1001&id=reward-1"));
    }

    [Fact]
    public async Task RedemptionAndVipCallsRunWithThePlaceholderPaths()
    {
        // Their only copies hide the paths (TwitchApiClient.Redemptions.cs "redemption_path_1"..., 26.5 Module.r): no route matches.
        var api = ApiClientTests.Client();
        Assert.Equal(HttpStatusCode.NotFound, (await Assert.ThrowsAsync<TwitchApiError>(() => api.MarkRedemption("1001", "reward-1", "redemption-1"))).ErrorCode);
        Assert.False(await api.AddItemAsync("1001", "1001")); // no grant in one's own channel: nothing sent
        Assert.Equal(HttpStatusCode.NotFound, (await Assert.ThrowsAsync<TwitchApiError>(() => api.AddItemAsync("1001", "1003"))).ErrorCode);
    }

    static async Task<string> Get(string path)
    {
        var http = new HttpClient();
        http.DefaultRequestHeaders.Add("Client-ID", "standin-client");
        http.DefaultRequestHeaders.Add("Authorization", "Bearer token-1001");
        return await http.GetStringAsync(StandInFixture.Address + path);
    }
}
