/*
 * Opens an event websocket and checks existing event subscriptions over the Helix API.
 * ConnectAsync makes a fresh cancellation source and message channel, wires the socket handlers,
 * starts the connect and launches RunAsync on a long-running task. RefreshSubscriptionsAsync lists
 * subscriptions and checks each one that passes its status and transport filters.
 */
#region Using Directives

using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

using WebSocketSharp;
#endregion

public partial class EventStateMachine
    {
        public async Task<bool> ConnectAsync()
        {
            if (this.IsConnected)
            {
                return true;
            }

            // A connect already in progress returns false, so callers don't start a second socket.
            if (this.IsConnecting)
            {
                return false;
            }

            this.IsConnecting = true;

            Logger.Debug(Module.r<string>(1037757987));

            this.tokenSource = new CancellationTokenSource();

            // SingleReader tells the channel that only one consumer reads from it.
            this.messageChannel = Channel.CreateUnbounded<JsonMessage>(new UnboundedChannelOptions { SingleReader = true });

            this.UserSocket = new WebSocket(Module.r<string>(732331530), Array.Empty<string>());

            this.UserSocket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;

            this.UserSocket.OnOpen += this.onOpen;

            this.UserSocket.OnClose += this.onClose;

            this.UserSocket.OnError += this.onError;

            this.UserSocket.OnMessage += this.OnMessage;

            // This call does not wait for the socket to open, so the true returned below only
            // means the attempt has started.
            this.UserSocket.ConnectAsync();

            // LongRunning gives RunAsync its own thread, and the returned task is not awaited.
            Task.Factory.StartNew<Task>(this.RunAsync, TaskCreationOptions.LongRunning);

            this.IsConnecting = false;

            return true;
        }

        #region Subscription Helper

        private async Task RefreshSubscriptionsAsync()
        {
            EventSubResponse response = null;

            try
            {
                response = await _helixInstance.GetEventSubResponseAsync().ConfigureAwait(false);
            }
            catch (TwitchApiError)
            {
                Logger.Debug(Module.q<string>(1107957919));
                // When listing fails, no subscription is checked.
                return;
            }

            Logger.Debug(Module.s<string>(1094971895));

            foreach (var data in response.Data)
            {
                // Entries with a matching status, or with a different transport method, are
                // skipped.
                if (string.Equals(data.Status, Module.p<string>(683188200), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (!string.Equals(data.Transport.Method, Module.p<string>(2434045), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                try
                {
                    await _helixInstance.CheckSubscriptionAsync(data.Id).ConfigureAwait(false);
                }
                catch (TwitchApiError)
                {
                    Logger.Debug(string.Concat(Module.p<string>(1636244017), data.Type, Module.q<string>(-744118690), data.Version, Module.p<string>(-1359074265)));
                    // The first failing check ends the loop, so later subscriptions stay
                    // unchecked.
                    return;
                }
            }
        }

        #endregion
    }
