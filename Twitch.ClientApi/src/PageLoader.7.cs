/*
 * Builds request paths from resource strings and caller arguments, then passes them to the class's
 * shared request helpers, which return typed results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class PageLoader
{
	public async Task<LeaderboardPage> FetchLeaderboardPageAsync(int recordId, string label)
	{
		// The current UTC time is formatted first so it can go into the path as the third format
		// argument, after the record id and label.
		string timestamp = string.Format(Module.o<string>(-730530619), DateTime.UtcNow);
		string path = string.Format(Module.r<string>(712750964), recordId, label, timestamp);

		return await _4Q0BCboboDjZWKOqUrJibmqhcIh<LeaderboardPage>(path).ConfigureAwait(false);
	}

	public async Task<List<CacheItem2>> LoadCacheItemsAsync(string id)
	{
		// The same id is written into the path twice, once after each resource string.
		string path = Module.s<string>(2112278295) + id + Module.q<string>(2019306698) + id;

		return await _EnLI3LbMYQ8RvZU0lCcw5eOzbDk<CacheItem2>(path, -1).ConfigureAwait(false);
	}

	public async Task<List<ListItem>> LoadListItemsAsync(string first, string second, string third)
	{
		return await _leDskYato6yyM64MNxfOFsSrcxf(first, second, third, Module.s<string>(-48129126))
			.ConfigureAwait(false);
	}

	public async Task<List<Item2>> CollectItemsAsync(string prefix)
	{
		List<Item2> collectedItems = new List<Item2>();
		ApiResponse3<Item2> response;

		// Each pass sends the same path again, and the loop ends at the first response whose list
		// is empty.
		while ((response = await _4Q0BCboboDjZWKOqUrJibmqhcIh<ApiResponse3<Item2>>(
				   Module.s<string>(-949203759) + prefix).ConfigureAwait(false))
			   ._1wW7HhmavuxzLVYAoCjFwkIhNeK.Count > 0)
		{
			collectedItems.AddRange(response._1wW7HhmavuxzLVYAoCjFwkIhNeK);
		}

		// This is an empty list if the first response has no items.
		return collectedItems;
	}
}
