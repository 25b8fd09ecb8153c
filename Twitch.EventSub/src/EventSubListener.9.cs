/*
 * Registers a batch of EventSub subscriptions through the API client one at a time, and drains
 * queued JSON messages into the message handler. ProcessEvents uses the shared isActive flag to
 * let only one batch run at once and replaces the stored subscription list. It stops at the first
 * fatal outcome, calling Stop in most of those paths and returning false. A full pass raises
 * OnSubscribed and returns true. The isEnabled flag is checked around each awaited request, so
 * clearing it cancels the batch between requests.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class EventSubListener
{
    public async Task<bool> ProcessEvents(List<SubscriptionBase> subscriptionList)
    {
        // A call made while another batch is running returns false at once and leaves the stored
        // list and both flags untouched.
        if (isActive)
        {
            Log.Warning("Failed to subscribe to one or more events");
            return false;
        }

        isActive = true;
        // The stored list is replaced rather than merged, so entries from any earlier batch are
        // dropped before this one starts.
        subscriptions.Clear();
        subscriptions.AddRange(subscriptionList);
        string broadcasterId = Broadcaster.Id;
        logger.Debug(string.Format("Subscribing to {0} EventSub Events", subscriptionList.Count));

        foreach (SubscriptionBase currentSubscription in subscriptions)
        {
            try
            {
                // A cleared isEnabled abandons the batch before the request is sent, and this path
                // does not call Stop.
                if (!isEnabled)
                {
                    logger.Debug(Module.u<string>(-751392496));
                    isActive = false;
                    return false;
                }

                EventSubResponse response = await apiClient.CreateEventSubSubscription(currentSubscription.Type, currentSubscription.Version, currentSubscription.Properties, broadcasterId);
                // Checked again because isEnabled can change while the request above is awaited.
                if (!isEnabled)
                {
                    logger.Debug(Module.q<string>(1130160072));
                    isActive = false;
                    return false;
                }

                // Only the first returned entry is inspected, and a type mismatch is only logged,
                // so the loop continues.
                EventSubData data = response.Data.FirstOrDefault();
                if (data != null)
                {
                    string type = data.Type;
                    if (currentSubscription.Type != type)
                    {
                        logger.Debug(Module.p<string>(-2055168839) + currentSubscription.Type + Module.q<string>(-1481881706) + currentSubscription.Version + Module.p<string>(1753366640) + type);
                    }
                }
                else if (!currentSubscription.IsEnabled)
                {
                    // An empty response is fatal only for a subscription whose IsEnabled is false;
                    // otherwise the loop moves on to the next one.
                    logger.Debug(Module.q<string>(-1605763874) + currentSubscription.Type + Module.u<string>(-1555157222) + currentSubscription.Version + Module.p<string>(-572082700));
                    isActive = false;
                    Stop();
                    return false;
                }
            }
            catch (TwitchApiUnauthorized)
            {
                logger.Debug(Module.u<string>(1983325626) + currentSubscription.Type + Module.u<string>(-1555157222) + currentSubscription.Version + Module.s<string>(-439311329));
                isActive = false;
                Stop();
                return false;
            }
            catch (TwitchApiError)
            {
                // A general API error is tolerated for subscriptions whose IsEnabled is true; the
                // loop then continues with the next entry.
                if (!currentSubscription.IsEnabled)
                {
                    logger.Debug(Module.p<string>(1017945418) + currentSubscription.Type + Module.s<string>(595161395) + currentSubscription.Version + Module.q<string>(1956426664));
                    isActive = false;
                    Stop();
                    return false;
                }
            }
            catch (RateLimitExceededException)
            {
                logger.Debug(Module.s<string>(-374764077) + currentSubscription.Type + Module.q<string>(-1481881706) + currentSubscription.Version + Module.q<string>(805258485));
                isActive = false;
                Stop();
                return false;
            }
            catch (TwitchApiServerError)
            {
                logger.Debug(Module.r<string>(716213411) + currentSubscription.Type + Module.q<string>(-1481881706) + currentSubscription.Version + Module.r<string>(1022430749));
                isActive = false;
                Stop();
                return false;
            }
        }

        // Reached only after every entry was tried without a fatal outcome; isActive is reset
        // before OnSubscribed, so a handler may start a new batch.
        isActive = false;
        OnSubscribed();
        return true;
    }

    private async Task ReadChannel()
    {
        // The outer wait parks until data arrives or the channel completes, and the inner TryRead
        // drains everything buffered before waiting again.
        while (await messageChannel.Reader.WaitToReadAsync())
        {
            while (messageChannel.Reader.TryRead(out JsonMessage message))
            {
                HandleMessage(message);
            }
        }
    }
}
