/*
 * Opens a WebSocket connection and starts a long-running loop that takes queued messages from a
 * single-reader channel and passes each one to RunStateMachine. Subscribe replaces the stored
 * subscription list and sends one API request per entry, all with the same session id. On known
 * API errors it calls ReAuthenticate and returns false; if every request succeeds it calls
 * OnSubscriptionsCompleted. The IsRunning, IsConnecting and IsListening flags reject calls made
 * while a run is already active or in progress.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Exceptions;
using WebSocketSharp;

public partial class AsyncStateHolder
{
    public async Task<bool> Connect()
    {
        // An active connection counts as success, while a connect already in progress returns
        // false.
        if (IsRunning)
        {
            return true;
        }

        if (IsConnecting)
        {
            return false;
        }

        IsConnecting = true;
        Logger.Debug($"[Connect] Already connected exiting");

        // Each connection gets a new token source and message channel.
        Cancellation = new CancellationTokenSource();

        // SingleReader matches the single receive loop started below, and an unbounded channel
        // means writes never wait.
        messageChannel = Channel.CreateUnbounded<ChannelMessage>(new UnboundedChannelOptions { SingleReader = true });

        _webSocket = new WebSocket(_twitchUrl);
        _webSocket.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;


        _webSocket.OnOpen += OnSocketOpen;
        
        _webSocket.OnClose += OnSocketClose;
        _webSocket.OnError += OnSocketError;

        _webSocket.OnMessage += OnMessageReceived;
        // ConnectAsync returns before the handshake finishes, so the handlers must be attached
        // before this call.
        _webSocket.ConnectAsync();
        
        // The loop runs on a dedicated thread, so Connect can return without waiting for the
        // socket to open.
        _ = Task.Factory.StartNew(StartReceiveLoopAsync, TaskCreationOptions.LongRunning);

        IsConnecting = false;
        
        return true;
    }
    
    private async Task StartReceiveLoopAsync()
    {
        // WaitToReadAsync returns false only after the channel is completed and empty, which ends
        // the loop.
        while (await messageChannel.Reader.WaitToReadAsync())
        {
            while (messageChannel.Reader.TryRead(out var message))
            {
                // Each failing message is logged so that one bad message does not stop the loop.
                try
                {
                    RunStateMachine(message);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "[ReceiveLoop] Failed to handle message.");
                }
            }
        }
    }

    public async Task<bool> Subscribe(List<MessageBase> Subscriptions)
    {
        if (IsListening)
        {
            Log.Warning("[Subscribe] Subscription already in progress.");
            return false;
        }

        IsListening = true;

        this.Subscriptions.Clear();
        this.Subscriptions.AddRange(Subscriptions);

        // The session id is read once, so every request uses the same session.
        var sessionId = Session.Id;

        Logger.Debug($"[Subscribe] {Subscriptions.Count} subscriptions.");

        foreach (var currentSubscription in this.Subscriptions)
        {
            try
            {
                // Requests are sent one at a time, and the first failure stops the rest.
                await Api2.SendRequestAsync(currentSubscription.Kind, currentSubscription.Label, currentSubscription.Values, sessionId);
            }
            catch (TwitchApiUnauthorized)
            {
                Logger.Debug($"[Subscribe] Unauthorized handle re-authorization for {currentSubscription.Kind} {currentSubscription.Label}.");

                // The flag is cleared so a later Subscribe call is not rejected by the guard
                // above.
                IsListening = false;
                ReAuthenticate();
                return false;
            }
            catch (TwitchApiError)
            {
                Logger.Debug($"[Subscribe] Error for {currentSubscription.Kind} {currentSubscription.Label}.");

                IsListening = false;
                ReAuthenticate();
                return false;
            }
            catch (RateLimitExceededException)
            {
                Logger.Debug($"[Subscribe] rate limit exceeded for {currentSubscription.Kind} {currentSubscription.Label} handle re-authorization.");
            
                IsListening = false;
                ReAuthenticate();
                return false;
            }
            catch (TwitchApiServerError)
            {
                Logger.Debug($"[Subscribe] server error for {currentSubscription.Kind} {currentSubscription.Label}.");

                IsListening = false;
                ReAuthenticate();
                return false;
            }
            catch
            {
                // Any other exception is rethrown after the flag is cleared.
                IsListening = false;
                throw;
            }
        }

        IsListening = false;
        OnSubscriptionsCompleted();

        return true;
    }
}
