/*
 * Part of the socket client that re-registers a replacement subscription list entry by entry
 * through the API, stopping at the first API error. It also drains the message channel into
 * DispatchPayload until the channel completes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;

/// <summary>
/// Event sub socket.
/// </summary>
public partial class EventSubClient
{
    /// <summary>
    /// Entries are registered one at a time in list order, each awaited before the next.
    /// </summary>
    private async Task s_ResubscribeAll(List<SubscriptionEntry> subscriptions)
    {
        m_Subscriptions.Clear();
        m_Subscriptions.AddRange(subscriptions);

        // Read once, then passed as the last argument of every subscribe call in this pass.
        string currentType = m_Self.Id;

        Logger.Debug($"Re-subscribing to {subscriptions.Count} default events");

        foreach (SubscriptionEntry subscription in m_Subscriptions)
        {
            try
            {
                await Client.EventSub(subscription.Type, subscription.Version, subscription.Condition, currentType);
            }
            catch (TwitchApiUnauthorized)
            {
                Logger.Debug($"Failed to subscribe to {subscription.Type} v{subscription.Version} due to missing scopes, skipping");
                // Either API error ends the whole pass: m_Clear runs, remaining entries are not
                // attempted and m_OnSubscribed is not called.
                m_Clear();
                return;
            }
            catch (TwitchApiError)
            {
                Logger.Debug($"Unable to subscribe to {subscription.Type} v{subscription.Version} due to unknown error, skipping");
                m_Clear();
                return;
            }
        }

        // Reached only when every entry subscribed without an API error.
        m_OnSubscribed();
    }


    internal async Task RunChannelReaderLoop()
    {
        // Attempt to empty the channel, and any queued tasks
        while (await messageChannel.Reader.WaitToReadAsync())
        {
            // WaitToReadAsync returns false once the channel is completed and empty, which ends
            // the outer loop. TryRead drains everything already buffered before waiting again.
            while (messageChannel.Reader.TryRead(out PayloadEnvelope n))
            {
                DispatchPayload(n);
            }
        }
    }
}
