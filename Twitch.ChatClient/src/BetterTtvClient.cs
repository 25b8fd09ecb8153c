/*
 * Loads BetterTTV global and per-channel emotes over HTTP and resolves chat words to emote items.
 * SetContext must store the channel id before LoadEmoteSetsAsync runs, because the channel request
 * path is built from it. Each of the two code-keyed dictionaries is cleared only when its own
 * request succeeds. TryGetSet checks the global set first, so a global code wins over a channel or
 * shared emote with the same text.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

public class BetterTtvClient :
	IEmoteResolver
{
	private readonly Dictionary<string, EmoteItem> _globalEmotes;
	private readonly Dictionary<string, EmoteItem> _userEmotes;

	private const string BaseUrl =
		"https://api.betterttv.net/3/cached/";

	private readonly HttpClient _httpClient;
	private string _channelId;

	public string ProviderName
	{
		get
		{
			return null;
		}
	}

	public BetterTtvClient()
	{
		_globalEmotes = new Dictionary<string, EmoteItem>();
		_userEmotes = new Dictionary<string, EmoteItem>();
		_httpClient =
			new HttpClient { BaseAddress = new Uri("https://api.betterttv.net/3/cached/")};
	}

	~BetterTtvClient()
	{
		_httpClient.Dispose();
	}

	public void SetContext(
		string channelName,
		string channelId
	)
	{
		_channelId = channelId;
	}

	public async Task LoadEmoteSetsAsync()
	{
		var a = await _httpClient.GetAsync("emotes/global/");
		if (a.IsSuccessStatusCode)
		{
			var a2 = await a.Content.ReadAsStringAsync();
			var deserializeObject = JsonConvert.DeserializeObject<List<Emote2>>(a2);
			// Clearing only after a successful response means a failed request leaves the previous
			// global set in place.
			_globalEmotes.Clear();
			foreach (var emote in deserializeObject)
			{
				// The first occurrence of a code is kept and later ones are logged and skipped,
				// because Dictionary.Add throws on a repeated key.
				if (_globalEmotes.ContainsKey(emote.Code))
				{
					Log.Error("BTTV Channel emotes found [" + emote.Code + "]");
					continue;
				}

				var value = new EmoteItem
				{
					Name = emote.Code,
					ImageUrl =
						"https://cdn.betterttv.net/emote/" + emote.Id + "/3x",
					ItemType = "bttv"
				};
				_globalEmotes.Add(emote.Code, value);
			}
		}

		var a3 = await _httpClient.GetAsync("users/twitch/" + _channelId);
		if (a3.IsSuccessStatusCode)
		{
			var a4 = await a3.Content.ReadAsStringAsync();
			var emoteSet = JsonConvert.DeserializeObject<EmoteSet2>(a4);
			_userEmotes.Clear();
			foreach (var channelEmote in emoteSet.ChannelEmotes)
			{
				var value2 = new EmoteItem
				{
					Name = channelEmote.Code,
					ImageUrl =
						"https://cdn.betterttv.net/emote/" + channelEmote.Id + "/3x",
					ItemType = "bttv"
				};
				if (!_userEmotes.ContainsKey(channelEmote.Code))
				{
					_userEmotes.Add(channelEmote.Code, value2);
				}
				else
				{
					Log.Error("BTTV Global emotes found [" + channelEmote.Code + "]");
				}
			}

			// Channel emotes go in before shared ones, so a channel code shadows a shared emote
			// with the same code.
			foreach (var sharedEmote in emoteSet.SharedEmotes)
			{
				var value3 = new EmoteItem
				{
					Name = sharedEmote.Code,
					ImageUrl =
						"https://cdn.betterttv.net/emote/" + sharedEmote.Id + "/3x",
					ItemType = "bttv"
				};
				if (!_userEmotes.ContainsKey(sharedEmote.Code))
				{
					_userEmotes.Add(sharedEmote.Code, value3);
				}
				else
				{
					Log.Error("BTTV EMoji emotes found [" + sharedEmote.Code + "]");
				}
			}
		}
	}

	public bool TryGetSet(string keyword, out EmoteItem bttvEmote)
	{
		if (_globalEmotes.TryGetValue(keyword, out bttvEmote))
		{
			return true;
		}

		// If neither set holds the keyword, bttvEmote is left at its default and false is
		// returned.
		return _userEmotes.TryGetValue(keyword, out bttvEmote);
	}
}
