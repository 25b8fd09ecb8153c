/*
 * Loads emote tables from the 7TV v2 API and resolves emote codes against them. SetChannel stores
 * the channel name, which FetchEmotesAsync later puts into the channel request path, so it should
 * be called before fetching. FetchEmotesAsync empties both dictionaries, then fills the global
 * table and then the channel table from two separate requests. Each response is streamed into a
 * list of ImageInfo and turned into EmoteEntry records keyed by emote name. TryGetEmote reads both
 * tables, checking the global table first.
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

public class SevenTvEmoteClient : ApiClientBase
{
    private const string BaseUrl = "https://api.7tv.app/v2/";
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Keyed by emote name; filled only by FetchEmotesAsync from the global endpoint.
    /// </summary>
    private readonly Dictionary<string, EmoteEntry> _globalEmotes;
    /// <summary>
    /// Keyed by emote name; filled only by FetchEmotesAsync from the endpoint for _channelName.
    /// </summary>
    private readonly Dictionary<string, EmoteEntry> _channelEmotes;
    private string _channelName;
    private string _channelId;
    /// <summary>
    /// One serializer shared by every instance and used for both requests.
    /// </summary>
    private static readonly JsonSerializer Serializer = new JsonSerializer();

    public SevenTvEmoteClient()
    {
        _httpClient = new HttpClient();
        _httpClient.BaseAddress = new Uri("https://api.7tv.app/v2/");
        _globalEmotes = new Dictionary<string, EmoteEntry>();
        _channelEmotes = new Dictionary<string, EmoteEntry>();
    }

    /// <summary>
    /// The HttpClient is released here, only when this object is finalized.
    /// </summary>
    ~SevenTvEmoteClient()
    {
        _httpClient.Dispose();
    }

    public string ProviderName
    {
        get { return "7tv"; }
    }

    public void SetChannel(string channelName, string channelId)
    {
        this._channelName = channelName;
        this._channelId = channelId;
    }

    public async Task FetchEmotesAsync()
    {
        // Clearing before the requests means a failed or unsuccessful request leaves that table
        // empty rather than holding the previous results.
        _globalEmotes.Clear();
        _channelEmotes.Clear();
        try
        {
            HttpResponseMessage response = await _httpClient.GetAsync("emotes/global");
            if (response.IsSuccessStatusCode)
            {
                using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (StreamReader streamReader = new StreamReader(stream))
                using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
                {
                    // The body is read as a JSON array of ImageInfo objects.
                    List<ImageInfo> images = Serializer.Deserialize<List<ImageInfo>>(jsonReader);
                    _globalEmotes.Clear();
                    foreach (ImageInfo image in images)
                    {
                        EmoteEntry entry = new EmoteEntry();
                        entry._3PVcCAYnBOZcAuaGgZZgdndxfC = "1x";
                        // Only the first emote with a given name is kept; later ones with the same
                        // name are skipped.
                        if (!_globalEmotes.ContainsKey(image.Name))
                        {
                            entry._zZLoeE17lnL0LYdvUTIgiYbIo0d = image.Name;
                            // Takes the last inner list of Urls, then the last string in it: for
                            // Urls [[a, b], [c, d]] the stored URL is d. If Urls is empty the
                            // entry is not added and only the error below is logged.
                            List<string> urls = image.Urls.LastOrDefault();
                            if (urls != null)
                            {
                                entry._aJWUN6WBtZS9xPpsaJgww4PUTRe = urls.Last();
                                _globalEmotes.Add(image.Name, entry);
                                continue;
                            }
                            Log.Error("Emote with code " + image.Name + " has no full size URL. Using 1x-size as fallback.");
                        }
                    }
                }
            }
        }
        catch (ArgumentNullException ex)
        {
            Log.Error(ex, "One or more required configuration values for Twitch are missing.");
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "An error occurred while establishing connection for Twitch Channel Emote Resolver");
        }
        catch (WebException ex)
        {
            Log.Error(ex, "An error occurred while establishing connection for Twitch Channel Emote Resolver");
        }
        try
        {
            // A null or empty channel name yields the path "users//emotes".
            HttpResponseMessage response = await _httpClient.GetAsync("users/" + _channelName + "/emotes");
            if (response.IsSuccessStatusCode)
            {
                using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (StreamReader streamReader = new StreamReader(stream))
                using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
                {
                    List<ImageInfo> images = Serializer.Deserialize<List<ImageInfo>>(jsonReader);
                    // Same per-emote rules as the global loop: first name wins, last URL of the
                    // last list is stored.
                    _channelEmotes.Clear();
                    foreach (ImageInfo image in images)
                    {
                        EmoteEntry entry = new EmoteEntry();
                        entry._3PVcCAYnBOZcAuaGgZZgdndxfC = "1x";
                        if (!_channelEmotes.ContainsKey(image.Name))
                        {
                            entry._zZLoeE17lnL0LYdvUTIgiYbIo0d = image.Name;
                            List<string> urls = image.Urls.LastOrDefault();
                            if (urls != null)
                            {
                                entry._aJWUN6WBtZS9xPpsaJgww4PUTRe = urls.Last();
                                _channelEmotes.Add(image.Name, entry);
                                continue;
                            }
                            Log.Error("Emote with code " + image.Name + " has no full size URL. Using 1x-size as fallback.");
                        }
                    }
                }
            }
        }
        catch (ArgumentNullException ex)
        {
            Log.Error(ex, "One or more required configuration values for Twitch are missing.");
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "An error occurred while establishing connection for Twitch Channel Emote Resolver");
        }
        catch (WebException ex)
        {
            Log.Error(ex, "An error occurred while establishing connection for Twitch Channel Emote Resolver");
        }
    }

    /// <summary>
    /// Because the global table is checked first, a global emote hides a channel emote with the
    /// same code. On a miss, emote is left as the default value set by the failed TryGetValue.
    /// </summary>
    public bool TryGetEmote(string code, out EmoteEntry emote)
    {
        if (_globalEmotes.TryGetValue(code, out emote))
        {
            return true;
        }
        if (_channelEmotes.TryGetValue(code, out emote))
        {
            return true;
        }
        return false;
    }
}
