/*
 * Wraps Twitch API requests about users, follows, blocks, streams, emotes and game follows, each
 * sent through GetAsync and returning part of the decoded response. Follow lists are fetched in
 * pages of 100, with the previous page's Pagination.Count sent as the after cursor until a page
 * comes back short or names no next page. Lookups by login first resolve the user and then query
 * follows with that user's Id. Game follow checks run one user id at a time and fall back to a
 * fixed list of "unknown" answers when an HttpRequestException occurs.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using ChannelEntry = FollowStatus;

public partial class TwitchApiClient
{
	/// <summary>
	/// Logins are joined with "&amp;login=", so ["a","b"] becomes "users?login=a&amp;login=b" and
	/// an empty sequence becomes "users?login=".
	/// </summary>
	public async Task<IEnumerable<TwitchUser>> GetUsersByLoginAsync(IEnumerable<string> logins)
	{
		TwitchUserResponse twitchUserResponse = await this.GetAsync<TwitchUserResponse>("users?login=" + string.Join("&login=", logins));
		return twitchUserResponse.Data;
	}

	/// <summary>
	/// Returns the first entry of the response, or null when the sequence is empty.
	/// </summary>
	private async Task<ApiResult> GetStreamTagAsync(string broadcasterId)
	{
		IEnumerable<ApiResult> enumerable = await this.GetAsync<IEnumerable<ApiResult>>("streams/tags?broadcaster_id=" + broadcasterId);
		return enumerable.FirstOrDefault();
	}

	/// <summary>
	/// Every page is requested inside the loop, but the result is a chain of Concat calls over each
	/// page's Data rather than a single list.
	/// </summary>
	private async Task<IEnumerable<TwitchUser>> GetFollowingAsync(string userId)
	{
		TwitchUserResponse twitchUserResponse = await this.GetAsync<TwitchUserResponse>("users/follows?from_id=" + userId + "&first=100");
		TwitchUserResponse e = twitchUserResponse;
		IEnumerable<TwitchUser> data = e.Data;
		// Keeps requesting while the last page was full and names a next page; the after value
		// comes from the previous page's Pagination.
		while (e.Pagination?.Count != null && (from i in e.Data select i.toId).Count() == 100)
		{
			TwitchUserResponse twitchUserResponse2 = await this.GetAsync<TwitchUserResponse>(string.Concat(new object[]
			{
				"users/follows?from_id=",
				userId,
				"&first=100&after=",
				e.Pagination.Count
			}));
			e = twitchUserResponse2;
			data = data.Concat(e.Data);
		}
		return data;
	}

	public async Task<IEnumerable<TwitchUser>> GetFollowersAsync(string userId)
	{
		TwitchUserResponse twitchUserResponse = await this.GetAsync<TwitchUserResponse>("users/follows?to_id=" + userId + "&first=100");
		TwitchUserResponse e = twitchUserResponse;
		IEnumerable<TwitchUser> data = e.Data;
		// Counting the fromId projection gives the same number as Data itself, so a full page of
		// 100 entries asks for the next page.
		while (e.Pagination?.Count != null && (from i in e.Data select i.fromId).Count() == 100)
		{
			TwitchUserResponse twitchUserResponse2 = await this.GetAsync<TwitchUserResponse>(string.Concat(new object[]
			{
				"users/follows?to_id=",
				userId,
				"&first=100&after=",
				e.Pagination.Count
			}));
			e = twitchUserResponse2;
			data = data.Concat(e.Data);
		}
		return data;
	}

	public async Task<IEnumerable<TwitchUser>> GetBlockedUsersAsync(string broadcasterId)
	{
		// Only the first page of up to 100 blocked users is returned, and no cursor is followed.
		TwitchUserResponse twitchUserResponse = await this.GetAsync<TwitchUserResponse>("users/blocks?broadcaster_id=" + broadcasterId + "&first=100");
		return twitchUserResponse.Data;
	}

	public async Task<IEnumerable<string>> GetLiveFollowedGamesAsync(string userId)
	{
		return (await this.GetAsync<IdResponse>("../kraken/users/" + userId + "/follows/games/live")).Games;
	}

	public async Task<StreamData> GetStreamAsync(string login)
	{
		TwitchStreamData twitchStreamData = await this.GetAsync<TwitchStreamData>("streams?user_login=" + login);
		return twitchStreamData.Data.FirstOrDefault();
	}

	public async Task<Dictionary<string, CacheEntry>> GetEmoteImagesAsync(string emoteSets)
	{
		// Built from HelixApi.TwitchUrl instead of a relative path, with emoteSets sent exactly as
		// given.
		BadgeDataResponse badgeDataResponse = await this.GetAsync<BadgeDataResponse>(HelixApi.TwitchUrl + "/kraken/chat/emoticon_images?emotesets=" + emoteSets);
		return badgeDataResponse.Data;
	}

	public async Task<List<TwitchUser>> GetFollowingListAsync(TwitchUser user)
	{
		List<TwitchUser> list = new List<TwitchUser>();
		string after = null;
		int count;
		// A page shorter than 100, or one that names no next page, ends the loop; each next page
		// is asked after the previous page's cursor.
		do
		{
			// The first request has no after parameter, and later requests append "&after=" plus
			// the cursor taken from the previous page.
			TwitchUserResponse twitchUserResponse = await this.GetAsync<TwitchUserResponse>("users/follows?from_id=" + user.Id + "&first=100" + (after == null ? "" : "&after=" + after));
			IEnumerable<TwitchUser> enumerable = twitchUserResponse.Data;
			list.AddRange(enumerable);
			after = twitchUserResponse.Pagination?.Count;
			count = enumerable.Count<TwitchUser>();
		}
		while (count == 100 && after != null);
		return list;
	}

	public async Task<bool> FollowsGameAsync(string game, int userId)
	{
		IdResponse idResponse = await this.GetAsync<IdResponse>("../kraken/users/" + userId.ToString() + "/follows/games/" + game);
		IdResponse c = idResponse;
		JToken user = c.Games as JToken;
		int? count;
		// Returns true when Games is a JToken that is not an empty JArray, so a non-array token
		// counts as a follow, while [] or a non-JToken value gives false.
		return user != null && ((count = (user as JArray)?.Count) == null || count.GetValueOrDefault() != 0);
	}

	private async Task<List<string>> CheckGameFollowsAsync(string game, IEnumerable<int> userIds)
	{
		List<string> list = new List<string>();
		using (IEnumerator<int> enumerator = userIds.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				int i = enumerator.Current;
				// Each check is awaited before the next starts, so the answers follow the order of
				// userIds and one failing request ends the whole list.
				list.Add(await this.FollowsGameAsync(game, i) ? "yes" : "no");
			}
		}
		return list;
	}

	public async Task<List<string>> GetDefaultGameFollowsAsync(string game)
	{
		try
		{
			return await this.CheckGameFollowsAsync(game, new int[]
			{
				12,
				33214,
				26936,
				494717,
				509658,
				18122,
				29595,
				21779,
				29034,
				32982,
				27219,
				515280
			});
		}
		catch (HttpRequestException ex)
		{
			// Only HttpRequestException is caught here; any other exception reaches the caller.
			Log.Warning<HttpRequestException>("Some of the default game followed users could not be obtained, likely due to a Twitch error: ", ex);
		}
		// Holds twelve entries, one per id in the fixed list, so callers get a list of the same
		// length whether or not the checks succeeded.
		return new List<string>(new string[]
		{
			"unknown",
			"unknown",
			"unknown",
			"unknown",
			"unknown",
			"unknown",
			"unknown",
			"unknown",
			"unknown",
			"unknown",
			"unknown",
			"unknown"
		});
	}

	public async Task<List<TwitchUser>> GetFollowerListAsync(string userId)
	{
		List<TwitchUser> list = new List<TwitchUser>();
		string after = null;
		int count;
		do
		{
			TwitchUserResponse twitchUserResponse = await this.GetAsync<TwitchUserResponse>("users/follows?to_id=" + userId + "&first=100" + (after == null ? "" : "&after=" + after));
			TwitchUserResponse x = twitchUserResponse;
			list.AddRange(x.Data);
			after = x.Pagination?.Count;
			count = x.Data.Count<TwitchUser>();
		}
		while (count == 100 && after != null);
		return list;
	}

	public async Task<ChannelEntry> GetFollowStatusAsync(string login)
	{
		TwitchUserResponse twitchUserResponse = await this.GetAsync<TwitchUserResponse>("users?login=" + login);
		TwitchUser twitchUser = twitchUserResponse.Data.FirstOrDefault();
		if (twitchUser != null)
		{
			// Asks whether the resolved user follows this.MyId; any non-empty Data counts as a
			// follow.
			twitchUserResponse = await this.GetAsync<TwitchUserResponse>("users/follows?from_id=" + twitchUser.Id + "&to_id=" + this.MyId);
			if (twitchUserResponse.Data.Any<TwitchUser>())
			{
				return ChannelEntry.Follows;
			}
		}
		// Returned both when the login matches no user and when no follow was found.
		return ChannelEntry.NotFound;
	}

	public async Task<Tuple<int, int>> GetFollowCountsAsync(string login)
	{
		TwitchUserResponse twitchUserResponse = await this.GetAsync<TwitchUserResponse>("users?login=" + login);
		TwitchUser twitchUser = twitchUserResponse.Data.FirstOrDefault();
		Tuple<int, int> result;
		if (twitchUser == null)
		{
			// A login that matches no user yields (-1, -1).
			result = new Tuple<int, int>(-1, -1);
		}
		else
		{
			// The two counts are fetched one after the other; Item1 holds the followers and Item2
			// the following count.
			int item = await this.GetFollowersAmount(twitchUser.Id);
			int item2 = await this.GetFollowingAmount(twitchUser.Id);
			result = new Tuple<int, int>(item, item2);
		}
		return result;
	}

	// GetCheermotesAsync: a repeat of the one built in TwitchApiClient.ChattersAndCheermotes.cs, left out here.
}
