// Stand-in for Twitch's IRC chat over websocket (irc-ws.chat.twitch.tv): a relay at /irc that
// logs each line it receives to the console.
// It takes the login (CAP REQ, PASS oauth:<token>, NICK; the token is checked against
// Data/tokens.json), answers with the 001 welcome and GLOBALUSERSTATE, takes JOIN and PART
// (echoed to the channel, with USERSTATE and ROOMSTATE to the joiner), relays PRIVMSG with its
// tags (id, display-name, badges, color, emotes, user-id, room-id, tmi-sent-ts...) to the other
// connections in the channel, relays "/w <login> <text>" as WHISPER, and answers PING with PONG.
// POST /irc/send?channel=<name> sends the raw line in the body to every connection in that
// channel (to all connections without a channel), so USERNOTICE, CLEARCHAT and the rest can be
// tried.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class IrcRelay
{
    private sealed class Connection
    {
        public WebSocket Socket;
        public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1);
        public string Token;
        public string Nick;
        public JsonObject User;
        public readonly HashSet<string> Channels = new HashSet<string>();
        public bool LoggedIn => User != null;
        public string Login => (string)User["login"];
        public string Prefix => Login + "!" + Login + "@" + Login + ".tmi.twitch.tv";
    }

    private static readonly List<Connection> connections = new List<Connection>();

    public static void Map(WebApplication app, Store store)
    {
        app.Map("/irc", async context =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            var connection = new Connection { Socket = await context.WebSockets.AcceptWebSocketAsync() };
            lock (connections) connections.Add(connection);
            try
            {
                await ReceiveAsync(connection, store);
            }
            finally
            {
                lock (connections) connections.Remove(connection);
            }
        });

        app.MapPost("/irc/send", async (HttpRequest request) =>
        {
            var line = (await new StreamReader(request.Body).ReadToEndAsync()).Trim();
            string channel = request.Query["channel"];
            var targets = Snapshot().Where(c => c.LoggedIn && (string.IsNullOrEmpty(channel) || c.Channels.Contains(channel.TrimStart('#').ToLowerInvariant()))).ToList();
            foreach (var target in targets)
                await SendAsync(target, line);
            return Results.Ok(new { sent = targets.Count });
        });
    }

    private static List<Connection> Snapshot()
    {
        lock (connections) return connections.ToList();
    }

    private static async Task ReceiveAsync(Connection connection, Store store)
    {
        var buffer = new byte[8192];
        var text = new StringBuilder();
        while (connection.Socket.State == WebSocketState.Open)
        {
            WebSocketReceiveResult result;
            try
            {
                result = await connection.Socket.ReceiveAsync(buffer, CancellationToken.None);
            }
            catch (WebSocketException)
            {
                break;
            }
            if (result.MessageType == WebSocketMessageType.Close)
            {
                await CloseAsync(connection);
                break;
            }
            text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
            if (!result.EndOfMessage)
                continue;
            var frame = text.ToString();
            text.Clear();
            foreach (var line in frame.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                await HandleLineAsync(connection, line, store);
        }
        foreach (var channel in connection.Channels.ToList())
            await PartAsync(connection, channel);
    }

    private static async Task HandleLineAsync(Connection connection, string line, Store store)
    {
        Console.WriteLine("[irc] <- " + line);
        // Client tags (such as reply-parent-msg-id) come first, as on the real server.
        var clientTags = "";
        if (line.StartsWith("@"))
        {
            var end = line.IndexOf(' ');
            if (end < 0) return;
            clientTags = line.Substring(1, end - 1);
            line = line.Substring(end + 1);
        }
        var space = line.IndexOf(' ');
        var command = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
        var rest = space < 0 ? "" : line.Substring(space + 1);

        switch (command)
        {
            case "CAP":
                if (rest.StartsWith("REQ"))
                    await SendAsync(connection, ":tmi.twitch.tv CAP * ACK " + rest.Substring(3).Trim());
                return;
            case "PASS":
                connection.Token = rest.Trim().StartsWith("oauth:") ? rest.Trim().Substring(6) : rest.Trim();
                return;
            case "NICK":
                connection.Nick = rest.Trim().ToLowerInvariant();
                await LoginAsync(connection, store);
                return;
            case "USER":
                return;
            case "PING":
                await SendAsync(connection, ":tmi.twitch.tv PONG tmi.twitch.tv " + (rest.Length > 0 ? rest : ":tmi.twitch.tv"));
                return;
            case "PONG":
                return;
        }

        if (!connection.LoggedIn)
        {
            await SendAsync(connection, ":tmi.twitch.tv 451 * " + command + " :You have not registered");
            return;
        }

        switch (command)
        {
            case "JOIN":
                foreach (var channel in rest.Split(',', StringSplitOptions.RemoveEmptyEntries))
                    await JoinAsync(connection, channel.Trim().TrimStart('#').ToLowerInvariant(), store);
                return;
            case "PART":
                foreach (var channel in rest.Split(',', StringSplitOptions.RemoveEmptyEntries))
                    await PartAsync(connection, channel.Trim().TrimStart('#').ToLowerInvariant());
                return;
            case "PRIVMSG":
                await PrivmsgAsync(connection, rest, clientTags, store);
                return;
            default:
                await SendAsync(connection, ":tmi.twitch.tv 421 " + connection.Login + " " + command + " :Unknown command");
                return;
        }
    }

    private static async Task LoginAsync(Connection connection, Store store)
    {
        JsonObject user = null;
        lock (store.Lock)
        {
            var token = store.Where("tokens", "token", new[] { connection.Token ?? "" }).FirstOrDefault();
            if (token != null && (string)token["login"] == connection.Nick)
                user = store.Where("users", "id", new[] { (string)token["user_id"] }).FirstOrDefault();
        }
        if (user == null)
        {
            await SendAsync(connection, ":tmi.twitch.tv NOTICE * :Login authentication failed");
            await CloseAsync(connection);
            return;
        }
        connection.User = user;
        var login = connection.Login;
        foreach (var number in new[] { "001 " + login + " :Welcome, GLHF!", "002 " + login + " :Your host is tmi.twitch.tv", "003 " + login + " :This server is rather new", "004 " + login + " :-", "375 " + login + " :-", "372 " + login + " :You are in a maze of twisty passages, all alike.", "376 " + login + " :>" })
            await SendAsync(connection, ":tmi.twitch.tv " + number);
        await SendAsync(connection, "@badge-info=;badges=" + GlobalBadges(user) + ";color=" + Color(user) + ";display-name=" + (string)user["display_name"] + ";emote-sets=0;user-id=" + (string)user["id"] + ";user-type= :tmi.twitch.tv GLOBALUSERSTATE");
    }

    private static async Task JoinAsync(Connection connection, string channel, Store store)
    {
        if (!connection.Channels.Add(channel))
            return;
        var owner = Owner(channel, store);
        var echo = ":" + connection.Prefix + " JOIN #" + channel;
        foreach (var other in InChannel(channel))
            await SendAsync(other, echo);
        await SendAsync(connection, ":" + connection.Login + ".tmi.twitch.tv 353 " + connection.Login + " = #" + channel + " :" + connection.Login);
        await SendAsync(connection, ":" + connection.Login + ".tmi.twitch.tv 366 " + connection.Login + " #" + channel + " :End of /NAMES list");
        await SendAsync(connection, "@badge-info=;badges=" + Badges(connection.User, channel) + ";color=" + Color(connection.User) + ";display-name=" + (string)connection.User["display_name"] + ";emote-sets=0;mod=0;subscriber=0;user-type= :tmi.twitch.tv USERSTATE #" + channel);
        await SendAsync(connection, "@emote-only=0;followers-only=-1;r9k=0;room-id=" + (owner == null ? "" : (string)owner["id"]) + ";slow=0;subs-only=0 :tmi.twitch.tv ROOMSTATE #" + channel);
    }

    private static async Task PartAsync(Connection connection, string channel)
    {
        if (!connection.Channels.Contains(channel))
            return;
        var echo = ":" + connection.Prefix + " PART #" + channel;
        foreach (var other in InChannel(channel))
            await SendAsync(other, echo);
        connection.Channels.Remove(channel);
    }

    private static async Task PrivmsgAsync(Connection connection, string rest, string clientTags, Store store)
    {
        var colon = rest.IndexOf(" :", StringComparison.Ordinal);
        if (colon < 0) return;
        var target = rest.Substring(0, colon).Trim().TrimStart('#').ToLowerInvariant();
        var text = rest.Substring(colon + 2);
        var user = connection.User;

        // "/w <login> <text>" to any channel is a whisper.
        if (text.StartsWith("/w ") || text.StartsWith(".w "))
        {
            var parts = text.Substring(3).Split(' ', 2);
            if (parts.Length < 2) return;
            var to = parts[0].ToLowerInvariant();
            var whisper = "@badges=;color=" + Color(user) + ";display-name=" + (string)user["display_name"] + ";emotes=" + Emotes(parts[1], store) + ";message-id=1;thread-id=" + (string)user["id"] + "_" + to + ";turbo=0;user-id=" + (string)user["id"] + ";user-type= :" + connection.Prefix + " WHISPER " + to + " :" + parts[1];
            foreach (var other in Snapshot().Where(c => c.LoggedIn && c.Login == to))
                await SendAsync(other, whisper);
            return;
        }

        if (!connection.Channels.Contains(target))
            return;
        var owner = Owner(target, store);
        var tags = new List<string>
        {
            "badge-info=",
            "badges=" + Badges(user, target),
            "color=" + Color(user),
            "display-name=" + (string)user["display_name"],
            "emotes=" + Emotes(text.StartsWith("\u0001ACTION ") ? text.Substring(8).TrimEnd('\u0001') : text, store),
            "first-msg=0",
            "flags=",
            "id=" + Guid.NewGuid(),
            "mod=0",
            "room-id=" + (owner == null ? "" : (string)owner["id"]),
            "subscriber=0",
            "tmi-sent-ts=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            "turbo=0",
            "user-id=" + (string)user["id"],
            "user-type="
        };
        // Cheer words (such as cheer100) add their amounts as the bits tag.
        var bits = text.Split(' ').Select(w => System.Text.RegularExpressions.Regex.Match(w, "^[A-Za-z]+([0-9]+)$")).Where(m => m.Success && IsCheermote(m.Value.Substring(0, m.Value.Length - m.Groups[1].Value.Length), store)).Sum(m => int.Parse(m.Groups[1].Value));
        if (bits > 0)
            tags.Insert(2, "bits=" + bits);
        foreach (var tag in clientTags.Split(';', StringSplitOptions.RemoveEmptyEntries))
            tags.Add(tag);
        var line = "@" + string.Join(";", tags) + " :" + connection.Prefix + " PRIVMSG #" + target + " :" + text;
        foreach (var other in InChannel(target).Where(c => c != connection))
            await SendAsync(other, line);
    }

    private static IEnumerable<Connection> InChannel(string channel) =>
        Snapshot().Where(c => c.LoggedIn && c.Channels.Contains(channel));

    private static JsonObject Owner(string channel, Store store)
    {
        lock (store.Lock) return store.Where("users", "login", new[] { channel }).FirstOrDefault();
    }

    private static string Color(JsonObject user) => (string)user["color"] ?? "";

    private static string GlobalBadges(JsonObject user) =>
        (string)user["broadcaster_type"] == "partner" ? "partner/1" : "";

    private static string Badges(JsonObject user, string channel)
    {
        var badges = new List<string>();
        if ((string)user["login"] == channel) badges.Add("broadcaster/1");
        if ((string)user["broadcaster_type"] == "partner") badges.Add("partner/1");
        return string.Join(",", badges);
    }

    /// <summary>The emotes tag: the words of the text found by name in the emotes table, at
    /// positions counted in code points, as Twitch counts them.</summary>
    private static string Emotes(string text, Store store)
    {
        var ranges = new Dictionary<string, List<string>>();
        lock (store.Lock)
        {
            var byName = store.Table("emotes").OfType<JsonObject>().Where(e => e["name"] != null).GroupBy(e => (string)e["name"]).ToDictionary(g => g.Key, g => (string)g.First()["id"]);
            var offset = 0;
            foreach (var word in text.Split(' '))
            {
                var length = word.EnumerateRunes().Count();
                if (byName.TryGetValue(word, out var id))
                {
                    if (!ranges.ContainsKey(id)) ranges[id] = new List<string>();
                    ranges[id].Add(offset + "-" + (offset + length - 1));
                }
                offset += length + 1;
            }
        }
        return string.Join("/", ranges.Select(r => r.Key + ":" + string.Join(",", r.Value)));
    }

    private static bool IsCheermote(string prefix, Store store)
    {
        lock (store.Lock)
            return store.Table("cheermotes").OfType<JsonObject>().Any(c => string.Equals((string)c["prefix"], prefix, StringComparison.OrdinalIgnoreCase));
    }

    private static async Task SendAsync(Connection connection, string line)
    {
        await connection.SendLock.WaitAsync();
        try
        {
            if (connection.Socket.State == WebSocketState.Open)
                await connection.Socket.SendAsync(Encoding.UTF8.GetBytes(line + "\r\n"), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (WebSocketException)
        {
        }
        finally
        {
            connection.SendLock.Release();
        }
    }

    private static async Task CloseAsync(Connection connection)
    {
        try
        {
            if (connection.Socket.State == WebSocketState.Open || connection.Socket.State == WebSocketState.CloseReceived)
                await connection.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        catch (WebSocketException)
        {
        }
    }
}
