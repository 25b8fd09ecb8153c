/*
 * Starts a chat session. RunSessionAsync uses isConnecting to block overlapping runs, fetches the
 * session user, optionally loads cheermotes, badges and each resolver's data in parallel, then
 * re-attaches event handlers and connects. CheckUserAsync relies on connectedUser, which
 * RunSessionAsync sets.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;

public partial class ChatIrcPubSubBot : TwitchChatClientBase
{
    /// <summary>
    /// Reports only whether Options returned a non-null response.
    /// </summary>
    private async Task<bool> FetchMessagesAsync(string channel, string login, string text)
    {
        var response = await Options.FetchMessagesAsync(channel, login, 0, text).ConfigureAwait(false);
        return response != null;
    }

    private async Task<bool> CheckUserAsync(string userId)
    {
        return await Options.CheckUserAsync(userId, connectedUser.Id).ConfigureAwait(false);
    }

    public async Task<bool> RunSessionAsync(string nickname, string token)
    {
        // A call made while another run is in progress returns false at once.
        if (isConnecting)
        {
            return false;
        }

        isConnecting = true;
        // Handlers are detached during setup and re-added before connecting, so repeated runs keep
        // one subscription each.
        Ready -= OnStopped;
        Closed -= OnSocketClosed;
        loginName = nickname;
        currentChannel = token;
        Tags.Clear();

        try
        {
            connectedUser = await Options.GetSessionAsync();
        }
        catch (TwitchApiUnauthorized)
        {
            // Each failure exit clears isConnecting so later runs are not blocked.
            isConnecting = false;
            Log.Debug("" + UserName + "");
            Shutdown();
            HandleClosed();
            return false;
        }

        if (connectedUser == null)
        {
            Log.Debug("" + UserName + "");
            isConnecting = false;
            Shutdown();
            HandleClosed();
            return false;
        }

        if (EmotesEnabled)
        {
            Log.Debug("" + UserName + "");
            var tasks = new List<Task>();
            tasks.Add(Task.Run(() => LoadCheermotesAsync()));
            tasks.Add(Task.Run(() => LoadBadgesAsync()));
            tasks.AddRange(Handlers.Select<IEmoteResolver, Task>(ProcessAsync));
            try
            {
                // If any load fails, the flag is cleared and the exception rethrown, so no
                // connection is attempted.
                await Task.WhenAll(tasks);
            }
            catch
            {
                isConnecting = false;
                throw;
            }
        }

        Ready += OnStopped;
        Closed += OnSocketClosed;
        await ConnectAsync();
        isConnecting = false;
        return IsConnected;
    }
}
