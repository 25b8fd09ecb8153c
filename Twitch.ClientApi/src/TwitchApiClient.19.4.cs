/*
 * Four async queries each build a URL from pieces returned by Module plus caller values, send it
 * through one shared generic fetch method, and shape the returned list. Every await uses
 * ConfigureAwait(false), so continuations do not resume on the caller's context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<ShieldModeStatus> GetShieldModeAsync(string channelId, string token)
	{
		// The token is placed in the URL itself, after the channel id and a second piece.
		string url = Module.s<string>(483179258) + channelId + Module.q<string>(401870761) + token;
		List<ShieldModeStatus> result = await _IXHrH8YB6VIB0WqGmCeFO2z0VEwA<ShieldModeStatus>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
		// A result is returned only when exactly one entry arrives; zero entries or several both
		// give null.
		if (result.Count != 1)
		{
			return null;
		}
		return result[0];
	}

	public async Task<List<ApiEntry>> FetchItemsByKeyAsync(string key)
	{
		string url = Module.p<string>(-1821994378) + key;
		List<ApiEntry> result = await _IXHrH8YB6VIB0WqGmCeFO2z0VEwA<ApiEntry>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
		// The list is handed back unfiltered.
		return result;
	}

	public async Task<List<string>> GetGameNamesAsync(string channelName)
	{
		string url = Module.r<string>(1074448098) + channelName + Module.q<string>(322094537);
		List<_FSG0ANB9t9A6qDbO10kAjUrwa0E> result = await _IXHrH8YB6VIB0WqGmCeFO2z0VEwA<_FSG0ANB9t9A6qDbO10kAjUrwa0E>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
		// Distinct drops repeated strings, keeping first-seen order.
		return result.Select(CachedDelegates.Instance.GetFollowerKey).Distinct().ToList();
	}

	public async Task<List<TwitchUser>> SearchChannelsAsync(string userName)
	{
		string url = Module.q<string>(-1109928243) + userName + Module.q<string>(322094537);
		List<_FSG0ANB9t9A6qDbO10kAjUrwa0E> result = await _IXHrH8YB6VIB0WqGmCeFO2z0VEwA<_FSG0ANB9t9A6qDbO10kAjUrwa0E>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
		// Entries failing HasCompleteNames are dropped before mapping, and Distinct then removes
		// repeats by TwitchUser equality.
		return result.Where(CachedDelegates.Instance.HasCompleteNames)
			.Select(CachedDelegates.Instance.ToUser)
			.Distinct()
			.ToList();
	}
}
