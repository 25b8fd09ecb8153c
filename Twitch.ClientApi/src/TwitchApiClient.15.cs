/*
 * Builds query strings for two clip-listing requests and returns the clips fetched through
 * FetchItemsAsync. Both methods follow the same path: fill a key/value dictionary, add the date
 * range only when both dates are set, derive a page size from maxCount, append the encoded query
 * to a base path, then fetch and trim. A maxCount of -1 means no limit, and any other value of
 * zero or below returns an empty list without a request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<List<ClipData>> GetClipsAsync(
		string pageToken,
		int maxCount,
		DateTime startDate,
		DateTime endDate)
	{
		Dictionary<string, string> query = new Dictionary<string, string>();
		query.Add(Module.o<string>(785299057), pageToken);
		// If only one date is set, neither is sent.
		if (startDate != default(DateTime) && endDate != default(DateTime))
		{
			query.Add(Module.r<string>(-1513278270), startDate.ToString(Module.o<string>(-356050714), DateTimeFormatInfo.InvariantInfo));
			query.Add(Module.q<string>(1073077840), endDate.ToString(Module.o<string>(-356050714), DateTimeFormatInfo.InvariantInfo));
		}
		// The page size asks for ten more than needed and stays within 100: maxCount 5 gives 15,
		// 95 gives 100, and -1 gives 100.
		int first = maxCount <= -1 || maxCount >= 90 ? 100 : maxCount + 10;
		query.Add(Module.p<string>(1226027010), first.ToString());
		string url = Module.p<string>(-219038651) + QueryStringBuilder._e2BEwsZYjjSpZkK3I297XIKyI6h(query);

		List<ClipData> clips;
		if (maxCount != -1)
		{
			// Values such as -5 get here after building a URL with a size of 100 but return before
			// any fetch.
			if (maxCount <= 0)
			{
				return new List<ClipData>();
			}
			clips = await FetchItemsAsync<ClipData>(url, maxCount).ConfigureAwait(false);
			// Take caps the result at maxCount whatever FetchItemsAsync returns.
			clips = clips.Take(maxCount).ToList();
		}
		else
		{
			clips = await FetchItemsAsync<ClipData>(url, -1).ConfigureAwait(false);
		}
		return clips.Count > 0 ? clips : new List<ClipData>();
	}

	/// <summary>
	/// Same flow as GetClipsAsync, but it also sends channelId and an end cursor, with its own date
	/// format and base path.
	/// </summary>
	public async Task<List<ClipData>> GetClipPageAsync(
		string channelId,
		string endCursor,
		DateTime fromDate,
		DateTime toDate,
		int maxCount)
	{
		Dictionary<string, string> query = new Dictionary<string, string>();
		query.Add(Module.o<string>(785299057), channelId);
		query.Add(Module.s<string>(-566316801), endCursor);
		if (fromDate != default(DateTime) && toDate != default(DateTime))
		{
			// Like GetClipsAsync, these dates are formatted with the invariant culture, not the
			// current one.
			query.Add(Module.s<string>(1711777728), fromDate.ToString(Module.o<string>(-998603166), DateTimeFormatInfo.InvariantInfo));
			query.Add(Module.r<string>(700693222), toDate.ToString(Module.o<string>(-998603166), DateTimeFormatInfo.InvariantInfo));
		}
		int first = maxCount <= -1 || maxCount >= 90 ? 100 : maxCount + 10;
		query.Add(Module.q<string>(1666104863), first.ToString());
		string url = Module.r<string>(-684581112) + QueryStringBuilder._e2BEwsZYjjSpZkK3I297XIKyI6h(query);

		List<ClipData> clips;
		if (maxCount != -1)
		{
			if (maxCount <= 0)
			{
				return new List<ClipData>();
			}
			clips = await FetchItemsAsync<ClipData>(url, maxCount).ConfigureAwait(false);
			clips = clips.Take(maxCount).ToList();
		}
		else
		{
			clips = await FetchItemsAsync<ClipData>(url, -1).ConfigureAwait(false);
		}
		return clips.Count > 0 ? clips : new List<ClipData>();
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct ClipBatchStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// These fields carry an async method across its awaits: the resume position, the builder
		/// that completes the AnalyticsReport task, and the awaiter being waited on.
		/// </summary>
		public int State;
		public AsyncTaskMethodBuilder<AnalyticsReport> Builder;
		public TwitchApiClient Owner;
		public int Id;
		private ConfiguredTaskAwaitable<AnalyticsReport>.ConfiguredTaskAwaiter pendingAwaiter;
	}
}
