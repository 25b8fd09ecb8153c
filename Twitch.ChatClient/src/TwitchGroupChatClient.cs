/*
 * Sends the IRC login lines over a connected socket, choosing the sequence by whether a channel
 * name is set, then detaches the reconnect handler. Two private helpers forward page lookups to
 * parser.
 */
using System.Threading.Tasks;

public partial class TwitchGroupChatClient : IrcClientBase2
{
    protected async override void Connect()
    {
        // Nothing is sent when the socket is down.
        if (!IsSocketConnected)
        {
            return;
        }

        Log.Debug(Module.o<string>(1723869953) + username + Module.p<string>(1134416453));
        await SendRawAsync(Module.q<string>(-1080302429));
        // With a channel name, a line carrying that name goes first; the nickname lines follow
        // either way.
        if (!string.IsNullOrEmpty(ChannelName))
        {
            await SendRawAsync(Module.s<string>(5214670) + ChannelName);
            await SendRawAsync(Module.s<string>(-1949888254) + nickname);
            await SendRawAsync(Module.r<string>(287814509) + nickname + Module.p<string>(-323471455) + nickname);
        }
        else
        {
            await SendRawAsync(Module.s<string>(-1949888254) + nickname);
            await SendRawAsync(Module.p<string>(1514418228) + nickname + Module.p<string>(-323471455) + nickname);
        }

        // Runs only after every send has completed.
        Reconnecting -= OnReconnecting;
    }

    private async Task<bool> PageExistsAsync(string key, string suffix)
    {
        return await parser.ExistsAsync(key, suffix).ConfigureAwait(false);
    }

    /// <summary>
    /// Loads are keyed by fileRecord's key.
    /// </summary>
    private async Task<ItemResult> LoadPageAsync(string pageId, bool refresh)
    {
        return await parser.FetchPageAsync(pageId, fileRecord.GetKey(), refresh);
    }
}
