using System;
using System.Threading.Tasks;

// The API client: pointed at the stand-in, given a client id and a token.
public static class ApiPart
{
    public static async Task<TwitchApiClient> Run(string standIn)
    {
        Environment.SetEnvironmentVariable("TWITCH_HELIX_URL", standIn + "/helix/");
        var api = new TwitchApiClient("standin-client");
        api.SetOauth("token-1001");
        var me = await api.GetCurrentUserAsync();
        Console.WriteLine($"[api] token belongs to {me?.Login} ({me?.Id})");
        var user = await api.GetUserByLoginAsync("viewer");
        Console.WriteLine($"[api] user 'viewer': id {user?.Id}, display name {user?.DisplayName}");
        return api;
    }
}
