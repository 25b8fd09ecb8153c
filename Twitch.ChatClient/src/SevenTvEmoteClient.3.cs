/*
 * Fetches 7TV global and channel emotes over HTTP, stores each set in its own name-keyed
 * dictionary, and answers emote-name lookups from them. Notify must run before ConnectAsync so the
 * channel request carries the broadcaster id. ConnectAsync clears both maps, then loads global
 * emotes and then channel emotes. Each request has its own try block, so a failure in the first
 * still lets the second run. TryResolveChannel checks global emotes before channel emotes.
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

public class SevenTvEmoteClient : IChatClient
{
	/// <summary>
	/// The trailing slash matters: a relative path such as "v2/emotes/global" is appended after
	/// "api.7tv.app/" instead of replacing the last path segment.
	/// </summary>
	private const string BaseUrl = "https://api.7tv.app/";

	private static readonly JsonSerializer _serializer = new JsonSerializer();

	private readonly HttpClient _httpClient;

	private readonly Dictionary<string, ImageInfo> _globalEmotes;

	private readonly Dictionary<string, ImageInfo> _channelEmotes;

	private string _broadcasterId;

	private string _cacheDirectory;

	public SevenTvEmoteClient()
	{
		_httpClient = new HttpClient
		{
			BaseAddress = new Uri(BaseUrl)
		};
		_globalEmotes = new Dictionary<string, ImageInfo>();
		_channelEmotes = new Dictionary<string, ImageInfo>();
	}

	~SevenTvEmoteClient()
	{
		_httpClient.Dispose();
	}

	public string ProviderName()
	{
		return "7TV";
	}

	/// <summary>
	/// Only stores values; ConnectAsync reads _broadcasterId when it builds the channel URL.
	/// </summary>
	public void Notify(string broadcasterId, string cacheDirectory)
	{
		_broadcasterId = broadcasterId;
		_cacheDirectory = cacheDirectory;
	}

	public async Task ConnectAsync()
	{
		// Clearing up front means a failed or non-success response leaves that set empty rather
		// than holding emotes from an earlier connect.
		_globalEmotes.Clear();
		_channelEmotes.Clear();
		try
		{
			HttpResponseMessage httpResponseMessage = await _httpClient.GetAsync("v2/emotes/global");
			if (httpResponseMessage.IsSuccessStatusCode)
			{
				using Stream stream = await httpResponseMessage.Content.ReadAsStreamAsync().ConfigureAwait(continueOnCapturedContext: false);
				using JsonTextReader reader = new JsonTextReader(new StreamReader(stream));
				List<ImageInfo2> list = _serializer.Deserialize<List<ImageInfo2>>(reader);
				_globalEmotes.Clear();
				foreach (ImageInfo2 item in list)
				{
					ImageInfo value = new ImageInfo
					{
						Name = item.Name,
						Kind = "7TV",
						ImageUrl = item.Urls.LastOrDefault()?.Last()
					};
					// For duplicate names the first entry wins; any later one is logged and
					// dropped.
					if (!_globalEmotes.ContainsKey(item.Name))
					{
						_globalEmotes.Add(item.Name, value);
					}
					else
					{
						Log.Error("7TV - Failed to store global emote " + item.Name + " because a global emote with that name already exists.");
					}
				}
			}
		}
		catch (ArgumentNullException ex)
		{
			Log.Error(ex, "7TV - Failed to fetch channel and global emotes - THIS SHOULD NEVER HAPPEN. Contact devs.");
		}
		catch (HttpRequestException ex)
		{
			Log.Error(ex, "7TV - Error in 7tv PullEmotes");
		}
		catch (WebException ex)
		{
			Log.Error(ex, "7TV - 7tv emotes could not be downloaded.");
		}
		try
		{
			HttpResponseMessage httpResponseMessage = await _httpClient.GetAsync("v2/users/" + _broadcasterId + "/emotes");
			if (httpResponseMessage.IsSuccessStatusCode)
			{
				using Stream stream2 = await httpResponseMessage.Content.ReadAsStreamAsync().ConfigureAwait(continueOnCapturedContext: false);
				using JsonTextReader reader2 = new JsonTextReader(new StreamReader(stream2));
				List<ImageInfo2> list2 = _serializer.Deserialize<List<ImageInfo2>>(reader2);
				_channelEmotes.Clear();
				foreach (ImageInfo2 item2 in list2)
				{
					ImageInfo value2 = new ImageInfo
					{
						Name = item2.Name,
						Kind = "7TV",
						ImageUrl = item2.Urls.LastOrDefault()?.Last()
					};
					if (!_channelEmotes.ContainsKey(item2.Name))
					{
						_channelEmotes.Add(item2.Name, value2);
					}
					else
					{
						Log.Error("7TV - Failed to store channel emote " + item2.Name + " because a channel emote with that name already exists.");
					}
				}
			}
		}
		catch (ArgumentNullException ex)
		{
			Log.Error(ex, "7TV - Failed to fetch channel and global emotes - THIS SHOULD NEVER HAPPEN. Contact devs.");
		}
		catch (HttpRequestException ex)
		{
			Log.Error(ex, "7TV - Error in 7tv PullEmotes");
		}
		catch (WebException ex)
		{
			Log.Error(ex, "7TV - 7tv emotes could not be downloaded.");
		}
	}

	public bool TryResolveChannel(string emoteCode, out ImageInfo cacheElement)
	{
		// A name present in both sets resolves to the global entry. On a miss, cacheElement ends
		// as null and the method returns false.
		if (_globalEmotes.TryGetValue(emoteCode, out cacheElement))
		{
			return true;
		}
		if (_channelEmotes.TryGetValue(emoteCode, out cacheElement))
		{
			return true;
		}
		return false;
	}
}
