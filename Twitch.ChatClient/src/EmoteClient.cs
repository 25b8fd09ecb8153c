/*
 * Loads emote name-to-image maps from a remote JSON API and answers lookups by emote name.
 * JoinChannel has to be called before LoadAssets, because the channel request uses the stored
 * channel name and its reply is checked against the stored login. LoadAssets fills a global map
 * and a channel map, each in its own try block, so a failed global request still lets the channel
 * request run. TryParseEmotes then searches both maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

public class EmoteClient : ChatClient
{
    private const string BaseUrl = "https://api.frankerfacez.com/v1/";

    private readonly HttpClient _httpClient;

    /// <summary>
    /// Both maps are keyed by emote name. When a name repeats, the first entry is kept and each
    /// later one is only logged.
    /// </summary>
    private readonly Dictionary<string, MediaAsset> _globalEmoticons;
    private readonly Dictionary<string, MediaAsset> _emoticons;

    private string _channelName;
    private string _channelLogin;

    public EmoteClient()
    {
        _httpClient = new HttpClient();
        _httpClient.BaseAddress = new Uri(BaseUrl);

        _globalEmoticons = new Dictionary<string, MediaAsset>();
        _emoticons = new Dictionary<string, MediaAsset>();
    }

    ~EmoteClient()
    {
        _httpClient.Dispose();
    }

    public string Name => "FFZ";

    public void JoinChannel(string channelName, string channelLogin)
    {
        _channelName = channelName;
        _channelLogin = channelLogin;
    }

    /// <summary>
    /// Both maps are emptied before any request, so a request that fails or returns a non-success
    /// status leaves its map empty.
    /// </summary>
    public async Task LoadAssets()
    {
        _globalEmoticons.Clear();
        _emoticons.Clear();

        try
        {
            // Загружаем смайл
            var getEmot = await _httpClient.GetAsync("set/global");

            if (getEmot.IsSuccessStatusCode)
            {
                var emotString = await getEmot.Content.ReadAsStringAsync();

                var ffzEmotList = JsonConvert.DeserializeObject<EmoteSetIndex>(emotString);

                _globalEmoticons.Clear();

                // Only sets whose ids appear in DefaultSets are loaded. A default id with no
                // matching key in Sets is skipped.
                foreach (var idSet in ffzEmotList.DefaultSets)
                {
                    if (!ffzEmotList.Sets.ContainsKey(idSet.ToString())) continue;

                    foreach (var emot in ffzEmotList.Sets[idSet.ToString()].Emoticons)
                    {
                        var emotChat = new MediaAsset();

                        emotChat.Name = emot.Name;
                        // The last entry of Urls is used, and "https:" is put in front of its
                        // value, so a value starting with "//" becomes a full https address.
                        emotChat.ImageUrl = "https:" +
                                            emot.Urls.Last().Value;
                        emotChat.Source = "FFZ";

                        if (_globalEmoticons.ContainsKey(emot.Name))
                            Log.Error("FFZ: emote " + emot.Name + " already exists");
                        else
                            _globalEmoticons.Add(emot.Name, emotChat);
                    }
                }
            }
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "FFZ:get Asserts");
        }
        catch (WebException ex)
        {
            Log.Error(ex, "FFZ:get Asserts");
        }
        catch (TaskCanceledException ex)
        {
            Log.Error(ex, "FFZ:get Asserts");
        }

        try
        {
            // Загружаем смайлы канала
            var getLocal = await _httpClient.GetAsync("room/" + _channelName);

            if (getLocal.IsSuccessStatusCode)
            {
                var emotString = await getLocal.Content.ReadAsStringAsync();

                var ffzRoom = JsonConvert.DeserializeObject<ChannelEmotesResponse>(emotString);

                // The channel map is filled only if the returned room login equals the login
                // passed to JoinChannel and the room's own set id is a key in Sets. Otherwise the
                // channel map stays empty.
                if (ffzRoom.Room.Login == _channelLogin
                    && ffzRoom.Sets.ContainsKey(ffzRoom.Room.Set.ToString()))
                {
                    _emoticons.Clear();

                    foreach (var emot in ffzRoom.Sets[ffzRoom.Room.Set.ToString()].Emoticons)
                    {
                        var emotChat = new MediaAsset();

                        emotChat.Name = emot.Name;
                        emotChat.ImageUrl = "https:" +
                                            emot.Urls.Last().Value;
                        emotChat.Source = "FFZ";

                        if (_emoticons.ContainsKey(emot.Name))
                            Log.Error("FFZ: emote " + emot.Name + " already exists");
                        else
                            _emoticons.Add(emot.Name, emotChat);
                    }
                }
            }
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "FFZ:get Asserts");
        }
        catch (WebException ex)
        {
            Log.Error(ex, "FFZ:get Asserts");
        }
        catch (TaskCanceledException ex)
        {
            Log.Error(ex, "FFZ:get Asserts");
        }
    }

    public bool TryParseEmotes(string key, out MediaAsset emoticon)
    {
        // The global map is checked first, so a name found in both maps returns the global emote.
        // If neither map has the key, emoticon is left at its default and the method returns
        // false.
        if (_globalEmoticons.TryGetValue(key, out emoticon))
            return true;

        if (_emoticons.TryGetValue(key, out emoticon))
            return true;

        return false;
    }
}
