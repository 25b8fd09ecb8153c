/*
 * Sends a batch of subscription requests under the current session, one at a time, and drains
 * queued messages from a channel. Any rejected or failed request ends the batch and calls the
 * failure handler instead of the sent callback.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class AsyncTaskRunner
{
	public async Task SendSubscriptionsAsync(List<SubscriptionRequest> requests)
	{
		// The stored list is replaced by this batch, so only the latest requests are kept.
		_subscriptions.Clear();
		_subscriptions.AddRange(requests);
		// The session id is read once, so every request in the batch uses the same session.
		var sessionId = _session.Id;
		Logger.Debug($"Sending Subscriptions count:[{requests.Count}]");

		foreach (var subscriptionRequest in _subscriptions)
		{
			try
			{
				await _apiClient.PostSubscriptionMessageAsync(subscriptionRequest.Type,
					subscriptionRequest.Version, subscriptionRequest.Condition, sessionId);
			}
			catch (ApiException)
			{
				Logger.Debug($"Subscription request rejected, type:{subscriptionRequest.Type} version:{subscriptionRequest.Version} (api error)");
				HandleSubscriptionFailure();
				// Returning here skips the remaining requests and OnSubscriptionsSent.
				return;
			}
			catch (NetworkException)
			{
				Logger.Debug($"Subscription request failed, type:{subscriptionRequest.Type} version:{subscriptionRequest.Version} (network error)");
				HandleSubscriptionFailure();
				return;
			}
		}

		OnSubscriptionsSent();
	}

	private async Task ReadChannelAsync()
	{
		// WaitToReadAsync returns false once the channel is completed and empty, which ends the
		// loop.
		while (await _messageChannel.Reader.WaitToReadAsync())
			if (_messageChannel.Reader.TryRead(out var item))
				ExecuteWithTimingLog(item);
	}
}
