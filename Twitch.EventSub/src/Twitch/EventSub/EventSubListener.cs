/*
 * Re-sends subscriptions listed for the current session, and opens the EventSub WebSocket with a
 * new cancellation source and message channel, then starts a long-running reader on that channel.
 * A ResetException during the subscription pass ends it early without rethrowing. ConnectAsync
 * replaces the client, channel and token source on each call that gets past its _connectOnLaunch
 * check.
 */
using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Common;
using WebSocketSharp;

namespace Twitch.EventSub
{
    public partial class EventSubListener
    {
        /// <summary>
        /// Makes one pass over the session's subscriptions; a ResetException from the fetch or from
        /// any send ends the pass, so later entries in the list are not sent.
        /// </summary>
        private async Task LoadSubscriptionsAsync()
        {
            SubscriptionList subscriptionList;
            try
            {
                subscriptionList = await this._api.GetSessionAsync().ConfigureAwait(false);
            }
            catch (ResetException)
            {
                logger.Debug("Loading the subscriptions was interrupted by a reset.");
                return;
            }

            logger.Debug("(Re)subscribing to subscriptions...");

            foreach (var subscription in subscriptionList.Subscriptions)
            {
                // Only webhook-transport entries other than user.authorization.revoke are re-sent;
                // for example, an entry with a websocket transport is skipped.
                if (string.Equals(subscription.Type, "user.authorization.revoke", StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals(subscription.Transport.Method, "webhook", StringComparison.OrdinalIgnoreCase))
                    continue;

                try
                {
                    await this._api.SendSubscriptionAsync(subscription.ConditionUserId).ConfigureAwait(false);
                }
                catch (ResetException)
                {
                    logger.Debug("Could not subscribe to " + subscription.Condition + " (version " + subscription.Version + ").");
                    return;
                }
            }
        }

        public async Task<bool> ConnectAsync()
        {
            // When _connectOnLaunch is false, nothing is opened, yet true is returned as on the
            // connecting path.
            if (!this._connectOnLaunch)
            {
                logger.Debug("Attempted to reconnect from ConnectEventSub similar to a re-dial, rejected...");
                return true;
            }

            this._cancel = new CancellationTokenSource();
            // SingleReader = true commits the channel to one consumer, the reader task started
            // below.
            _channelReaderChannel = Channel.CreateUnbounded<ChannelMessage>(new UnboundedChannelOptions { SingleReader = true });

            this._client = new WebSocket(Consts.TwitchEventSubWebsocketUrl);

            this._client.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;

            // Handlers are attached before connecting, so the open event and the first messages
            // are not raised before anything is listening.
            this._client.OnOpen += this.EventSubClientOnOpen;
            this._client.OnClose += this.EventSubClientOnClose;
            this._client.OnError += this.EventSubClientOnError;
            this._client.OnMessage += this.EventSubClientOnMessage;
            // WebSocketSharp's ConnectAsync returns without waiting for the handshake, so this
            // method returns true before the socket is open.
            this._client.ConnectAsync();

            // StartNew wraps the async reader, and its task is discarded, so any failure in the
            // reader is not observed here.
            _ = Task.Factory.StartNew(this.ReadChannelAsync, TaskCreationOptions.LongRunning);
            return true;
        }
    }
}
