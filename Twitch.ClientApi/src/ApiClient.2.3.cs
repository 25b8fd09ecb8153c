/*
 * Two private helpers build request URLs and load lists through FetchListAsync: one keeps only
 * each record's outcome_id, the other queries by key, optional date range and page size, then
 * fetches everything or a capped number of items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

public partial class ApiClient
{
    private async Task<List<string>> GetOutcomeIdsAsync(string channelName)
	{
		return (await FetchListAsync<OutcomeRecord>(Module.r<string>(570052916) + channelName + Module.o<string>(-1010415898), -1).ConfigureAwait(false)).Select((OutcomeRecord x) => x.outcome_id).ToList();
	}

	private async Task<List<FeedItem>> GetItemsAsync(string key, DateTime startDate = default(DateTime), DateTime endDate = default(DateTime), int limit = -1)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add(Module.r<string>(1824743484), key);
		// A range is sent only when both dates are set.
		if (startDate != default(DateTime) && endDate != default(DateTime))
		{
			dictionary.Add(Module.s<string>(390434136), startDate.ToString(Module.o<string>(-1573824619), DateTimeFormatInfo.InvariantInfo));
			dictionary.Add(Module.o<string>(-914339731), endDate.ToString(Module.r<string>(-57081225), DateTimeFormatInfo.InvariantInfo));
		}
		// Limits 0 to 89 request ten extra rows, so limit 5 asks for 15; -1, other negatives and
		// 90 up ask for 100.
		int pageSize = (limit > -1 && limit < 90) ? limit + 10 : 100;
		dictionary.Add(Module.p<string>(1555625658), pageSize.ToString());
		string url = Module.p<string>(1955150403) + QueryBuilder.ToQueryString(dictionary);
		List<FeedItem> result;
		if (limit == -1)
		{
			result = await FetchListAsync<FeedItem>(url, -1).ConfigureAwait(false);
		}
		else
		{
			// Zero and negative limits other than -1 return an empty list without fetching.
			if (limit <= 0)
			{
				return new List<FeedItem>();
			}
			// Take trims any overshoot from the padded page size.
			result = (await FetchListAsync<FeedItem>(url, limit).ConfigureAwait(false)).Take(limit).ToList();
		}
		return result.Count > 0 ? result : new List<FeedItem>();
	}
}
