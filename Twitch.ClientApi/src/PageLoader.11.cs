using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Twitch.Common;

public partial class PageLoader
{
	/// <summary>
	/// Lookup VOD metadata and top <paramref name="MaxCount"/> clips made within timeframe. See https://dev.twitch.tv/docs/v5/reference/clips/#get-clips
	/// </summary>
	/// <param name="FromDate">looks back in time for clips made sincec supplied date (up to)</param>
	/// <param name="CutoffDate">date range for clips included (see <paramref name="FromDate"/>)</param>
	/// <param name="MaxCount">limit in total amount of clips to curl for</param>
	public async Task<List<Record>> GetClipsAsync(string Game, string FirstFilter, DateTime FromDate = default(DateTime), DateTime CutoffDate = default(DateTime), int MaxCount = -1)
	{
		var parameters = new Dictionary<string, string>();
		parameters.Add("broadcaster_id", FirstFilter);
		parameters.Add("game", Game);
		// default(DateTime) means no bound, so the parameter is left out of the query. FromDate
		// supplies the ended_at bound, and CutoffDate supplies started_at.
		if (FromDate != default(DateTime))
		{
			parameters.Add("ended_at", FromDate.ToString("O"));
		}
		if (CutoffDate != default(DateTime))
		{
			parameters.Add("started_at", CutoffDate.ToString("O"));
		}
		// Request ten more clips than the limit, capped at 100. For example, MaxCount 20 asks for
		// 30, and MaxCount 95 asks for 100. The extra clips are dropped by the trim below.
		if (MaxCount > -1)
		{
			// according to twitch api clips are capped at 100
			var first = MaxCount >= 90 ? 100 : MaxCount + 10;
			parameters.Add("first", first.ToString());
		}
		// QueryBuilder builds the query string, so the parameter order here carries no meaning.
		var url = "https://api.twitch.tv/helix/clips?" + QueryBuilder.ToQueryString(parameters);
		List<Record> clips;
		if (MaxCount != -1)
		{
			clips = await FetchPagedAsync<Record>(url, MaxCount).ConfigureAwait(false);
		}
		else
		{
			clips = await FetchPagedAsync<Record>(url, -1).ConfigureAwait(false);
		}
		// MaxCount 0 still requests 10 clips, but it skips this trim, so everything fetched is
		// returned.
		if (MaxCount > 0)
		{
			// trim to up to specified limit
			clips = clips.Take(MaxCount).ToList();
		}
		return clips.Count > 0 ? clips : new List<Record>();
	}

	public async Task<LeaderboardPage> GetLeaderboardBySlugAsync(int PageIndex)
	{
		var page = await FetchLeaderboardAsync("slug=", PageIndex).ConfigureAwait(false);
		return page;
	}

	public async Task<LeaderboardPage> GetLeaderboardByIdAsync(int PageNumber)
	{
		var page = await FetchLeaderboardAsync("id=", PageNumber).ConfigureAwait(false);
		return page;
	}

	public async Task<ResourceInfo> GetResourceInfoAsync()
	{
		var url = "";
		var result = await GetAsync<ResourceInfo>(url).ConfigureAwait(false);
		return result;
	}
}
