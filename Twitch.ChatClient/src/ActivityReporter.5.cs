/*
 * Connects a chat client to a channel. A flag rejects overlapping connects, the logged-in user is
 * fetched, and badges, emotes and plugin setup then load together before the socket opens. A
 * missing or unauthorized login aborts with a disconnect. RegisterAsync joins a channel using the
 * stored user id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Serilog;

using Twitch.Common.Exceptions;

public partial class ActivityReporter : TwitchChatClientBase
{
    public async Task<bool> ConnectAsync(string channelName, string accessToken)
    {
        // A second call made while a connect is already running returns false instead of running
        // alongside it.
        if (isConnecting)
        {
            return false;
        }

        isConnecting = true;
        // The handlers are removed here and added again later, so repeated connects never
        // subscribe them twice.
        Ready -= OnPollElapsed;
        Closed -= OnSocketClosed;

        this.accessToken = accessToken;
        currentChannel = channelName;
        cachedEntries.Clear();

        try
        {
            loggedInUser = await Transport.GetLoginAsync();
        }
        catch (TwitchApiUnauthorized)
        {
            Log.Debug(Module.q<string>(-157751078) + Username + Module.q<string>(-1377797776));
            isConnecting = false;
            Disconnect();
            OnDisconnected();
            return false;
        }

        if (loggedInUser != null)
        {
            Log.Debug(Module.p<string>(1351125572) + Username + Module.q<string>(1936171391));
            List<Task> tasks = new List<Task>();
            tasks.Add(Task.Run(() => LoadBadgesAsync()));
            tasks.Add(Task.Run(() => SyncEmotesAsync()));
            tasks.AddRange(Plugins.Select<IChatClient, Task>(InitializePluginAsync));
            await Task.WhenAll(tasks);
        }
        else if (ParseEmotes)
        {
            Log.Debug(Module.s<string>(-147120945) + Username + Module.q<string>(898964962));
            isConnecting = false;
            Disconnect();
            OnDisconnected();
            return false;
        }

        Ready += OnPollElapsed;
        Closed += OnSocketClosed;

        await OpenConnectionAsync();
        isConnecting = false;
        return IsConnected;
    }

    /// <summary>
    /// This reads loggedInUser.Id, so a ConnectAsync that set the user must come first.
    /// </summary>
    public async Task<bool> RegisterAsync(string channel, string token)
        => await Transport.JoinAsync(channel, loggedInUser.Id, token).ConfigureAwait(false);

    public async Task DisconnectAsync(string username)
        => await Transport.ConnectAsync(username, false).ConfigureAwait(false);
}
