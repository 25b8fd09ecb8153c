/*
 * Three lookups each build a relative URL from an encoded string plus caller input, fetch through
 * the shared FetchItemsAsync or GetJsonAsync helpers, and reduce the reply to one result.
 * GetItemsAsync also sets IsActive flags on what it returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<List<ApiListItem>> GetItemsAsync(string key, bool refresh = false)
	{
		// The format receives the key and the negated refresh flag.
		string relativeUrl = string.Format(Module.o<string>(-170055548), key, !refresh);
		List<ApiListItem> items = await FetchItemsAsync<ApiListItem>(relativeUrl, -1).ConfigureAwait(false);
		List<ApiListItem> result;
		if (items.Count > 0)
		{
			// With refresh, only items whose Id appears in GetIdsAsync's list become active;
			// otherwise every fetched item does.
			if (refresh)
			{
				List<string> ids = await GetIdsAsync(key);
				if (ids.Any<string>())
				{
					foreach (ApiListItem item in items)
					{
						if (ids.Contains(item.Id))
						{
							item.IsActive = true;
						}
					}
				}
			}
			else
			{
				foreach (ApiListItem item2 in items)
				{
					item2.IsActive = true;
				}
			}
			result = items;
		}
		else
		{
			// An empty fetch yields a new empty list.
			result = new List<ApiListItem>();
		}
		return result;
	}

	public async Task<CharityData> CharityData(string id)
	{
		string relativeUrl = Module.r<string>(2057180728) + id;
		IEnumerable<CharityData> enumerable = await FetchItemsAsync<CharityData>(relativeUrl, -1).ConfigureAwait(false);
		CharityData result;
		// A null fetch gives null, and an empty one also gives null through FirstOrDefault.
		if (enumerable != null)
		{
			result = enumerable.FirstOrDefault<CharityData>();
		}
		else
		{
			result = null;
		}
		return result;
	}

	public async Task<ApiResponse2> GetByLoginAsync(string login)
	{
		string relativeUrl = Module.p<string>(1412697859) + login + Module.o<string>(-584372801) + login;
		ApiResponse3<ApiResponse2> response = await GetJsonAsync<ApiResponse3<ApiResponse2>>(relativeUrl).ConfigureAwait(false);
		ApiResponse2 result;
		// Exactly one match is required; zero or several log a warning and return null.
		if (response.Data.Count == 1)
		{
			result = response.Data.First<ApiResponse2>();
		}
		else
		{
			Log.Warning(Module.q<string>(-544310611) + login);
			result = null;
		}
		return result;
	}
}
