/*
 * Connects the chat client for a login once the current user is confirmed through Context, then
 * forwards chat messages and named requests through that same Context. A successful connect stores
 * the user whose Id later messages send as.
 */
using System;

using System.Collections.Concurrent;



using System.Net.WebSockets;



using System.Threading.Channels;

using System.Threading.Tasks;



using Newtonsoft.Json;

using Newtonsoft.Json.Linq;



using Serilog;



using Twitch.Common.Enums;

using Twitch.Common.Exceptions;

using Twitch.Common.Models;

using Twitch.ClientApi;

public partial class ShieldModeService : ChatClientBase
{
    public async Task<bool> ConnectAsync(string loginName, string accessToken)
    {
        // A second call made while a connect is still pending returns false at once.
        if (_isConnecting)
        {
            return false;
        }

        _isConnecting = true;

        // Detaching the handlers first, then attaching them again after the user check, keeps
        // repeated connects from subscribing them twice.
        Ready -= OnSessionChanged;
        Closed -= OnClosed;

        userName = loginName;
        channelName = accessToken;
        _cachedItems.Clear();

        try
        {
            // Either an unauthorized error or a null user closes the connection, raises the
            // disconnect, clears the flag and returns false.
            _user = await Context.GetCurrentUserAsync();
        }
        catch (TwitchApiUnauthorized)
        {
            Log.Debug("" + _targetName + "");
            CloseConnection();
            OnDisconnected();
            _isConnecting = false;
            return false;
        }

        if (_user == null)
        {
            Log.Debug("" + _targetName + "");
            CloseConnection();
            OnDisconnected();
            _isConnecting = false;
            return false;
        }

        Ready += OnSessionChanged;
        Closed += OnClosed;

        await ConnectAsync();

        _isConnecting = false;
        return IsConnected;
    }

    public async Task<bool> SendMessageAsync(string broadcasterId, string message)
    {
        // Needs _user from an earlier successful connect.
        return await Context.SendChatMessageAsync(broadcasterId, _user.Id, message).ConfigureAwait(false);
    }

    public async Task QueryAsync(string queryName)
    {
        await Context.SendRequestAsync(queryName, false).ConfigureAwait(false);
    }

    public async Task RequestAsync(string requestName)
    {
        // Differs from QueryAsync only by passing true.
        await Context.SendRequestAsync(requestName, true).ConfigureAwait(false);
    }
}
