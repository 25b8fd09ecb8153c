/*
 * Subscribes to a prepared set of subscription definitions and drains a queue of incoming events.
 * SubscribeToPreparedAsync replaces preparedList with the given definitions. It subscribes each
 * one through helix under the current session id, in order. If a SubscriptionException or
 * ResetException occurs, it closes the web socket and returns early without raising OnSubscribed.
 * EventReaderAsync runs as a loop that passes each queued message to WriteReport until the channel
 * is completed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System.Collections.Concurrent;
using Channel = System.Threading.Channels.Channel;
using Twitch.Common;
using System.Diagnostics;
using Twitch.ClientApi;
using WebSocketSharp;
using System.Runtime.CompilerServices;
using Twitch.EventSub.Models;
using static System.Net.WebRequestMethods;
using System.Runtime.Remoting.Messaging;

public partial class EventSubListener
{
    private async Task SubscribeToPreparedAsync(List<SubscriptionDefinition> subscriptions)
    {
        preparedList.Clear();
        preparedList.AddRange(subscriptions);

        // The session id is read once, so every subscription in this pass is registered against
        // the same session.
        string session_id = this.settings.SessionId;
        logger.Debug($"SubscribeToPreparedAsync preparedCount={subscriptions.Count}");

        foreach (var subscription in preparedList)
        {
            try
            {
                await this.helix.SubscribeAsync(subscription.Type, subscription.Version,
                    subscription.Condition, session_id);
            }
            catch (SubscriptionException)
            {
                // Either failure ends the whole pass, so the remaining definitions are not
                // attempted.
                logger.Debug($"Exception during subscribe {subscription.Type} version {subscription.Version}");
                CloseWebSocket();
                return;
            }
            catch (ResetException)
            {
                logger.Debug($"Reset during subscribe {subscription.Type} version {subscription.Version}");
                CloseWebSocket();
                return;
            }
        }

        // Reached only when every SubscribeAsync call finished without either handled exception.
        OnSubscribed();
    }

    private async Task EventReaderAsync()
    {
        // WaitToReadAsync yields false only after the writer completes and the queue is empty,
        // which ends the reader. TryRead can still return false, in which case the loop simply
        // waits again.
        while (await this.eventQueue.Reader.WaitToReadAsync())
        {
            if (this.eventQueue.Reader.TryRead(out var msg))
            {
                WriteReport(msg);
            }
        }
    }
}
