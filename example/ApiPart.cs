using System;
using System.Linq;
using System.Threading.Tasks;

// The API client: pointed at the stand-in, given a client id and a token.
public static class ApiPart
{
    public static async Task<TwitchApiClient> Run(string standIn)
    {
        Environment.SetEnvironmentVariable("TWITCH_HELIX_URL", standIn + "/helix/");
        Environment.SetEnvironmentVariable("TWITCH_BADGES_URL", standIn + "/badges/");
        Environment.SetEnvironmentVariable("TWITCH_GQL_URL", standIn + "/gql");
        var api = new TwitchApiClient("standin-client");
        api.SetOauth("token-1001");
        var me = await api.GetCurrentUserAsync();
        Console.WriteLine($"[api] token belongs to {me?.Login} ({me?.Id})");
        var user = await api.GetUserByLoginAsync("viewer");
        Console.WriteLine($"[api] user 'viewer': id {user?.Id}, display name {user?.DisplayName}");
        var channel = await api.GetChannelAsync(me?.Id);
        Console.WriteLine($"[api] channel of {me?.Login}: {channel?.Data?.FirstOrDefault()?["title"]}");
        var streams = await api.GetStreamsAsync(me?.Login);
        Console.WriteLine($"[api] {me?.Login} is live: {streams?.Data?.Count > 0}");
        var games = await api.GetTopGamesAsync();
        Console.WriteLine($"[api] top games: {games.Count}, first {games.FirstOrDefault()?.Name}");
        var chatters = await api.GetChatters(me?.Id);
        Console.WriteLine($"[api] chatters of {me?.Login}: {string.Join(", ", chatters.Select(c => c.Name))}");
        Console.WriteLine($"[api] viewer follows {me?.Login}: {await api.IsFollowingAsync(user?.Id, me?.Id)}");
        Console.WriteLine($"[api] global badges: {string.Join(", ", (await api.GetBadgesAsync()).Select(b => b.Id))}");
        Console.WriteLine($"[api] cheermotes: {string.Join(", ", (await api.GetCheermotesAsync()).Select(c => c.Prefix))}");
        Console.WriteLine($"[api] emotes of sets 0, 1001001: {string.Join(", ", (await api.GetEmotesAsync(new System.Collections.Generic.List<string> { "0", "1001001" })).Select(e => e.Name))}");
        Console.WriteLine($"[api] videos of {me?.Login}: {string.Join(", ", (await api.LoadPagesAsync(new System.Collections.Generic.List<string> { "user_id=" + me?.Id })).Select(v => v.Title + " (" + v.Duration + ")"))}");
        return api;
    }
}
