/*
 * Registers a list of EventSub subscriptions for the current session and drains queued channel
 * messages. SubscribeAsync replaces the stored list and creates each subscription in order through
 * context. The isConnecting flag blocks overlapping calls. An API failure disconnects and returns
 * false, and success raises the connected event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Exceptions;

public partial class TwitchEventSubClient
{
    public async Task<bool> SubscribeAsync(List<NodeBase> subscriptionList)
    {
        // An overlapping call returns false right away and leaves the stored list alone.
        if (isConnecting)
        {
            Log.Warning("");
            return false;
        }

        isConnecting = true;
        // Clearing and then adding replaces the stored list instead of merging into it.
        subscriptions.Clear();
        subscriptions.AddRange(subscriptionList);
        // The id is read once, so every subscription in this pass uses the same session even if
        // session changes during the awaits.
        string sessionId = session.Id;
        Logger.Debug(string.Format("", subscriptionList.Count));

        foreach (var subscription in subscriptions)
        {
            try
            {
                await context.CreateEventSubSubscription(subscription.Kind, subscription.Label, subscription.Attributes, sessionId);
            }
            catch (TwitchApiUnauthorized)
            {
                Logger.Debug("Could not subscribe, " + subscription.Kind + "/" + subscription.Label + ". Retrying subscriptions");
                isConnecting = false;
                Disconnect();
                return false;
            }
            catch (RateLimitExceededException)
            {
                Logger.Debug("Could not subscribe, " + subscription.Kind + "/" + subscription.Label + ". Retrying subscriptions");
                isConnecting = false;
                Disconnect();
                return false;
            }
            catch (TwitchApiServerError)
            {
                Logger.Debug("Could not subscribe, " + subscription.Kind + "/" + subscription.Label + ". Retrying subscriptions");
                isConnecting = false;
                Disconnect();
                return false;
            }
            catch (TwitchApiError)
            {
                Logger.Debug("Could not subscribe, " + subscription.Kind + "/" + subscription.Label + ". Retrying subscriptions");
                isConnecting = false;
                Disconnect();
                return false;
            }
            catch
            {
                isConnecting = false;
                throw;
            }
        }

        // The flag is cleared first, so a Connected handler can call SubscribeAsync again.
        isConnecting = false;
        RaiseConnected();
        return true;
    }

    private async Task ReadChannelAsync()
    {
        // The outer loop ends once the channel is completed and empty. The inner loop drains all
        // queued messages before waiting again.
        while (await messageChannel.Reader.WaitToReadAsync())
        {
            while (messageChannel.Reader.TryRead(out ChannelMessage message))
            {
                try
                {
                    ProcessMessage(message);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "[Twitch][EventSub] Failed to handle message");
                }
            }
        }
    }
}
