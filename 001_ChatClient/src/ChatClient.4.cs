using Newtonsoft.Json;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using static Module;
using WebSocket = WebSocketSharp.WebSocket;

public partial class ChatClient : IrcClientBase2
{
    private async void OnProfileReceived(ViewerProfile cache)
    {
        var raw = cache.Notes;
        // Only the text before the first space is sent; Notes without a space are sent whole, and
        // empty Notes give an empty message.
        var message = raw.Split(' ')[0];

        // A color matching ownColor, ignoring case, marks the bot's own message, which bypasses
        // the throttle.
        if (string.Equals(cache.Color, this.ownColor, StringComparison.OrdinalIgnoreCase))
        {
            await this.SendMessageAsync(message);
        }
        else if (this.throttle != null)
        {
            var user = new FileRecord();
            user.SetKey(cache.Color);

            // The queued event carries the full Notes, not just the first word.
            this.QueueThrottledSend(new UserChannelEventArgs
            {
                User = user,
                Channel = cache.Notes
            });
        }
    }

    private async Task<bool> EntryExistsAsync(string key, string value = null)
    {
        return await this.parser.HasEntryAsync(key, value).ConfigureAwait(false);
    }

    private async Task<bool> CheckExistsAsync(string key, string value = null)
    {
        return await this.parser.ExistsAsync(key, value).ConfigureAwait(false);
    }

    private async Task LoadPageAsync(string path, string fallback)
    {
        // With no joined channel, nothing is sent or logged.
        if (this.channels.Count == 0)
        {
            return;
        }

        // Paths over 500 characters are logged and dropped, not truncated.
        if (path.Length > 500)
        {
            Log.Error(string.Format(Module.r<string>(1932473208), this.username, path.Length, path));
            return;
        }

        if (string.IsNullOrEmpty(path))
        {
            Log.Error(Module.q<string>(-1357459331) + this.username + Module.o<string>(-1780351617));
            return;
        }

        var channel = this.channels.First();
        var message = Module.p<string>(-44937086) + channel + Module.q<string>(-1317810363) + path;

        if (!string.IsNullOrEmpty(fallback))
        {
            // The fallback part goes in front of the whole command.
            message = Module.o<string>(-2065695505) + fallback + Module.p<string>(-388687518) + message;
        }

        await this.SendRawAsync(message);

        // Parsing happens only after the send completes.
        var profile = this.ParseMessage(path, fallback);

        if (profile != null)
        {
            this.AddProfile(profile);
        }
    }
}
