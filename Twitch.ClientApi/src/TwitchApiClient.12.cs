/*
 * Wraps several API requests. Each one builds a request path by joining resolved string fragments
 * with the caller's arguments, then hands it to a shared fetch helper and returns what that helper
 * gives back, mostly unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	private async Task<List<TwitchApiBadge>> GetCoreBadgesAsync(string login)
	{
		var req = await GetAsync<ApiResponse3<TwitchApiBadge>>(Module.r<string>(-991656528) + login).ConfigureAwait(false);
		var badges = new List<TwitchApiBadge>();

		// An empty Data collection still returns a new, empty list rather than null.
		if (req.Data.Count > 0)
			badges.AddRange(req.Data);

		return badges;
	}

	public async Task<ApiListItem?> GetActiveCampaignsAsync(string name, string scope)
	{
		ApiListItem? data = null;

		var da = await FetchItemsAsync<ApiListItem>(Module.o<string>(1732223033) + name + Module.s<string>(941855903) + scope, -1).ConfigureAwait(false);

		// Null is returned unless exactly one item comes back; zero items, several items or a null
		// list all give null.
		if (da != null && da.Count == 1)
			data = da[0];

		return data;
	}

	public async Task<GuestStarSettings?> FetchGuestStarSettingsAsync(string channel, string token)
	{
		var res = await GetAsync<GuestStarSettings>(Module.q<string>(-436361442) + channel + Module.r<string>(1864913903) + token).ConfigureAwait(false);

		return res;
	}

	public async Task<List<ChannelEntry2>> GetUsersByLoginAsync(string name, string kind, string label)
	{
		// Forwards the caller's arguments unchanged, adding one fixed resolved string as the final
		// argument.
		var res = await QueryChannelEntriesAsync(name, kind, label, Module.q<string>(1983672695)).ConfigureAwait(false);

		return res;
	}
}
