/*
 * Turns raw EventSub websocket frames into queued JSON messages and dispatches each one to a
 * handler chosen by its subscription type. OnMessage is the producer and StartReceiving the
 * consumer, and they share only messageChannel, which must be assigned before either runs. Channel
 * updates and chat messages are awaited in arrival order. Every other type is started on the
 * thread pool without being awaited, so its order and completion are not tracked.
 */
using EventSub.Models;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Text;
using System.Threading.Channels;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.EventSub;
using WebSocketSharp;

public partial class CacheWorker
{
    /// <summary>
    /// Hands parsed messages from the socket callback to the StartReceiving loop, so handler work
    /// never runs on the socket's event thread.
    /// </summary>
    private Channel<RequestContext> messageChannel;

    private void OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
    {
        // Frames that are neither binary nor text leave this empty, which is not valid JSON, so
        // they end in the catch below and are dropped.
        string data = string.Empty;
        if (e.IsBinary)
        {
            data = Encoding.UTF8.GetString(e.RawData);
        }
        else if (e.IsText)
        {
            data = e.Data;
        }

        // Unparseable frames are discarded silently, so one bad frame does not throw out of the
        // socket callback.
        try
        {
            JObject json = JObject.Parse(data);
            messageChannel.Writer.TryWrite(new RequestContext(json));
        }
        catch (Newtonsoft.Json.JsonReaderException)
        {
        }
    }

    private async Task StartReceiving()
    {
        // The loop has no exit or cancellation, so this task only ends if an awaited handler
        // throws.
        while (true)
        {
            RequestContext msg = await messageChannel.Reader.ReadAsync();
            // Messages whose payload or subscription is missing carry no event to route and are
            // skipped.
            if (msg.Payload?.Subscription == null)
            {
                continue;
            }

            // This stays null for any type not listed below, and the default branch of the second
            // switch checks for that.
            Func<EventPayload, ValueTask> eventHandler = null;
            switch (msg.Payload.Subscription.Type)
            {
                case SubscriptionType.UserUpdate:
                    {
                        eventHandler = UserUpdate;
                        break;
                    }
                case SubscriptionType.ChannelChatMessage:
                    {
                        eventHandler = ChannelChatMessage;
                        break;
                    }
                case SubscriptionType.ChannelChatNotification:
                    {
                        eventHandler = ChannelChatNotification;
                        break;
                    }
                case SubscriptionType.ChannelUpdate:
                    {
                        eventHandler = ChannelUpdate;
                        break;
                    }
                case SubscriptionType.ChannelBan:
                    {
                        eventHandler = ChannelBan;
                        break;
                    }
                case SubscriptionType.ChannelSubscribe:
                    {
                        eventHandler = ChannelSubscribe;
                        break;
                    }
                case SubscriptionType.ChannelFollow:
                    {
                        eventHandler = ChannelFollow;
                        break;
                    }
                case SubscriptionType.ChannelCheer:
                    {
                        eventHandler = ChannelCheer;
                        break;
                    }
                case SubscriptionType.ChannelSubscriptionMessage:
                    {
                        eventHandler = ChannelSubscriptionMessage;
                        break;
                    }
                case SubscriptionType.ChannelSubscriptionGift:
                    {
                        eventHandler = ChannelSubscriptionGift;
                        break;
                    }
                case SubscriptionType.ChannelPointsCustomRewardRedemptionAdd:
                    {
                        eventHandler = ChannelPointsCustomRewardRedemptionAdd;
                        break;
                    }
                default:
                    break;
            }
            // Both inline types always get a handler above, so the await cannot hit null. Awaiting
            // them keeps their order, but an exception here leaves the loop and stops all
            // receiving.
            switch (msg.Payload.Subscription.Type)
            {
                case SubscriptionType.ChannelUpdate:
                case SubscriptionType.ChannelChatMessage:
                    {
                        await eventHandler(msg.Payload.Event);
                        break;
                    }
                default:
                    // msg is declared inside the loop, so each queued lambda captures its own
                    // message. Exceptions stay inside the discarded task.
                    Task.Run(async () =>
                    {
                        if (eventHandler != null)
                        {
                            await eventHandler(msg.Payload.Event);
                        }
                    });
                    break;
            }
        }
    }
}
