/*
 * Wraps follow and team lookups: each method builds a request URL, fetches JSON through
 * GetJsonAsync or GetAllPagesAsync, and reduces the response to plain values or lists.
 * IsFollowingAsync reuses GetFollowersByTwitchIdsAsync with a single user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<Tuple<int, int>> GetCountPairAsync(string key)
	{
		string url = "" + key + "";
		ApiEnvelope<List<FollowRecord>> envelope = await GetJsonAsync<ApiEnvelope<List<FollowRecord>>>(url).ConfigureAwait(false);
		// A missing count becomes 0 through GetValueOrDefault, so the pair always holds two
		// integers.
		return Tuple.Create(envelope.FirstCount.GetValueOrDefault(), envelope.SecondCount.GetValueOrDefault());
	}

	public async Task<bool> IsFollowingAsync(string channelTwitchId, int userTwitchId)
	{
		List<string> followers = await GetFollowersByTwitchIdsAsync(channelTwitchId, new List<int> { userTwitchId }).ConfigureAwait(false);
		// Because the follower ids are made distinct, one queried user yields true only when
		// exactly one id comes back.
		return followers.Count == 1;
	}

	public async Task<List<string>> GetFollowersByTwitchIdsAsync(string channelTwitchId, IEnumerable<int> otherUserTwitchIds)
	{
		string idQuery = string.Join("", otherUserTwitchIds).TrimStart('&');
		string url = "" + channelTwitchId + "" + idQuery;
		List<FollowRecord> follows = await GetAllPagesAsync<FollowRecord>(url, -1).ConfigureAwait(false);
		// Duplicate follower ids collapse into one entry.
		return follows.Select(GetFollowerId).Distinct().ToList();
	}

	public async Task<List<TeamInfo>> GetChannelTeamsAsync(string channelId)
	{
		string url = "" + channelId;
		ApiResponse<TeamInfo> response = await GetJsonAsync<ApiResponse<TeamInfo>>(url).ConfigureAwait(false);
		// A null or empty Data list gives a new empty list, so callers never receive null.
		if (response.Data != null && response.Data.Count > 0)
		{
			return response.Data;
		}
		return new List<TeamInfo>();
	}
}
