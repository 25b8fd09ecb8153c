/*
 * Runs connection setup for a chat client. ConnectAsync uses IsListening as a reentry guard,
 * fetches the current envelope, optionally awaits worker, receive and send tasks, then attaches
 * event handlers and starts, while the two helpers forward to Options.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;

public partial class PageCache : IrcClientBase
{
    public async Task<bool> TryStartConnectAsync(string host, string path, string key)
    {
        var result = await Options.StartConnectAsync(host, path, 0, key).ConfigureAwait(false);
        // Succeeds whenever StartConnectAsync returns any non-null result.
        return !(result is null);
    }

    public async Task<bool> SendHandshakeAsync(string endpoint)
    {
        return await Options.SendHandshakeAsync(endpoint, CurrentEnvelope.Serialize()).ConfigureAwait(false);
    }

    public async Task<bool> ConnectAsync(string url, string name)
    {
        if (IsListening)
            return false;

        IsListening = true;
        // Detaching first keeps the handlers from being attached twice when they are re-added
        // before StartAsync.
        Started -= HandleOpened;
        Closed2 -= OnSocketClosed;
        serverUrl = url;
        pendingName = name;
        Handlers.Clear();

        try
        {
            CurrentEnvelope = await Options.FetchResponseAsync();
        }
        catch (ConnectionException)
        {
            Log.Debug(Module.q<string>(486556609) + Username + Module.s<string>(1573114956));
            IsListening = false;
            CloseConnection();
            OnDisconnected();
            return false;
        }

        // A null envelope fails the same way as a ConnectionException: reset the guard, close,
        // notify, return false.
        if (Envelope.IsSameReference(CurrentEnvelope, null))
        {
            Log.Debug(Module.q<string>(486556609) + Username + Module.r<string>(-1199963891));
            IsListening = false;
            CloseConnection();
            OnDisconnected();
            return false;
        }

        if (AutoReconnect)
        {
            Log.Debug(Module.p<string>(570597578) + Username + Module.s<string>(-66264785));
            var tasks = new List<Task>();
            tasks.AddRange(Handlers2.Select(RunWorker));
            tasks.Add(Task.Run(RunReceiveLoop));
            tasks.Add(Task.Run(RunSendLoop));
            // Subscription and start wait until every worker and both loops finish.
            await Task.WhenAll(tasks);
        }

        Started += HandleOpened;
        Closed2 += OnSocketClosed;
        await StartAsync();

        IsListening = false;
        // Returns IsConnected2 as it stands after StartAsync.
        return IsConnected2;
    }
}
