using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;

public partial class TwitchChatClient : IrcClientBase
{
    private async Task<bool> JoinChannelAsync(string channelName, string channelId)
    {
        if (isSubscribed)
            return false;

        // Set before the first await so that a second call during a join returns false at the
        // check above instead of running a parallel join.
        isSubscribed = true;
        // Handlers are removed here and added again below, so repeated joins never attach them
        // twice.
        Ready -= OnConnectionLost;
        Disconnected -= OnSocketClosed;
        pendingOperations.Clear();
        displayName = channelName;
        this.channelId = channelId;

        try
        {
            currentUser = await Credentials.GetCurrentUserAsync();
        } catch (TwitchApiUnauthorized)
        {
            Log.Debug("[" + Nickname + Module.Resolve<string>(-1671253389));
            Disconnect();
            RaiseDisconnected();
            return false;
        }

        if (currentUser != null)
        {
            if (IsRoomStateEnabled)
            {
                Log.Debug("[" + Nickname + "] " + "Successfully refreshed token");

                var tasks = new List<Task>();

                tasks.Add(Task.Run(() => LoadCheermotesAsync()));

                tasks.Add(Task.Run(() => LoadBadgesAsync()));

                tasks.AddRange(MessageHandlers.Select(s => LoadWithContext(s)));

                // Connection starts only after every preload finishes. A faulted preload makes
                // this await throw, so the connect step is skipped.
                await Task.WhenAll(tasks);
            }

            Ready += OnConnectionLost;
            Disconnected += OnSocketClosed;
            await ConnectAsync();
            // Cleared after connecting so that later joins are allowed again. The result reflects
            // the connection state at this point.
            isSubscribed = false;
            return IsConnected;
        }

        Log.Debug("[" + Nickname + "] " + "Token seems to not work, probably nothing we can do =(");
        isSubscribed = false;

        Disconnect();
        RaiseDisconnected();
        return false;
    }

    private async Task<bool> HasAccessAsync(string channelName, string token)
    {
        // Requires currentUser to be set by an earlier successful join.
        return await Credentials.CheckAccessAsync(channelName, currentUser.Id, token).ConfigureAwait(false);
    }

    private async Task RevokeAccessAsync(string token)
    {
        await Credentials.SetAccessAsync(token, false).ConfigureAwait(false);
    }

    private async Task RequestAccessAsync(string token)
    {
        await Credentials.SetAccessAsync(token, true).ConfigureAwait(false);
    }
}
