/*
 * Nested helpers hold state for deferred work: two wait a delay, hand a copy of a pending list to
 * an event, then empty that list; one matches badges by id; one runs a parser for the current user
 * and logs the outcome.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class ShieldModeService
{
	private sealed class BadgeLoadContext
	{
		public int Delay;

		public ShieldModeService Owner;

		internal async Task RunLoadAsync()
		{
			// Cancelling the token throws here, so the event is skipped and pending items stay
			// queued.
			await Task.Delay(Delay, Owner.cancelSource.Token);
			// Copying first lets handlers keep the list after the Clear below.
			var list = new List<PendingItem>(Owner.pendingItems);
			Owner.ViewersUpdated?.Invoke(Owner, list);
			Owner.pendingItems.Clear();
		}
	}

	private sealed class BadgeRefreshContext
	{
		public int Delay;

		public ShieldModeService Context;

		internal async Task RunRefreshAsync()
		{
			await Task.Delay(Delay, Context.cancellationSource.Token);
			var list = new List<PendingItem>(Context.pendingRequests);
			Context.RequestsUpdated?.Invoke(Context, list);
			Context.pendingRequests.Clear();
		}
	}

	private sealed class BadgeIdMatcher
	{
		public TwitchApiBadgeVersion ReferenceBadge;

		internal bool IsSameBadge(TwitchApiBadgeVersion b)
		{
			// Ids match ignoring case, so "Vip" equals "vip".
			return string.Equals(b.Id, this.ReferenceBadge.Id, StringComparison.OrdinalIgnoreCase);
		}
	}

	private sealed class UserLogContext
	{
		public IMessageParser UserIndex;

		public ShieldModeService Owner;

		internal async Task LogUsersAsync()
		{
			UserIndex.ProcessMessage(Owner.currentUser.Name, Owner.currentUser.Id);
			await UserIndex.RunAsync().ConfigureAwait(false);
			Log.Debug(string.Concat(new string[]
			{
				Module.p<string>(336582214),
				Owner.accountName,
				Module.s<string>(981580918),
				UserIndex.Name,
				Module.o<string>(-1625569606)
			}));
		}
	}
}
