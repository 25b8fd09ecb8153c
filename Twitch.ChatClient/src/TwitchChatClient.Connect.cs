/*
 * Joins a chat channel: it resets handlers and tags, fetches the current user, optionally preloads
 * cheermotes, badges and each plugin's emote sets in parallel, then wires socket handlers and
 * connects. The isSubscribed flag blocks overlapping joins and is cleared before each later return
 * or rethrow, so a later join can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;

public partial class TwitchChatClient : TwitchChatClientBase
{
    public async Task<bool> JoinChannelAsync(string channelName, string channelId)
    {
        if (isSubscribed)
            return false;

        isSubscribed = true;
        // Removing the handlers first keeps a repeated join from attaching HandleEvent and
        // OnSocketClosed twice.
        Ready -= HandleEvent;
        Closed -= OnSocketClosed;
        Tags.Clear();
        this.channelName = channelName;
        this.channelId = channelId;

        try
        {
            // An unauthorized response is treated as a dead session, so the client disconnects and
            // returns false; other failures are rethrown.
            User = await SessionState.GetCurrentUserAsync();
        } catch (TwitchApiUnauthorized)
        {
            Log.Debug("[" + Username + Module.Resolve<string>(-1671253389));
            isSubscribed = false;
            Disconnect();
            RaiseDisconnected();
            return false;
        } catch
        {
            isSubscribed = false;
            throw;
        }

        if (User != null)
        {
            if (EmotesEnabled)
            {
                Log.Debug("[" + Username + "] " + "Successfully refreshed token");

                var tasks = new List<Task>();

                tasks.Add(Task.Run(() => LoadCheermotesAsync()));

                tasks.Add(Task.Run(() => LoadBadgesAsync()));

                tasks.AddRange(Plugins.Select(s => LoadEmoteSetsAsync(s)));

                // Connection starts only after every preload finishes. A faulted preload makes
                // this await throw, so the connect step is skipped and a later join is allowed.
                try
                {
                    await Task.WhenAll(tasks);
                }
                catch
                {
                    isSubscribed = false;
                    throw;
                }
            }

            Ready += HandleEvent;
            Closed += OnSocketClosed;
            await ConnectAsync();
            // The result is whether the socket is alive once ConnectAsync completes.
            isSubscribed = false;
            return IsSocketAlive;
        }

        // A null user without an exception ends the same way as an unauthorized one.
        Log.Debug("[" + Username + "] " + "Token seems to not work, probably nothing we can do =(");
        isSubscribed = false;

        Disconnect();
        RaiseDisconnected();
        return false;
    }

}
