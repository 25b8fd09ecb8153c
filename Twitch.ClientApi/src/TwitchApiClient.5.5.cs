/*
 * Wraps calls on the AppToken helper in methods that first check AppToken for null, then forward
 * the request, log a Serilog error when the reply is null or false, and hand that reply back to
 * the caller. Most query methods return null on failure and action methods return false, so
 * callers test the result rather than rely on exceptions. SendWithRetry chains three calls: it
 * resolves the caller's own user id, looks up a stream by user id, and posts a fixed orange
 * announcement in that stream's chat. CancelRaid never returns null and reports failures inside a
 * RaidResponse instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Models.Api;
using Twitch.ClientApi;
using Twitch.ClientApi.Converters;
using Twitch.ClientApi.Extensions;
using Twitch.ClientApi.Tokens;
using Twitch.ClientApi.Models;

public partial class TwitchApiClient
{
	/// <summary>
	/// Posts a fixed announcement into the chat of the stream whose user id is channel, acting as
	/// the user returned by GetUserId; the result is true only when every step succeeds, and each
	/// failing step logs its own reason and returns false.
	/// </summary>
	public async Task<bool> SendWithRetry(string channel, bool isEnabled, int retries = 2)
	{
		// The postfix decrement compares the old value, so the default of 2 passes while 0 or any
		// negative count stops here with false before any request is sent.
		if (retries-- <= 0)
		{
			Log.Error("[API] Failed to update chatters for {Channel}: Maximum number of retries reached.", new object[] { channel });
			return false;
		}
		if (AppToken == null)
		{
			Log.Error("[API] Failed to update chatters for {Channel}: AppToken is null.", new object[] { channel });
			return false;
		}
		// An id of 0 is treated as having no usable user; otherwise this id is sent as the
		// moderator argument of the announcement below.
		long userId = await GetUserId();
		if (userId == 0L)
		{
			Log.Error("[API] Failed to update chatters for {Channel}: User's UserId is {UserId}", new object[] { channel, 0 });
			return false;
		}
		// StreamQueryType.user_id makes channel be matched as a user id; a null or empty list is
		// reported as the stream possibly being offline and ends the call.
		List<ApiEntry> list = await AppToken.GetStreams(null, new string[]
		{
			channel
		}, null, null, null, null, null, null, null, null, StreamQueryType.user_id);
		if (list == null || list.Count == 0)
		{
			Log.Error("[API] Failed to update chatters for {Channel}: Stream may be offline.", new object[] { channel });
			return false;
		}
		// The broadcaster id comes from the first stream's UserId and the moderator id from the
		// caller's own id, both turned into strings for the request; a false reply is logged as a
		// possibly revoked token.
		bool flag = await AppToken.SendChatAnnouncement(list.First<ApiEntry>().UserId.ToString(), userId.ToString(), new ChatAnnouncementRequest
		{
			message = "Thank you for being here! Use $request in chat to request a song! Clarification: Available weapons to request: Tilter, Percussion, Keytar, Reaper Scythe, Guitar, Chainsaw Guitar, Linked Guitar, Zimmer Organ, Pipe Organ, MalletKE Special Weapon, Warrior Greatsword, Kama, Dual Scimitar, Butchers Dual Scimitar Pyro and Fan Weapons: Sawblade, Sarcophagus Obelisk, Pyramid Armadillo, Winged Staff, Shards, Holy Avenger, Wallet, Neurotoxin Staff and Toy Wallet Enjoy the songs!!! Tom Tom & Rivet",
			color = "orange"
		});
		if (!flag)
		{
			Log.Error("[API] Failed to update chatters for {Channel}: AppToken returned false when using for SendChatAnnouncement (possibly got revoked?)", new object[] { channel });
			return false;
		}
		Log.Information("[API] Successfully updated chatters for {Channel}", new object[] { channel });
		return true;
	}

	/// <summary>
	/// Requests streams with no filters and returns the list as given, so an empty list counts as
	/// success; null comes back only when AppToken or the reply is null.
	/// </summary>
	public async Task<List<ApiEntry>> GetItemList()
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to get active streams: AppToken is null.", Array.Empty<object>());
			return null;
		}
		List<ApiEntry> list2 = await AppToken.GetStreams();
		if (list2 != null)
		{
			return list2;
		}
		Log.Error("[API] Failed to get active streams: AppToken returned null for GetStreams (possibly got revoked?)", Array.Empty<object>());
		return null;
	}

	/// <summary>
	/// Works like GetItemList but narrows the query to channel, passed in the second argument with
	/// the query type left at its default, unlike the user_id lookup in SendWithRetry.
	/// </summary>
	public async Task<List<ApiEntry>> FetchItemsByKey(string channel)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to get stream: AppToken is null.", Array.Empty<object>());
			return null;
		}
		List<ApiEntry> list = await AppToken.GetStreams(null, new string[] { channel }, null, null, null, null, null, null, null, null);
		if (list != null)
		{
			return list;
		}
		Log.Error("[API] Failed to get stream: AppToken returned null for GetStreams (possibly got revoked?)", Array.Empty<object>());
		return null;
	}

	/// <summary>
	/// Sends all message ids in one DeleteMultipleChatMessages call; the method always returns that
	/// call's bool, and only the false case is logged.
	/// </summary>
	public async Task<bool> DeleteMessages(string channelId, IEnumerable<string> messageIds)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to delete messages: AppToken is null.", Array.Empty<object>());
			return false;
		}
		bool flag = await AppToken.DeleteMultipleChatMessages(channelId, messageIds);
		if (flag)
		{
			return flag;
		}
		Log.Error("[API] Failed to delete messages: AppToken returned null for DeleteMultipleChatMessages (possibly got revoked?)", Array.Empty<object>());
		return flag;
	}

	/// <summary>
	/// Fetches the global chat badge list; a null reply is logged and passed on as null.
	/// </summary>
	public async Task<List<TwitchApiBadge>> GetGlobalBadges()
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to get Global Chat Badges: AppToken is null.", Array.Empty<object>());
			return null;
		}
		List<TwitchApiBadge> list = await AppToken.GetGlobalChatBadge();
		if (list != null)
		{
			return list;
		}
		Log.Error("[API] Failed to get Global Chat Badges: AppToken returned null for GetGlobalChatBadge (possibly got revoked?)", Array.Empty<object>());
		return null;
	}

	/// <summary>
	/// Fetches the badges of one channel by channelId, with the same null handling as
	/// GetGlobalBadges.
	/// </summary>
	public async Task<List<TwitchApiBadge>> GetChannelBadges(string channelId)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to get Channel Chat Badges: AppToken is null.", Array.Empty<object>());
			return null;
		}
		List<TwitchApiBadge> list = await AppToken.GetChannelChatBadges(channelId);
		if (list != null)
		{
			return list;
		}
		Log.Error("[API] Failed to get Channel Chat Badges: AppToken returned null for GetChannelChatBadges (possibly got revoked?)", Array.Empty<object>());
		return null;
	}

	/// <summary>
	/// Posts an announcement with caller-supplied broadcaster and moderator ids; color is copied
	/// into the request as given, null included.
	/// </summary>
	public async Task<bool> UpdateChannelInfo(string broadcasterId, string moderatorId, string message, string color = null)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to update an announcement: AppToken is null.", Array.Empty<object>());
			return false;
		}
		bool flag = await AppToken.SendChatAnnouncement(broadcasterId, moderatorId, new ChatAnnouncementRequest
		{
			message = message,
			color = color
		});
		if (!flag)
		{
			Log.Error("[API] Failed to update an announcement: AppToken returned false for SendChatAnnouncement (possibly got revoked?)", Array.Empty<object>());
		}
		return flag;
	}

	public async Task<CharityData> GetCharityCampaign(string channelId)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to get channel charity data: AppToken is null.", Array.Empty<object>());
			return null;
		}
		CharityData charityData = await AppToken.GetCharityCampaign(channelId);
		if (charityData != null)
		{
			return charityData;
		}
		Log.Error("[API] Failed to get channel charity data: AppToken returned null for GetCharityCampaign (possibly got revoked?)", Array.Empty<object>());
		return null;
	}

	/// <summary>
	/// Sends message as a plain chat message to channelId and returns the bool from
	/// SendChatMessage.
	/// </summary>
	public async Task<bool> SetChatMode(string channelId, string message)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to send chat message: AppToken is null.", Array.Empty<object>());
			return false;
		}
		bool flag = await AppToken.SendChatMessage(channelId, message);
		if (!flag)
		{
			Log.Error("[API] Failed to send chat message: AppToken returned false for SendChatMessage (possibly got revoked?)", Array.Empty<object>());
		}
		return flag;
	}

	/// <summary>
	/// Bans userId in channelId by calling BanUser without a duration.
	/// </summary>
	public async Task<bool> RemoveBlockedTerm(string channelId, string userId)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to ban user: AppToken is null.", Array.Empty<object>());
			return false;
		}
		bool flag = await AppToken.BanUser(channelId, userId);
		if (!flag)
		{
			Log.Error("[API] Failed to ban user: AppToken returned false for BanUser (possibly got revoked?)", Array.Empty<object>());
		}
		return flag;
	}

	/// <summary>
	/// Passes duration to BanUser; the log text treats this form of the call as a timeout rather
	/// than a permanent ban.
	/// </summary>
	public async Task<bool> AddBlockedTerm(string channelId, string userId, string duration)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to timeout user: AppToken is null.", Array.Empty<object>());
			return false;
		}
		bool flag = await AppToken.BanUser(channelId, userId, duration);
		if (!flag)
		{
			Log.Error("[API] Failed to timeout user: AppToken returned false for BanUser (possibly got revoked?)", Array.Empty<object>());
		}
		return flag;
	}

	/// <summary>
	/// Reads the shield mode status for the broadcaster as seen by the moderator; null means the
	/// token is missing or the call failed.
	/// </summary>
	public async Task<ShieldModeStatus> GetShieldMode(string broadcasterId, string moderatorId)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to get shield mode: AppToken is null.", Array.Empty<object>());
			return null;
		}
		ShieldModeStatus shieldModeStatus = await AppToken.GetShieldModeStatus(broadcasterId, moderatorId);
		if (shieldModeStatus != null)
		{
			return shieldModeStatus;
		}
		Log.Error("[API] Failed to get shield mode: AppToken returned null for GetShieldModeStatus (possibly got revoked?)", Array.Empty<object>());
		return null;
	}

	/// <summary>
	/// Lifts a ban on userId in channelId through UnbanUser and returns its bool.
	/// </summary>
	public async Task<bool> SetShieldMode(string channelId, string userId)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to unban user: AppToken is null.", Array.Empty<object>());
			return false;
		}
		bool flag = await AppToken.UnbanUser(channelId, userId);
		if (!flag)
		{
			Log.Error("[API] Failed to unban user: AppToken returned false for UnbanUser (possibly got revoked?)", Array.Empty<object>());
		}
		return flag;
	}

	/// <summary>
	/// Turns shield mode on or off according to isActive and returns the status object from the
	/// reply, or null on failure.
	/// </summary>
	public async Task<ShieldModeStatus> UpdateShieldStatus(string broadcasterId, string moderatorId, bool isActive)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to update shield mode: AppToken is null.", Array.Empty<object>());
			return null;
		}
		ShieldModeStatus shieldModeStatus = await AppToken.UpdateShieldModeStatus(broadcasterId, moderatorId, isActive);
		if (shieldModeStatus != null)
		{
			return shieldModeStatus;
		}
		Log.Error("[API] Failed to update shield mode: AppToken returned null for UpdateShieldModeStatus (possibly got revoked?)", Array.Empty<object>());
		return null;
	}

	/// <summary>
	/// Starts a raid from fromId to toId with RaidToUser and returns the reply, or null when
	/// AppToken or the reply is null.
	/// </summary>
	public async Task<RaidResponse> StartRaid(string fromId, string toId)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to start raid: AppToken is null.", Array.Empty<object>());
			return null;
		}
		RaidResponse raidResponse = await AppToken.RaidToUser(fromId, toId);
		if (raidResponse != null)
		{
			return raidResponse;
		}
		Log.Error("[API] Failed to start raid: AppToken returned null for RaidToUser (possibly got revoked?)", Array.Empty<object>());
		return null;
	}

	/// <summary>
	/// Starts a raid through RaidToChannel but, unlike StartRaid, turns each failure into a
	/// RaidResponse with success false, so callers can read errorMessage and source.displayName
	/// instead of testing for null.
	/// </summary>
	public async Task<RaidResponse> CancelRaid(string channel, string target)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to start raid: AppToken is null.", Array.Empty<object>());
			// streamInfo is always null in this branch, so name is "[null]" and the text ends
			// "(Streamer '[null]' - IsLive: False)".
			ApiEntry streamInfo = null;
			string name = ((streamInfo != null) ? streamInfo.UserName : null) ?? "[null]";
			string errorMessage = string.Format("[API] Failed to start raid: AppToken is null. (Streamer '{0}' - IsLive: {1})", name, streamInfo != null);
			return new RaidResponse
			{
				source = new RaidClient
				{
					displayName = name
				},
				success = false,
				errorMessage = errorMessage
			};
		}
		// A non-null reply is returned unchanged; only a null reply leads to the extra stream
		// lookup below.
		RaidResponse raidResponse = await AppToken.RaidToChannel(channel, target);
		RaidResponse raidResponse2;
		if (raidResponse != null)
		{
			raidResponse2 = raidResponse;
		}
		else
		{
			Log.Error("[API] Failed to start raid: AppToken returned null for RaidToChannel (possibly got revoked?)", Array.Empty<object>());
			// This second GetStreams call on channel only fills in the error text: a null list or
			// no entry gives "[null]" and IsLive False, while a found stream gives its UserName
			// and IsLive True.
			ApiEntry streamInfo2 = (await AppToken.GetStreams(null, new string[] { channel }, null, null, null, null, null, null, null, null))?.FirstOrDefault<ApiEntry>();
			string name2 = ((streamInfo2 != null) ? streamInfo2.UserName : null) ?? "[null]";
			string errorMessage2 = string.Format("[API] Failed to start raid: AppToken returned null for RaidToChannel (Streamer '{0}' - IsLive: {1})", name2, streamInfo2 != null);
			raidResponse2 = new RaidResponse
			{
				source = new RaidClient
				{
					displayName = name2
				},
				success = false,
				errorMessage = errorMessage2
			};
		}
		return raidResponse2;
	}

	/// <summary>
	/// Calls CancelRaid on channelId and returns its bool, logging a false reply as a possibly
	/// revoked token.
	/// </summary>
	public async Task<bool> ClearChat(string channelId)
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to cancel raid: AppToken is null.", Array.Empty<object>());
			return false;
		}
		bool flag = await AppToken.CancelRaid(channelId);
		if (!flag)
		{
			Log.Error("[API] Failed to cancel raid: AppToken returned false for CancelRaid (possibly got revoked?)", Array.Empty<object>());
		}
		return flag;
	}

	/// <summary>
	/// Reads the EventSub subscriptions visible to the app token and returns the response, or null
	/// when AppToken or the reply is null.
	/// </summary>
	public async Task<EventSubResponse> GetEventSubSubscriptions()
	{
		if (AppToken == null)
		{
			Log.Error("[API] Failed to get EventSubs: AppToken is null.", Array.Empty<object>());
			return null;
		}
		EventSubResponse esr = await AppToken.GetEventSubscriptions();
		if (esr != null)
		{
			return esr;
		}
		Log.Error("[API] Failed to get EventSubs: AppToken returned null for GetEventSubscriptions (possibly got revoked?)", Array.Empty<object>());
		return null;
	}
}
