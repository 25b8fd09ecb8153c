using System.Threading.Tasks;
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
    public async Task AnUnknownTokenIsMappedToTwitchApiUnauthorized()
    {
        await Assert.ThrowsAsync<TwitchApiUnauthorized>(() => Client("bad-token").GetCurrentUserAsync());
    }
}
