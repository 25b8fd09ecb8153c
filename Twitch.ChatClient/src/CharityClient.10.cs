using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;

public partial class CharityClient : IrcClientBase
{
    #region Connecting/disconnecting

    /// <summary>
    /// Returns <see langword="false"/> if a connection attempt is already running.
    /// <para/>
    /// Otherwise, stores the names, loads the signed-in user and connects to the chat server.
    /// </summary>
    public async Task<bool> ConnectAsync(string username, string channel)
    {
        if (isConnecting)
            return false;

        isConnecting = true;
        // Detach before re-attaching below so repeated connects never leave duplicate handlers for
        // the loop or the close callback.
        LoggedIn -= RunMessageLoop;
        Closed2 -= OnSocketClosed;

        displayName = username;
        channelName = channel;
        // Subscriptions from any earlier session are dropped before the new one starts.
        subscriptions.Clear();

        try
        {
            currentUser = await ConnectionOptions.GetAuthenticatedUserAsync();
        }
        catch (TwitchApiUnauthorized)
        {
            Log.Debug("Chat client " + UserName + ": the request was not authorized.");
            // Like the null-user path, this path resets isConnecting, so later calls can connect again.
            isConnecting = false;
            CloseSocket();
            HandleDisconnect();
            return false;
        }

        if (currentUser == null)
        {
            Log.Debug("Chat client " + UserName + ": no user information was returned.");
            isConnecting = false;
            CloseSocket();
            HandleDisconnect();
            return false;
        }

        if (ParseMessages)
        {
            Log.Debug("Chat client " + UserName + ": starting background tasks.");
            var tasks = new List<Task>();
            tasks.Add(Task.Run(() => LoadCharityAsync()));
            tasks.Add(Task.Run(() => RunKeepAliveAsync()));
            tasks.AddRange(Extensions.Select(LoadEmotesAsync));
            // Every loader must finish before the socket connects; a loader that throws ends this
            // call after isConnecting is cleared.
            try
            {
                await Task.WhenAll(tasks);
            }
            catch
            {
                isConnecting = false;
                throw;
            }
        }

        // Handlers are attached only after the user is known, so the message loop cannot start for
        // a failed login.
        LoggedIn += RunMessageLoop;
        Closed2 += OnSocketClosed;

        await ConnectAsync();
        isConnecting = false;
        // Reports the socket state after the attempt rather than whether the handshake succeeded.
        return IsSocketConnected;
    }

    #endregion Connecting/disconnecting

    #region Channels

    public async Task<bool> JoinChannelAsync(string channel, string argument)
    {
        // Requires a completed connect, because currentUser is null until then.
        return await ConnectionOptions.TryJoinChannelAsync(channel, currentUser.Id, argument).ConfigureAwait(false);
    }

    public async Task LeaveChannelAsync(string channel)
    {
        await ConnectionOptions.TryLeaveChannelAsync(channel, false).ConfigureAwait(false);
    }

    #endregion Channels
}
