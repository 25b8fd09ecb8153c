	/*
	 * Fetches Twitch data through the shared SendTwitchRequest helper. Emote lookup splits the ids
	 * into chunks of 25, builds a repeated id query for each chunk and gathers every chunk's data
	 * into one list. The other methods pass a fixed or segment-built url, or forward to
	 * FetchItems, and return the typed result.
	 */
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;
	using Newtonsoft.Json.Linq;
	using Serilog.Core;
	using Twitch.Common.Models;
	using Twitch.Common.Models.Api;
	using Twitch.Common.Models.Responses;

	public partial class TwitchApiClient
	{
		public async Task<List<TwitchApiEmote>> GetEmotes(List<string> ids)
		{
			List<TwitchApiEmote> results = new List<TwitchApiEmote>();
			foreach (var chunk in EnumerableBatcher.Chunk(ids, 25))
			{
				// Skipping empty chunks avoids sending a request whose query is only "id=".
				if (!chunk.Any())
				{
					continue;
				}
				// Joining with "&id=" puts the separator only between ids, so the first id gets
				// its "id=" prefix added; for "a","b" this gives "id=a&id=b".
				string arg = "id=" + string.Join("&id=", chunk).TrimStart(new char[] { '&' });
				var response = await SendTwitchRequest<TwitchResponse<TwitchApiEmote>>($"https://api.twitch.tv/helix/chat/emotes?{arg}").ConfigureAwait(false);
				if (response.Data.Count > 0)
				{
					results.AddRange(response.Data);
				}
			}
			// If no chunk returns data, the result is an empty list, not null.
			return results;
		}
		public async Task<EventSubResponse> SendTwitchRequest()
		{
			string url = "";
			return await SendTwitchRequest<EventSubResponse>(url).ConfigureAwait(false);
		}
		/// <summary>
		/// Only the count is used here: the list entries are ignored, and a missing total becomes
		/// 0.
		/// </summary>
		public async Task<int> RunAuthRequest(string segment)
		{
			string url = "" + segment + "";
			var response = await SendTwitchRequest<TwitchTotalResponse<List<TwitchListEntry>>>(url).ConfigureAwait(false);
			return response.Total.GetValueOrDefault();
		}
		public async Task<List<ApiItem>> GetEmoteList(string firstArg, string secondArg, string thirdArg)
		{
			return await FetchItems(firstArg, secondArg, thirdArg, "").ConfigureAwait(false);
		}
	}
