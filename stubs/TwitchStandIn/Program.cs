// Stand-in for the hosts the back end talks to, on 127.0.0.1: Twitch's Helix and id APIs,
// its IRC chat, its EventSub websocket, and the BTTV, FFZ and 7TV emote APIs. The routes work
// on an in-memory store seeded from Data/*.json; nothing reaches the real services.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class StandIn
{
    /// <summary>Builds the stand-in on 127.0.0.1:port (0 takes a free port).</summary>
    public static WebApplication Build(int port)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        app.Urls.Add($"http://127.0.0.1:{port}");
        app.UseWebSockets();
        var store = Store.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Data"));
        HelixRoutes.Map(app, store);
        EmoteRoutes.Map(app, store);
        IrcRelay.Map(app, store);
        EventSubRoutes.Map(app, store);
        return app;
    }

    /// <summary>The address the started stand-in listens on.</summary>
    public static string Address(WebApplication app) =>
        app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

    public static void Main(string[] args)
    {
        var app = Build(args.Length > 0 ? int.Parse(args[0]) : 5080);
        app.Start();
        Console.WriteLine("Stand-in listening on " + Address(app));
        app.WaitForShutdown();
    }
}
