/*
 * Fetches single records from a JSON API by joining fixed path segments from Module with the
 * caller's keys. Each request goes through the shared GetJsonAsync or GetListAsync helpers. Only
 * the first element of the returned collection is kept, and null is returned when nothing came
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models;
using Twitch.Common.Models.Api.V5;
using Twitch.Common.Models.Api.Helix;
using Serilog;
using Resources;

public partial class PageLoader
{
	public async Task<Item> GetItemAsync(string firstKey, string secondKey)
	{
		string requestUri = Module.p<string>(-1295329074) + firstKey + Module.o<string>(-126928638) + secondKey;
		ApiResponse3<Item> obj = await GetJsonAsync<ApiResponse3<Item>>(requestUri).ConfigureAwait(continueOnCapturedContext: false);
		// Only the first element is kept, and FirstOrDefault gives null when Data is empty.
		return obj.Data.FirstOrDefault();
	}

	public async Task<Entry> GetEntryAsync(string key)
	{
		string requestUri = Module.r<string>(1496848112) + key + Module.o<string>(-561963482);
		ApiResponse2<List<Entry>> obj = await GetJsonAsync<ApiResponse2<List<Entry>>>(requestUri).ConfigureAwait(continueOnCapturedContext: false);
		return obj.Data.FirstOrDefault();
	}

	public async Task<ListItem2> GetListItem2Async(string key)
	{
		string requestUri = Module.s<string>(705093221) + key + Module.p<string>(-58810082);
		ApiResponse2<List<ListItem2>> obj = await GetJsonAsync<ApiResponse2<List<ListItem2>>>(requestUri).ConfigureAwait(continueOnCapturedContext: false);
		return obj.Data.FirstOrDefault();
	}

	public async Task<Order> GetOrderAsync(string key)
	{
		string requestUri = Module.o<string>(-451482914) + key;
		List<Order> list = await GetListAsync<Order>(requestUri, -1).ConfigureAwait(continueOnCapturedContext: false);
		// This explicit count check returns null for an empty list, the same result FirstOrDefault
		// gives in the other methods.
		if (list.Count > 0)
		{
			return list[0];
		}
		return null;
	}
}
