using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	/// <summary>
	/// Fetches an ApiResponse3 wrapper from the key appended to a fixed prefix, then unwraps only
	/// its first data entry.
	/// </summary>
	public async Task<AdSchedule> GetAdScheduleAsync(string key)
	{
		string url = Concat(Module.q<string>(1991351308), key);
		ApiResponse3<AdSchedule> response = await GetJsonAsync<ApiResponse3<AdSchedule>>(url).ConfigureAwait(continueOnCapturedContext: false);
		// Yields the default value when Data is null or empty, so callers must handle a missing
		// schedule.
		return response.Data?.FirstOrDefault();
	}

	public async Task<List<BatchItem>> GetBatchItemsAsync()
	{
		string url = Module.o<string>(1317401032);
		return await GetListAsync<BatchItem>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
	}

	public async Task<LeaderboardPage> GetLeaderboardPageAsync(int index)
	{
		// Forwards to the overload that takes a string first, supplying a fixed value for it.
		return await GetLeaderboardPageAsync(Module.r<string>(-121123800), index).ConfigureAwait(continueOnCapturedContext: false);
	}

	public async Task<List<BannedUser>> GetBannedUsersAsync(string input)
	{
		// Places the input between a fixed prefix and suffix, adding no separator.
		string url = Combine(Module.s<string>(-679346733), input, Module.o<string>(1435366457));
		return await GetListAsync<BannedUser>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
	}

	private static string Concat(string prefix, string value)
	{
		return prefix + value;
	}

	private static string Combine(string prefix, string value, string suffix)
	{
		return prefix + value + suffix;
	}

	private async Task<T0> LoadAsync<T0>(string input)
	{
		// Passes the input to SendRequestAsync between fixed strings, with null as the third
		// argument.
		return await SendRequestAsync<T0>(input, Module.o<string>(344933062), null, Module.p<string>(1071295752)).ConfigureAwait(continueOnCapturedContext: false);
	}
}
