/*
 * Follows and unfollows users and channels, reads a user's follow list, and switches follow
 * notifications through the shared request helpers. Each write call returns only a bool taken from
 * the HTTP status code, and the code that counts as success differs from call to call. The lookup
 * and notification methods first fetch a follow list with GetFollowsAsync, search it locally, then
 * act on the matching entry.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.ClientApi.Core;
using Twitch.Common.Enums;
using Twitch.Common.Models.Api;

public partial class TwitchApi
{
	#region FollowUser
	public async Task<bool> FollowUserAsync(string userName, string userId)
	{
		// The client id resolved for userName is sent with the request, while the followed user
		// comes only from userId in the URL.
		var cid = await GetClientIdAsync(userName).ConfigureAwait(false);

		var url = $"{TwitchUrl.Users}/{userId}/{TwitchUrl.Follow}";
		var content = new StringContent(@"{}");
		var response = await SendAuthenticatedRequestAsync(RequestMethod.Put, url, content, cid)
			.ConfigureAwait(false);

		// Success means exactly 204 No Content; any other status, including 200, gives false.
		return response.StatusCode == HttpStatusCode.NoContent;
	}

	/// <summary>
	/// Forwards to UnfollowUserByIdAsync with the same arguments.
	/// </summary>
	public async Task<bool> UnfollowUserAsync(string userName, string userId)
		=> await UnfollowUserByIdAsync(userName, userId)
			.ConfigureAwait(false);

	public async Task<bool> UnfollowUserByIdAsync(string userName, string userId)
	{
		var cid = await GetClientIdAsync(userName).ConfigureAwait(false);

		var url = $"{TwitchUrl.Users}/{userId}/{TwitchUrl.Unfollow}";
		var response = await SendAuthenticatedRequestAsync(RequestMethod.Delete, url, cid: cid)
			.ConfigureAwait(false);

		return response.StatusCode == HttpStatusCode.NoContent;
	}
	#endregion FollowUser

	#region Follow
	public async Task<bool> FollowChannelAsync(string userName, string channelName)
	{
		var url = $"{TwitchUrl.UsersByName}/{userName}/{TwitchUrl.FollowChannels}/{channelName}";
		var content = new StringContent(@"{}");
		var response = await SendAuthenticatedRequestAsync(RequestMethod.Post, url, content)
			.ConfigureAwait(false);

		// Unlike the other follow calls, this POST sends no client id and counts only 200 OK as
		// success.
		return response.StatusCode == HttpStatusCode.OK;
	}

	public async Task<bool> UnfollowChannelAsync(string userName, string channelName, string cid)
	{
		// A null, empty or whitespace cid is looked up from userName; any other value is sent as
		// given.
		if (string.IsNullOrWhiteSpace(cid))
			cid = await GetClientIdAsync(userName)
				.ConfigureAwait(false);

		var url = $"{TwitchUrl.UsersByName}/{userName}/{TwitchUrl.UnfollowChannels}/{channelName}";
		var response = await SendAuthenticatedRequestAsync(RequestMethod.Delete, url, cid: cid)
			.ConfigureAwait(false);

		return response.StatusCode == HttpStatusCode.NoContent;
	}
	#endregion Follow

	#region GetFollowStatus
	public async Task<bool> IsFollowingAsync(string userName, string channelId)
	{
		var response = await GetFollowsAsync(userName)
			.ConfigureAwait(false);

		// A null Follows list leaves follows null, which the next line treats as not following; a
		// match needs the entry Name to equal userName ignoring case and the channel Id to equal
		// channelId.
		var follows = response.Follows?.Exists(_ => string.Equals(userName, _.Name.ToString(), StringComparison.OrdinalIgnoreCase)
														 && _.Channel.Id.Equals(channelId));

		// Both the response Success flag and a matching entry are required.
		var isFollowing = response.Success && (follows ?? false);

		return isFollowing;
	}

	public async Task<FollowList> GetFollowsAsync(string userName)
	{
		FollowList follow;

		var url = $"{TwitchUrl.Follows}?{TwitchApiParam.UserLogin}={userName}";
		var response = await SendBaseApiRequestAsync(RequestMethod.Get, url)
			.ConfigureAwait(false);

		string responseData;
		using (var content = response.Content)
			responseData = await content.ReadAsStringAsync()
				.ConfigureAwait(false);

		follow = JsonConvert.DeserializeObject<FollowList>(responseData);

		return follow;
	}

	private async Task<FollowList> GetFollowAsync(
		string userId,
		bool? gen = null,
		int? qgl = null,
		bool? hgl = null,
		int? cgl = null,
		bool? recs = null,
		int? rul = null,
		bool? rgl = null,
		bool? ovs = null,
		bool? isDel = null)
	{
		FollowList follow;

		var url = $"{TwitchUrl.FollowDetails}/{userId}";
		// Each optional filter becomes a QueryParameter, and those with a null value are dropped,
		// so only supplied arguments reach the URL.
		var queryParams = new[]
		{
			new QueryParameter(TwitchApiParam.Gen, gen),
			new QueryParameter(TwitchApiParam.Qgl, qgl),
			new QueryParameter(TwitchApiParam.Hgl, hgl),
			new QueryParameter(TwitchApiParam.Cgl, cgl),
			new QueryParameter(TwitchApiParam.Recs, recs),
			new QueryParameter(TwitchApiParam.Rul, rul),
			new QueryParameter(TwitchApiParam.Rgl, rgl),
			new QueryParameter(TwitchApiParam.Ovs, ovs),
			new QueryParameter(TwitchApiParam.IsDel, isDel)
		}.Where(_ => _.Value != null);
		// The first kept parameter is joined with '?' and each later one with '&', decided by
		// whether the URL already contains '?'; with only gen and rul set, the URL ends in
		// ?{gen}&{rul}.
		foreach (var queryParam in queryParams)
			url += url.Contains("?")
				? $"&{queryParam}"
				: $"?{queryParam}";

		var response = await SendBaseApiRequestAsync(RequestMethod.Get, url)
			.ConfigureAwait(false);

		string responseData;
		using (var content = response.Content)
			responseData = await content.ReadAsStringAsync()
				.ConfigureAwait(false);

		follow = JsonConvert.DeserializeObject<FollowList>(responseData);

		return follow;
	}
	#endregion GetFollowStatus

	#region Notifications
	public async Task<bool> SetNotificationsAsync(string followingUserId, bool on)
		=> await UpdateNotificationsAsync(followingUserId, on)
			.ConfigureAwait(false);

	public async Task<bool> UpdateNotificationsAsync(string followingUserId, bool on)
	{
		// Notification state is read from the current user's follow list, matching the entry whose
		// channel Id equals followingUserId ignoring case.
		var follows = await GetFollowsAsync(CurrentUserName)
			.ConfigureAwait(false);
		var follow = follows.Follows
			.Find(_ => string.Equals(followingUserId, _.Channel.Id.ToString(), StringComparison.OrdinalIgnoreCase));

		// Stays false when no follow entry matches, so an unknown channel reports failure.
		var result = false;
		if (follow != null)
		{
			bool modifyAction;
			// Off with on requested gives true. Already on gives !on: false to keep it on, true to
			// turn it off. Off with off requested returns true without sending a request.
			if (!follow.Notifications && on)
				modifyAction = true;
			else if (follow.Notifications)
				modifyAction = !on;
			else
				return true;

			// The request targets the matched entry's Name, not the id the caller passed.
			result = await ModifyNotificationsAsync(
					follow.Name,
					modifyAction,
					8)
				.ConfigureAwait(false);
		}

		return result;
	}

	public async Task<bool> SetFollowerNotificationsAsync(string followerName, bool on)
	{
		var followList = await GetFollowsAsync(followerName)
			.ConfigureAwait(false);
		var follows = followList.Follows;
		// Finds an entry whose Name equals followerName itself, ignoring case.
		var following = follows
			.FirstOrDefault(_ => string.Equals(followerName,
			   _.Name.ToString(), StringComparison.OrdinalIgnoreCase));

		if (following == null)
		{
			Log.Warning("Failed to find following for user {user}", followerName);
			return false;
		}

		// The matched entry's channel UserId is the target of the change.
		return await ModifyNotificationsAsync(following.Channel.UserId, on, 8)
			.ConfigureAwait(false);
	}
	#endregion Notifications
}
