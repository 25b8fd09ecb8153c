/*
 * Gathers paged API lists by following a response cursor appended to the channel-name key as
 * "&after=", and fetches cached items from URLs built from a host and path or a route.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

public partial class PageLoader
{
	/// <summary>
	/// Get all pages of a list by following the pagination cursor
	/// </summary>
	async Task<List<T>> GetPages<T>(string channelName, int maxCount)
	{
		var pages = new List<T>();
		string baseUrl = string.Empty;
		string cacheKey = channelName ?? "";
		bool multiplePages;

		do
		{
			ApiResponse<List<T>> result;
			try
			{
				result = await GetJsonAsync<ApiResponse<List<T>>>(cacheKey);
			}
			catch (ApiException2 ex)
			{
				// A server error ends paging early and returns whatever pages were already
				// collected; any other API error propagates.
				if (ex.GetStatusCode() == HttpStatusCode.InternalServerError)
				{
					return pages;
				}
				throw;
			}

			if (result.Pagination != null && result.Pagination.TryGetValue("cursor", out baseUrl))
			{
				cacheKey = channelName + "&after=" + baseUrl;
				// Paging continues only while a cursor exists and the latest page held items, so
				// an empty page ends the loop.
				multiplePages = result.Data != null && result.Data.Count != 0;
			}
			else
			{
				multiplePages = false;
			}

			if (result.Data != null)
			{
				pages.AddRange(result.Data);
			}
			else
			{
				Log.Debug("Getting subscriber page " + cacheKey);
			}

			// A maxCount below 1 means no limit; with maxCount 50 and 20-item pages, paging stops
			// after the third page with all 60 items kept.
			if (maxCount >= 1 && pages.Count >= maxCount)
			{
				break;
			}
		} while (!string.IsNullOrEmpty(baseUrl) && multiplePages);

		return pages;
	}

	/// <summary>
	/// Get the first item found at the given host and path
	/// </summary>
	async Task<CachedItem> GetFirstItem(string host, string path)
	{
		List<CachedItem> items = await GetListAsync<CachedItem>(Module.LookupString<string>(189897585) + host + Module.LookupBase<string>(782282786) + path, -1).ConfigureAwait(false);
		// Yields null rather than throwing when the list is empty.
		return items.Count > 0 ? items[0] : null;
	}

	/// <summary>
	/// Get all items of a route
	/// </summary>
	async Task<List<CachedItem>> GetItems(string route)
	{
		return await GetListAsync<CachedItem>(Module.LookupString<string>(189897585) + route + Module.LookupPrefix<string>(-131834251), -1).ConfigureAwait(false);
	}
}
