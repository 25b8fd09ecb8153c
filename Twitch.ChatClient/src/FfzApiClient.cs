/*
 * Downloads FrankerFaceZ emote catalogs over HTTP and keeps them in two name-keyed tables for
 * lookup. SetContext stores the channel id and name, which LoadEmoteSetsAsync needs before it
 * queries the room endpoint. Loading fills global emotes from the default sets first, then channel
 * emotes from the room's own set. TryGetSet then resolves a name against both tables. The listed
 * network exceptions are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using Twitch.ClientApi;
using Twitch.Common;

public class FfzApiClient : IEmoteResolver
{
	/// <summary>
	/// Relative paths such as "set/global" resolve against this base, and the trailing slash keeps
	/// "v1/" in the final URL.
	/// </summary>
	private const string _FFZAPIBaseAddress = "https://api.frankerfacez.com/v1/";
	private readonly HttpClient _httpClient;
	private readonly Dictionary<string, Emote> _globalEmotes;
	private readonly Dictionary<string, Emote> _channelEmotes;
	private string _channelName;
	private string _channelId;
	
	public FfzApiClient()
	{
		_httpClient = new HttpClient();
		_httpClient.BaseAddress = new Uri(_FFZAPIBaseAddress);
		
		_globalEmotes  = new Dictionary<string, Emote>();
		_channelEmotes = new Dictionary<string, Emote>();
	}

	~FfzApiClient()
	{
		_httpClient.Dispose();
	}

	public string ServiceName
	{
		get { return "FrankerFaceZ"; }
	}

	/// <summary>
	/// Call before LoadEmoteSetsAsync: chId builds the room path, and chName must match the
	/// returned room name or channel emotes stay empty.
	/// </summary>
	public void SetContext(string chId, string chName)
	{
		_channelName = chName;
		_channelId   = chId;
	}

	public async Task LoadEmoteSetsAsync()
	{
		// Both tables are cleared first, so a reload never mixes old and new entries, even when a
		// request then fails.
		_globalEmotes.Clear();
		_channelEmotes.Clear();

		try
		{
			string globalApiEndpoint  = "set/global";
			HttpResponseMessage responseMessage = await _httpClient.GetAsync(globalApiEndpoint);
			if (responseMessage.IsSuccessStatusCode)
			{
				string responseText    = await responseMessage.Content.ReadAsStringAsync();
				EmoteCatalog emoteData = JsonConvert.DeserializeObject<EmoteCatalog>(responseText);
				_globalEmotes.Clear();
				// Only sets listed as default are read; their ids are ints here but string keys in
				// Sets, hence ToString.
				foreach (int internalSetId in emoteData.DefaultSets)
				{
					if (emoteData.Sets.ContainsKey(internalSetId.ToString()))
					{
						foreach (Emote3 emote in emoteData.Sets[internalSetId.ToString()].Emoticons)
						{
							Emote globalEmote = new Emote();
							globalEmote.Name = emote.Name;
							globalEmote.ImageUrl = "https://" + System.Linq.Enumerable.Last<KeyValuePair<string, string>>(emote.Urls).Value.TrimStart('/');
							globalEmote.ItemType = "global";
							
							// The first emote with a given name wins; later duplicates are logged
							// and dropped.
							if (! _globalEmotes.ContainsKey(emote.Name))
								_globalEmotes.Add(emote.Name, globalEmote);
							else
								Log.Error("Duplicated global emote '" + emote.Name + "'");
						}
					}
				}
			}
		}
		catch (System.Net.WebException ex)
		{
			Log.Error(ex, "WebClient error");
		}
		catch (TaskCanceledException ex)
		{
			Log.Error(ex, "WebClient error");
		}
		catch (HttpRequestException ex)
		{
			Log.Error(ex, "WebClient error");
		}

		try
		{
			string channelEndpoint = "room/id/" + _channelId;
			HttpResponseMessage responseMessage = await _httpClient.GetAsync(channelEndpoint);
			if (responseMessage.IsSuccessStatusCode)
			{
				string responseText = await responseMessage.Content.ReadAsStringAsync();
				EmoteRoom roomData = JsonConvert.DeserializeObject<EmoteRoom>(responseText);
				// The room is used only if its name equals the stored channel name exactly, with
				// case mattering.
				if (roomData.Room.Name == _channelName)
				{
					if (roomData.SetsMap.ContainsKey(roomData.Room.Set.ToString()))
					{
						_channelEmotes.Clear();
						foreach (Emote3 emote in roomData.SetsMap[roomData.Room.Set.ToString()].Emoticons)
						{
							Emote channelEmote = new Emote();
							channelEmote.Name = emote.Name;
							channelEmote.ImageUrl = "https://" + System.Linq.Enumerable.Last<KeyValuePair<string, string>>(emote.Urls) .Value.TrimStart('/');
							channelEmote.ItemType = "channel";
							if (!_channelEmotes.ContainsKey(emote.Name))
								_channelEmotes.Add(emote.Name, channelEmote);
							else
								Log.Error("Duplicated channel emote '" + emote.Name + "'");
						}
					}
				}
			}
		}
		catch (System.Net.WebException ex)
		{
			Log.Error(ex, "WebClient error");
		}
		catch (TaskCanceledException ex)
		{
			Log.Error(ex, "WebClient error");
		}
	}

	/// <summary>
	/// Global is checked first, so a global emote hides a channel emote of the same name.
	/// </summary>
	public bool TryGetSet(string name, out Emote emote)
	{
		if (_globalEmotes.TryGetValue(name, out emote))
		{
			return true;
		}
		if (_channelEmotes.TryGetValue(name, out emote))
		{
			return true;
		}

		return false;
	}
}
