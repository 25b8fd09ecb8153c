using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	/// <summary>
	/// Gets the analytics report for the given id
	/// </summary>
	/// <param name="id">The id of the requested report</param>
	/// <returns>The requested report</returns>
	public async Task<AnalyticsReport> GetClipBatchAsync(int id)
	{
		// Both report methods make the same call with the same arguments, so for one id they
		// return the same report.
		return await GetAnalyticsReportAsync("", id).ConfigureAwait(false);
	}

	/// <summary>
	/// Gets the analytics report for the given id
	/// </summary>
	/// <param name="id">The id of the requested report</param>
	/// <returns>The requested report</returns>
	public async Task<AnalyticsReport> FetchItemByIdAsync(int id)
	{
		return await GetAnalyticsReportAsync("", id).ConfigureAwait(false);
	}

	/// <summary>
	/// Gets the names of the users matching the query
	/// </summary>
	/// <param name="query">The query appended to the request</param>
	/// <returns>The names found, or an empty list</returns>
	public async Task<IEnumerable<string>> FetchEmoteNamesAsync(string query)
	{
		// The query is appended exactly as given, with no escaping, so it must already be valid
		// for a URL.
		string url = "" + query;
		ApiResponse3<ChannelUser> response = await GetAsync<ApiResponse3<ChannelUser>>(url).ConfigureAwait(false);

		List<string> names;
		// When no users match, a new empty list is returned, so callers can enumerate the result
		// without a null check.
		if (response.Data.Count > 0)
		{
			names = response.Data.Select(user => user.Name).ToList();
		}
		else
		{
			names = new List<string>();
		}

		return names;
	}
}
