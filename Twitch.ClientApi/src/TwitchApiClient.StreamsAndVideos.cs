/*
 * Builds request paths for the videos, streams, games and users endpoints and passes them to the
 * shared GetAsync or FetchListAsync helpers, returning the response's Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<List<Record>> LoadPagesAsync(List<String> keys)
	{
		// Joining ["", "id=5"] gives "&id=5", and TrimStart drops the leading ampersand, so the
		// path becomes videos/?id=5.
		String query = String.Join("&", keys).TrimStart('&');
		String path = "videos/?" + query;
		return await FetchListAsync<Record>(path, -1).ConfigureAwait(false);
	}

	public async Task<List<Item2>> FetchAllAsync()
	{
		List<Item2> results = new List<Item2>();
		ApiResponse3<Item2> response = await GetAsync<ApiResponse3<Item2>>("streams?").ConfigureAwait(false);
		if (response.Data.Count > 0)
			results.AddRange(response.Data);

		return results;
	}

	public async Task<List<Record2>> FetchItemsAsync()
	{
		String query = "streams?first=100";
		// Asks for up to 100 streams in one request and returns the response's own Data list when
		// it is non-empty.
		ApiResponse3<Record2> response = await GetAsync<ApiResponse3<Record2>>(query).ConfigureAwait(false);
		if (response.Data.Count > 0)
			return response.Data;
		return new List<Record2>();
	}

	public async Task<List<Entry>> BuildQueryAsync(String firstPart = null, String secondPart = null, String thirdPart = null)
	{
		// C# concatenation turns a null part into an empty string, so omitted names still send
		// empty name= parameters.
		ApiResponse3<Entry> response = await GetAsync<ApiResponse3<Entry>>("games?" + ("name=" + firstPart + "&name=" + secondPart + "&name=" + thirdPart)).ConfigureAwait(false);
		if (response.Data != null)
			return response.Data;
		return new List<Entry>();
	}

	public async Task<Item> ComposeQueryAsync(String firstKey = null, String otherKey = null, String secondKey = null)
	{
		// The keys are appended with no separator, so any & between parameters has to come from
		// the keys themselves.
		ApiResponse3<Item> response = await GetAsync<ApiResponse3<Item>>("users?"
			+ firstKey
			+ secondKey).ConfigureAwait(false);
		if (response.Data != null)
			return response.Data.FirstOrDefault();
		return null;
	}
}
