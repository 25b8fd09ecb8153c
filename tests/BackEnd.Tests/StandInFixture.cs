using System;
using Microsoft.AspNetCore.Builder;

/// <summary>
/// Starts the stand-in once for the test run, on a free port of 127.0.0.1, and points each
/// host setting at it before any test creates a client.
/// </summary>
public static class StandInFixture
{
    private static readonly Lazy<string> address = new Lazy<string>(() =>
    {
        var app = StandIn.Build(0);
        app.StartAsync().GetAwaiter().GetResult();
        var url = StandIn.Address(app);
        Environment.SetEnvironmentVariable("TWITCH_HELIX_URL", url + "/helix/");
        Environment.SetEnvironmentVariable("TWITCH_BADGES_URL", url + "/badges/");
        Environment.SetEnvironmentVariable("TWITCH_GQL_URL", url + "/gql");
        Environment.SetEnvironmentVariable("TWITCH_PASSPORT_URL", url + "/passport/");
        Environment.SetEnvironmentVariable("TWITCH_IRC_URL", url.Replace("http://", "ws://") + "/irc");
        Environment.SetEnvironmentVariable("TWITCH_EVENTSUB_URL", url.Replace("http://", "ws://") + "/ws");
        Environment.SetEnvironmentVariable("BTTV_API_URL", url + "/bttv/");
        Environment.SetEnvironmentVariable("FFZ_API_URL", url + "/ffz/");
        Environment.SetEnvironmentVariable("SEVENTV_API_URL", url + "/7tv/");
        return url;
    });

    /// <summary>The stand-in's address, such as http://127.0.0.1:PORT.</summary>
    public static string Address => address.Value;
}
