/*
 * Nested helper objects hold state for CharityClient callbacks. Two delayed flushes wait on a
 * cancellation token, copy a pending list, pass the copy to a handler, then clear the list. The
 * others compare a target or badge-version id, and initialize and run an emote service for the
 * connected user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class CharityClient : IrcClientBase
{
	private sealed partial class TargetClosure
	{
		internal bool MatchesTarget(string value)
		{
			// Only the argument is lowercased, so this matches only if the stored field was
			// already lowercase; a null value throws.
			return value.ToLower() == _ssEDetj25nSUtq5GdXxoWURr6Cs;
		}
	}

	private sealed class DelayedRefreshContext
	{
		public int DelayMilliseconds;

		public CharityClient Owner;

		internal async Task RunDelayAsync()
		{
			// Cancelling the token makes the delay throw, so the handler and the clear are skipped
			// and pending items stay.
			await Task.Delay(DelayMilliseconds, Owner.refreshCancelSource.Token);
			// The handler gets a copy, so the Clear below does not empty the list it received.
			List<CacheItem> items = new List<CacheItem>(Owner.pendingMessages);
			if (Owner.viewerListHandler != null)
			{
				Owner.viewerListHandler(Owner, items);
			}
			// This runs even without a handler, so the items are dropped unseen.
			Owner.pendingMessages.Clear();
		}
	}

	private sealed class RefreshContext
	{
		public int DelayMilliseconds;

		public CharityClient Owner;

		internal async Task RunRefreshAsync()
		{
			await Task.Delay(DelayMilliseconds, Owner.cancelSource.Token);
			List<CacheItem> items = new List<CacheItem>(Owner.pendingRequests);
			if (Owner.itemsRemovedHandler != null)
			{
				Owner.itemsRemovedHandler(Owner, items);
			}
			Owner.pendingRequests.Clear();
		}
	}

	private sealed class BadgeVersionMatcher
	{
		public TwitchApiBadgeVersion TargetVersion;

		internal bool Matches(TwitchApiBadgeVersion version)
		{
			// OrdinalIgnoreCase treats "ABC" and "abc" as equal.
			return string.Equals(version.Id, TargetVersion.Id, StringComparison.OrdinalIgnoreCase);
		}
	}

	private sealed class BadgeUpdateContext
	{
		public IEmoteService Service;

		public CharityClient Owner;

		internal async Task RunUpdateAsync()
		{
			// Initialize runs before RunAsync, so the service starts with the connected user's
			// name and id.
			Service.Initialize(Owner.ConnectedUser.Name, Owner.ConnectedUser.Id);
			await Service.RunAsync().ConfigureAwait(false);
			Log.Debug(Module.o<string>(-1979404613) + Owner.LogPrefix + Module.o<string>(1209333627) + Service.Name + Module.s<string>(396712291));
		}
	}
}
