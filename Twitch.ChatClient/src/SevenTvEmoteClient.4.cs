/*
 * Loads emote tables over HTTP and answers lookups by emote code. ProcessMessage stores the
 * channel id. RunAsync then fills two name-keyed dictionaries, one from a global list and one from
 * a per-channel list. TryParse reads both dictionaries, so a lookup made while RunAsync is
 * refreshing them can miss entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

public class SevenTvEmoteClient : IMessageParser
{
	private const string BaseUrl = "https://api.7tv.app/v2/";

	private static readonly JsonSerializer Serializer = new JsonSerializer();

	private readonly HttpClient _httpClient;
	private readonly Dictionary<string, MediaItem> _globalEmotes;
	private readonly Dictionary<string, MediaItem> _channelEmotes;
	private string _channelId;
	private string _channelName;

	public SevenTvEmoteClient()
	{
		var httpClient = new HttpClient();
		httpClient.BaseAddress = new Uri(Module.q<string>(1143052080));
		this._httpClient = httpClient;
		this._channelEmotes = new Dictionary<string, MediaItem>();
		this._globalEmotes = new Dictionary<string, MediaItem>();
	}

	~SevenTvEmoteClient()
	{
		_httpClient.Dispose();
	}

	public string ServiceName
	{
		get
		{
			return Module.r<string>(-1252409543);
		}
	}

	/// <summary>
	/// Only stores its arguments. RunAsync reads _channelId to build the channel request, so call
	/// this first or that request path has no id in it.
	/// </summary>
	public void ProcessMessage(string channelId, string channelName)
	{
		this._channelId = channelId;
		this._channelName = channelName;
	}

	public async Task RunAsync()
	{
		// Clearing both tables up front means a failed or non-success request leaves that table
		// empty instead of holding the previous results.
		_globalEmotes.Clear();
		_channelEmotes.Clear();

		// Each request has its own try block, so a failed global fetch does not prevent the
		// channel fetch.
		try
		{
			HttpResponseMessage response = await _httpClient.GetAsync(Module.q<string>(1919446135));
			if (response.IsSuccessStatusCode)
			{
				using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
				using (StreamReader streamReader = new StreamReader(stream))
				using (JsonTextReader jsonTextReader = new JsonTextReader(streamReader))
				{
					List<ImageInfo> emotes = Serializer.Deserialize<List<ImageInfo>>(jsonTextReader);
					_globalEmotes.Clear();
					foreach (ImageInfo emote in emotes)
					{
						MediaItem value = new MediaItem();
						value.Name = emote.Name;
						// Urls is a list of URL lists, and the last string of the last list is
						// used: [[a,b],[c,d]] gives d. An emote with no lists is logged and
						// skipped.
						List<string> urls = emote.Urls.LastOrDefault();
						if (urls == null)
						{
							Log.Error(Module.p<string>(350396555) + emote.Name + Module.r<string>(-1058659695));
							continue;
						}
						value.ImageUrl = urls.Last();
						value.Type = Module.o<string>(-1813170451);
						// When two emotes share a name, the first one added is kept.
						if (!_globalEmotes.ContainsKey(emote.Name))
						{
							_globalEmotes.Add(emote.Name, value);
						}
					}
				}
			}
		}
		catch (ArgumentNullException exceptionSource)
		{
			// A null Urls makes LastOrDefault throw ArgumentNullException, which ends up here and
			// stops the loop, keeping only the emotes added before it.
			Log.Error(exceptionSource, Module.o<string>(1455689269));
		}
		catch (HttpRequestException exceptionSource2)
		{
			Log.Error(exceptionSource2, Module.q<string>(-1427314966));
		}
		catch (WebException exceptionSource3)
		{
			Log.Error(exceptionSource3, Module.o<string>(1455689269));
		}

		try
		{
			HttpResponseMessage response = await _httpClient.GetAsync(Module.r<string>(1016167760) + this._channelId + Module.r<string>(-1155534619));
			if (response.IsSuccessStatusCode)
			{
				using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
				using (StreamReader streamReader = new StreamReader(stream))
				using (JsonTextReader jsonTextReader = new JsonTextReader(streamReader))
				{
					List<ImageInfo> emotes = Serializer.Deserialize<List<ImageInfo>>(jsonTextReader);
					_channelEmotes.Clear();
					foreach (ImageInfo emote in emotes)
					{
						MediaItem value = new MediaItem();
						value.Name = emote.Name;
						List<string> urls = emote.Urls.LastOrDefault();
						if (urls == null)
						{
							Log.Error(Module.r<string>(89361854) + emote.Name + Module.r<string>(-1058659695));
							continue;
						}
						value.ImageUrl = urls.Last();
						value.Type = Module.p<string>(-157392473);
						if (!_channelEmotes.ContainsKey(emote.Name))
						{
							_channelEmotes.Add(emote.Name, value);
						}
					}
				}
			}
		}
		catch (ArgumentNullException exceptionSource4)
		{
			Log.Error(exceptionSource4, Module.o<string>(146897045));
		}
		catch (HttpRequestException exceptionSource5)
		{
			Log.Error(exceptionSource5, Module.o<string>(146897045));
		}
		catch (WebException exceptionSource6)
		{
			Log.Error(exceptionSource6, Module.p<string>(597211255));
		}
	}

	/// <summary>
	/// Global emotes take priority, so a code present in both tables resolves to the global entry.
	/// On a miss in both, emote is left at its default value and false is returned.
	/// </summary>
	public bool TryParse(string code, out MediaItem emote)
	{
		if (this._globalEmotes.TryGetValue(code, out emote))
		{
			return true;
		}
		return this._channelEmotes.TryGetValue(code, out emote);
	}
}
