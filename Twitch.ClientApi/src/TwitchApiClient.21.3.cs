/*
 * Builds request URLs from the caller's arguments and passes them to the class's shared
 * GetListAsync and GetResponseAsync helpers, returning what those helpers parse. FetchItem also
 * narrows the returned list to one item.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<List<Prediction>> FetchChannelPredictions(string user)
	{
		// The channel login is placed inside fixed query text, so the request targets whichever
		// channel the caller names.
		var url = "https://gql.twitch.tv/gql/event-predictions?operationName=ChannelPredictionsPage&variables=%7B%22channelLogin%22%3A%22" + user + "%22%2C%22recentlyEndedPredictionCount%22%3A1%7D&extensions=%7B%22persistedQuery%22%3A%7B%22version%22%3A1%2C%22sha256Hash%22%3A%2240a4b340eac3533629c18d9c7d2983e5dc8e7034d1636b4709122d75c05312b4%22%7D%7D";
		return await GetListAsync<Prediction>(url, -1).ConfigureAwait(false);
	}

	public async Task<ApiItem> FetchItem(string first, string second, string third)
	{
		var url = string.Concat(new string[] { "", first, "", second, "", third });
		var items = await GetListAsync<ApiItem>(url, -1).ConfigureAwait(false);
		// An empty list and a list of several items both return null. For example, a two-item list
		// yields null, not its first entry.
		if (items.Count != 1)
		{
			return null;
		}
		return items[0];
	}

	public async Task<List<ApiItem>> FetchItems(string first, string second, string third, string fourth)
	{
		// The four parts are joined in argument order to form the URL.
		var url = string.Concat(new string[] { "", first, "", second, "", third, "", fourth, "" });
		return await GetListAsync<ApiItem>(url, -1).ConfigureAwait(false);
	}

	public async Task<ApiResponse> FetchResponse()
	{
		return await GetResponseAsync("").ConfigureAwait(false);
	}
}
