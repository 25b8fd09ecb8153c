/*
 * Connects the chat client by fetching session info through the parser, then opening the socket
 * with reconnect and close handlers attached. Later sends use that session's token, and the last
 * two methods set a parser flag for a target.
 */
using System.Threading.Tasks;

using Serilog;

using Twitch.ClientApi;
using Twitch.Common;

public partial class ChatClient : IrcClientBase2
{
    public async Task<bool> ConnectLoopAsync(string closeReason, string endpointValue)
    {
        // Returns false at once while another connect is in progress, so overlapping calls cannot
        // interleave.
        if (isConnecting)
        {
            return false;
        }

        isConnecting = true;
        // Detaching here before the later reattach keeps each handler subscribed at most once
        // across repeated calls.
        Reconnecting -= OnReconnecting;
        Closed -= OnConnectionClosed;
        NickName = closeReason;
        ChannelName = endpointValue;
        pendingItems.Clear();

        try
        {
            sessionInfo = await parser.GetSessionInfoAsync();
        }
        catch (SessionRequestException)
        {
            Log.Debug("<unreadable>" + username + "<unreadable>");
            // Clearing the flag before teardown lets a later call try again.
            isConnecting = false;
            Disconnect();
            HandleClosed();
            return false;
        }

        if (FileRecord.AreSameKey(sessionInfo, null))
        {
            Log.Debug("<unreadable>" + username + "<unreadable>");
            isConnecting = false;
            Disconnect();
            HandleClosed();
            return false;
        }

        Reconnecting += OnReconnecting;
        Closed += OnConnectionClosed;
        await ConnectAsync();
        isConnecting = false;
        return IsSocketConnected;
    }

    public async Task<bool> SendAsync(string sessionId, string payload)
    {
        // Relies on sessionInfo set by a successful ConnectLoopAsync.
        return await parser.SendMessageAsync(sessionId, sessionInfo.GetSessionToken(), payload).ConfigureAwait(false);
    }

    public async Task CloseAsync(string target)
    {
        await parser.SetFlagAsync(target, false).ConfigureAwait(false);
    }

    public async Task DisposeAsync(string target)
    {
        await parser.SetFlagAsync(target, true).ConfigureAwait(false);
    }
}
