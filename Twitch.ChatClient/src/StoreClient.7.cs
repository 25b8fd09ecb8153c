/*
 * Rebuilds the follow cache from the API, then merges children from a credential-keyed follow list
 * into matching cached entries. Pending subscription events are raised to listeners in one batch
 * after a delay.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.ClientApi;

public partial class StoreClient : CacheBase
{
	private async Task UpdateAync()
	{
		var newFollows = await api.GetFollowsList();
		follows.Clear();
		foreach (var f in newFollows)
			follows.Add(f.GetKey(), f);

		foreach (var follow in await api.GetFollowsList(credentials.GetKey()))
		{
			// Follows missing from the refreshed cache are skipped rather than added.
			if (!follows.TryGetValue(follow.GetKey(), out var updatedFollow))
				continue;
			foreach (var child in follow.GetChildren())
			{
				var followList = updatedFollow.GetChildren();
				// A child with the same Nick replaces the existing one, otherwise it is appended.
				var index = followList.FindIndex(f => f.Nick == child.Nick);
				if (index != -1)
					followList[index] = child;
				else
					followList.Add(child);
			}
		}

		Log.Debug(string.Format(Module.q<string>(1763579923), logContext, follows.Count));
	}

	private async Task PublishPendingSubscriptionsAsync(int delay)
	{
		await Task.Delay(delay, cancellationSource.Token);
		// The copy lets listeners keep their list after the pending one is cleared.
		var subscriptions = new List<UserChannelEventArgs>(pendingSubscriptions);
		viewersUpdated?.Invoke(this, subscriptions);
		pendingSubscriptions.Clear();
	}
}
