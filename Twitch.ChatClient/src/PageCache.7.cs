/*
 * Forwards existence checks, writes and deletes to Config, and sends a line to the first joined
 * channel, then raises a channel update when ParseResponse returns a non-null result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Serilog;

public partial class PageCache : IrcClientBase
{
    async Task<bool> CheckExistsAsync(string key, string value)
    {
        return await Config.CheckExistsAsync(key, value).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns without sending when no channel is joined; a path over 500 characters, or a null or
    /// empty one, is logged and dropped.
    /// </summary>
    async Task SendChannelMessageAsync(string path)
    {
        if (_joinedChannels.Count == 0)
        {
            return;
        }

        if (path != null && path.Length > 500)
        {
            Log.Error(String.Format("", Nickname, path.Length, path));
            return;
        }

        if (String.IsNullOrEmpty(path))
        {
            Log.Error("" + Nickname + "");
            return;
        }

        // Only the first joined channel receives the line.
        var channelName = _joinedChannels.First();
        await SendLineAsync("" + channelName + "" + path);

        var result = ParseResponse(path);
        if (result != null)
        {
            RaiseChannelUpdated(result);
        }
    }

    /// <summary>
    /// Differs from WriteAsync only in passing false, with attempt fixed at 0.
    /// </summary>
    async Task ProbeAsync(string name)
    {
        await Config.WriteAsync(name, false, 0);
    }

    async Task WriteAsync(string name, int attempt)
    {
        await Config.WriteAsync(name, true, attempt);
    }

    async Task DeleteAsync(string key)
    {
        await Config.DeleteAsync(key, false).ConfigureAwait(false);
    }
}
