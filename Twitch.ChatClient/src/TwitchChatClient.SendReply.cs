using Newtonsoft.Json;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using static Module;
using WebSocket = WebSocketSharp.WebSocket;

public partial class TwitchChatClient : TwitchChatClientBase
{
    public async Task SendMessageAsync(string path, string fallback)
    {
        // With no joined channel, nothing is sent or logged.
        if (this.Tags.Count == 0)
        {
            return;
        }

        // Paths over 500 characters are logged and dropped, not truncated.
        if (path.Length > 500)
        {
            Log.Error(string.Format(Module.r<string>(1932473208), this.Username, path.Length, path));
            return;
        }

        if (string.IsNullOrEmpty(path))
        {
            Log.Error(Module.q<string>(-1357459331) + this.Username + Module.o<string>(-1780351617));
            return;
        }

        var channel = this.Tags.First();
        var message = Module.p<string>(-44937086) + channel + Module.q<string>(-1317810363) + path;

        if (!string.IsNullOrEmpty(fallback))
        {
            // The fallback part goes in front of the whole command.
            message = Module.o<string>(-2065695505) + fallback + Module.p<string>(-388687518) + message;
        }

        await this.SendLoggedAsync(message);

        // Parsing happens only after the send completes.
        var profile = this.ParseMessage(path);

        if (profile != null)
        {
            this.HandleMessage(profile);
        }
    }
}
