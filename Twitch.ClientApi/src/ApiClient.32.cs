/*
 * Wraps remote API requests: one fetches follows as a leaderboard, one builds a daily leaderboard
 * key from attempt, name and UTC date, and one turns a channel's user tokens into a cache keyed by
 * user id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class ApiClient
{
	public async Task<Leaderboard> GetFollowsAsync(int attempts)
	{
		return await RequestLeaderboardAsync("user/follows/channels/", attempts).ConfigureAwait(false);
	}

	public async Task<Dictionary<string, CacheEntry>> GetUserTokensAsync(string name)
	{
		var tokens = await FetchListAsync<UserToken>("channels/" + name + "", -1).ConfigureAwait(false);
		var entries = new Dictionary<string, CacheEntry>();
		foreach (var token in tokens)
		{
			var entry = new CacheEntry()
			{
				UserId = token.UserId,
				NeverExpires = string.IsNullOrEmpty(token.ExpiresAt)
			};
			// An empty or null expiry means the token never expires; otherwise Convert.ToDateTime
			// parses it and throws on an unparsable string.
			if (!entry.NeverExpires)
			{
				entry.ExpiresAt = Convert.ToDateTime(token.ExpiresAt);
			}

			// A repeated user id keeps the first token seen.
			if (!entries.ContainsKey(entry.UserId))
			{
				entries.Add(entry.UserId, entry);
			}
		}

		return entries;
	}

	public async Task<Leaderboard> GetDailyLeaderboardAsync(string name, int attempt)
	{
		var date = string.Format("{0:yyyMMdd}", DateTime.UtcNow);
		// For attempt 2 and name "abc" the key starts "productions2_abc_" and ends with the UTC
		// date.
		var key = string.Format("productions{0}_{1}_{2}", attempt, name, date);
		return await FetchByKeyAsync<Leaderboard>(key).ConfigureAwait(false);
	}

	private async Task<T> FetchByKeyAsync<T>
		(string key)
	{
		return await SendRequestAsync<T>(key, "productions/thumbnail_browser",
			null, "Leaderboard").ConfigureAwait(false);
	}
}
