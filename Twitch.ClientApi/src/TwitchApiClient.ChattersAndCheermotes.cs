/*
 * Builds a list of users in a channel's chat, each tagged with a role, and separately fetches the
 * cheermote list. Chatters come from a paged request that passes the broadcaster's id as both
 * broadcaster and moderator. Each chatter is then matched against moderator and VIP lists fetched
 * separately.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	private async Task<List<TwitchUser>> GetChattersAsyncPrivate(TwitchUser twitchUser)
	{
		string text = string.Concat(new string[5]
		{
			BaseUrl + "chat/chatters?broadcaster_id=",
			twitchUser.Id,
			"&moderator_id=",
			twitchUser.Id,
			"&first=1000"
		});
		List<UserRecord> chatters = await GetPagedListAsync<UserRecord>(text, -1);
		IEnumerable<TwitchUser> moderators = await GetModeratorsAsync(twitchUser.Id).ConfigureAwait(false);
		IEnumerable<TwitchUser> vips = await GetVipsAsync(twitchUser.Id).ConfigureAwait(false);
		List<TwitchUser> users = new List<TwitchUser>();
		// Stays true unless the broadcaster is among the chatters. In that case the passed-in user
		// is inserted first, so an empty chatter list yields a single-element list.
		bool flag = true;
		if (chatters.Count > 0)
		{
			foreach (UserRecord chatter in chatters)
			{
				TwitchUser user = new TwitchUser();
				user.Name = chatter.Login;
				user.Id = chatter.Id;
				user.Display = chatter.Name;
				// Checks run in order, so a broadcaster also listed as a moderator stays
				// Broadcaster, and a moderator also listed as a VIP stays Moderator.
				if (user.Id == twitchUser.Id)
				{
					user.Role = ViewerRole.Broadcaster;
					flag = false;
				}
				else if (moderators.Any(m => m.Id == user.Id))
				{
					user.Role = ViewerRole.Moderator;
				}
				else if (vips.Any(v => v.Id == user.Id))
				{
					user.Role = ViewerRole.Vip;
				}
				else
				{
					user.Role = ViewerRole.Viewer;
				}
				users.Add(user);
			}
		}
		if (flag)
		{
			users.Insert(0, twitchUser);
		}
		return users;
	}

	public async Task<List<Cheermote>> GetCheermotesAsync()
	{
		string text = BaseUrl + "bits/cheermotes";
		ApiResponse<Cheermote> response = await GetAsyncPrivate<ApiResponse<Cheermote>>(text).ConfigureAwait(false);
		return ((IEnumerable<Cheermote>)response.Data).ToList();
	}
}
