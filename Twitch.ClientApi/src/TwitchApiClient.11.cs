/*
 * Private helpers build request URLs and pass them to shared request methods, awaiting each with
 * ConfigureAwait(false) so continuations need not resume on the caller's context. Only the clip
 * helper reworks its results, turning fetched items into cache entries keyed by id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
	#region Page

	#region Private
	private async Task<T> LoadPageAsync<T>(string path)
	{
		return await RequestAsync<T>(path, "", null, "").ConfigureAwait(false);
	}
	#endregion

	#endregion
	#region Clip

	#region Private
	private async Task<Dictionary<string, CacheEntry>> GetCustomUserIdClipsByUserIdAndDateAsync(string id)
	{
		// The query asks for every period, sorted by date, 100 items per request.
		var url = $"https://clips.twitch.tv/api/v2/channels/{id}/clips?period=all&sort=date&first=100&broadcast_type=all";
		var clips = await FetchItemsAsync<AuthenticatedUser>(url, -1).ConfigureAwait(false);
		var dict = new Dictionary<string, CacheEntry>();
		foreach (var element in clips)
		{
			var current = new CacheEntry();
			current.Id = element.Id;
			// A null or empty ExpiresAt marks the entry converted and leaves StartDate at its
			// default; otherwise Convert.ToDateTime parses it and throws FormatException on
			// unparsable text.
			current.HasBeenConvertedToVod = String.IsNullOrEmpty(element.ExpiresAt);
			if (!current.HasBeenConvertedToVod)
			{
				current.StartDate = Convert.ToDateTime(element.ExpiresAt);
			}
			// A repeated id keeps the first entry seen, so a duplicate never makes Add throw.
			if (!dict.ContainsKey(current.Id))
			{
				dict.Add(current.Id, current);
			}
		}
		return dict;
	}
	#endregion

	#endregion
	#region Report

	#region Private
	private async Task<AnalyticsReport> GetAnalyticsReportAsync(int version, string prefix)
	{
		var timestamp = string.Format("", DateTime.UtcNow);
		var url = string.Format("", version, prefix, timestamp);
		return await GetAsync<AnalyticsReport>(url).ConfigureAwait(false);
	}
	#endregion

	#endregion
	#region Moderation

	#region Private
	private async Task<List<ModeratorComment>> GetModeratorCommentsAsync(string path)
	{
		var url = "" + path + "" + path;
		var comments = await FetchItemsAsync<ModeratorComment>(url, -1).ConfigureAwait(false);
		return comments;
	}
	#endregion

	#endregion
}
