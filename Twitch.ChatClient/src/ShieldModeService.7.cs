using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Exceptions;

public partial class ShieldModeService
{
    /// <summary>
    /// Try to connect to the specified channel
    /// </summary>
    /// <param name="userName">Which user is connecting</param>
    /// <param name="channel">Which channel to connect to</param>
    /// <returns>is connected</returns>
    public async Task<Boolean> TryConnect(String userName, String channel)
    {
        // A second call made while a connect is still in progress returns false at once instead of
        // running alongside it, so the two calls never share the state below.
        if (isConnecting)
        {
            return false;
        }

        isConnecting = true;
        // The handlers are detached while connecting and attached again just before ConnectAsync,
        // so a reconnect or close during setup never reaches them, and attaching never adds them
        // twice.
        Reconnecting -= OnEventAsync;
        ConnectionClosed -= OnSocketClosed;
        this.userName = userName;
        currentChannel = channel;
        cache.Clear();

        try
        {
            currentUser = await Credentials.FetchChannel();
        }
        catch (TwitchApiUnauthorized)
        {
            Log.Debug($"Unauthorized at ChatClient::Connect => #{channelDisplayName}");
            // The flag is cleared before returning, so later calls to TryConnect are not locked
            // out.
            isConnecting = false;
            Disconnect();
            OnDisconnected();

            return false;
        }
        catch
        {
            isConnecting = false;
            throw;
        }

        if (currentUser == null)
        {
            Log.Debug("" + channelDisplayName + "");
            isConnecting = false;
            Disconnect();
            OnDisconnected();

            return false;
        }

        if (CheermotesEnabled)
        {
            Log.Debug("" + channelDisplayName + "");

            // The emote, badge and parser loads run together and must all finish before the socket
            // connects. A failed load, fetch or connect clears the flag, so a later call may try
            // again.
            var tasks = new List<Task>();
            tasks.Add(Task.Run(InitializeAsync));
            tasks.Add(Task.Run(LoadBadgesAsync));
            tasks.AddRange(messageParsers.Select(parser => StartLoadAsync(parser)));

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

        Reconnecting += OnEventAsync;
        ConnectionClosed += OnSocketClosed;

        try
        {
            await ConnectAsync();
        }
        catch
        {
            isConnecting = false;
            throw;
        }

        isConnecting = false;

        // The result is IsConnected after ConnectAsync, not a fixed true.
        return IsConnected;
    }

    public async Task<Boolean> SendWhisperAsync(String channelName, String token)
    {
        return await Credentials.CheckUserAsync(channelName, currentUser.Id, token).ConfigureAwait(false);
    }

    public async Task JoinChannelAsync(String channelName)
    {
        await Credentials.CheckChannelAsync(channelName, false).ConfigureAwait(false);
    }
}
