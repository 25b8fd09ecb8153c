/*
 * Downloads emote lists over HTTP and keeps them in two maps keyed by emote code. ProcessMessage
 * stores a channel id, RunAsync fetches the global list and then that channel's list, and TryParse
 * looks names up in both. TryParse finds nothing until RunAsync has filled the maps. Each map is
 * cleared and rebuilt only when its own request succeeds, so a failed request keeps the earlier
 * contents.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

public class BttvEmoteCache : IMessageParser
{
	/// <summary>
	/// Read on every access, but the constructor reads it only once, so changing the variable later
	/// does not move the client.
	/// </summary>
	private static string BaseUrl => Environment.GetEnvironmentVariable("BTTV_API_URL") ?? "https://api.betterttv.net/3/cached/";

	private readonly HttpClient _client;
	private readonly Dictionary<string, MediaItem> _globalEmotes;
	private readonly Dictionary<string, MediaItem> _channelEmotes;
	private string _channelId;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string GetBaseUrl()
	{
		return BaseUrl;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public BttvEmoteCache()
	{
		var httpClient = new HttpClient();
		// Relative paths such as "emotes/global" are appended to this base because it ends in a
		// slash; a value without one would lose its last segment.
		httpClient.BaseAddress = new Uri(BaseUrl);

		_client = httpClient;
		_globalEmotes = new Dictionary<string, MediaItem>();
		_channelEmotes = new Dictionary<string, MediaItem>();
	}

	~BttvEmoteCache()
	{
		_client.Dispose();
	}

	public void ProcessMessage(string platformName, string channelId)
	{
		_channelId = channelId;
	}

	public async Task RunAsync()
	{
		var response = await _client.GetAsync($"emotes/global");
		if (response.IsSuccessStatusCode)
		{
			var content = await (response.Content.ReadAsStringAsync());
			var emotes = JsonConvert.DeserializeObject<List<Emote>>(content);

			// Clearing comes after the success check, so a failed request keeps the previous
			// global map.
			_globalEmotes.Clear();

			foreach (var emote in emotes)
			{
				var emoteObject = new MediaItem
				{
					Name = emote.Code
				};

				// The first entry with a given code wins; later duplicates are logged and dropped.
				if (_globalEmotes.ContainsKey(emote.Code)) {
					Log.Error("Duplicate key " + emote.Code);
				} else {
					_globalEmotes.Add(emote.Code, emoteObject);
				}

				emoteObject.ImageUrl = $"https://cdn.betterttv.net/emote/{emote.Id}/1x";
				emoteObject.Type = "png";
			}
		}

		// This runs even when the global request failed. If ProcessMessage has not set _channelId,
		// the path becomes "users/twitch/".
		response = await (_client.GetAsync($"users/twitch/{_channelId}"));
		if (response.IsSuccessStatusCode)
		{
			var content = await (response.Content.ReadAsStringAsync());
			var channelEmotes = JsonConvert.DeserializeObject<EmoteGroup>(content);

			_channelEmotes.Clear();

			foreach (var emote in channelEmotes.ChannelEmotes)
			{
				var emoteObject = new MediaItem
				{
					Name = emote.Code
				};

				if (_channelEmotes.ContainsKey(emote.Code)) {
					Log.Error("Duplicate key " + emote.Code);
				} else {
					_channelEmotes.Add(emote.Code, emoteObject);
				}

				emoteObject.ImageUrl = $"https://cdn.betterttv.net/emote/{emote.Id}/1x";
				emoteObject.Type = "png";
			}

			// Shared emotes go into the same map as channel emotes, so a shared code that matches
			// a channel code is logged and skipped.
			foreach (var emote in channelEmotes.SharedEmotes)
			{
				var emoteObject = new MediaItem
				{
					Name = emote.Code
				};

				if (_channelEmotes.ContainsKey(emote.Code)) {
					Log.Error("Duplicate key " + emote.Code);
				} else {
					_channelEmotes.Add(emote.Code, emoteObject);
				}

				emoteObject.ImageUrl = $"https://cdn.betterttv.net/emote/{emote.Id}/1x";
				emoteObject.Type = "png";
			}

		}
	}

	public bool TryParse(string name, out MediaItem emote)
	{
		// Global is checked first, so a code present in both maps returns the global entry.
		if (!_globalEmotes.TryGetValue(name, out emote))
		{
			if (!_channelEmotes.TryGetValue(name, out emote))
			{
				return false;
			}

			return true;
		}

		return true;
	}
}
