/*
 * Fetches global and per-channel emote lists from the BetterTTV API and turns each emote into a
 * CardInfo keyed by its code, so that TryGetEmote can look it up. SetChannel must be called before
 * LoadEmotesAsync, because the channel request uses the stored id. Global emotes load first. If
 * the global request fails, the previous global map is kept and loading still goes on to the
 * channel request. If the channel request fails, the method returns and the earlier channel map is
 * left as it was.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

public class BttvEmoteContext: IEmoteService
{
    /// <summary>
    /// Relative paths such as "emotes/global" resolve against this base, and the trailing slash
    /// keeps "cached/" in the combined URL.
    /// </summary>
    const string BttvUrl = "https://api.betterttv.net/3/cached/";
    const string EmoteImageUrl = "https://cdn.example/emote/";

    readonly HttpClient _httpClient;
    /// <summary>
    /// Keyed by emote code; when a code repeats, the first entry stays and the later one is only
    /// logged.
    /// </summary>
    readonly Dictionary<string, CardInfo> _globalEmotes;
    readonly Dictionary<string, CardInfo> _channelEmotes;

    string _channelId;

    public string DisplayName => "[display name]";

    public BttvEmoteContext()
    {
        _httpClient = new HttpClient {
            BaseAddress = new Uri(BttvUrl)
        };
        _globalEmotes = new Dictionary<string, CardInfo>();
        _channelEmotes = new Dictionary<string, CardInfo>();
    }

    ~BttvEmoteContext()
    {
        _httpClient.Dispose();
    }

    public void SetChannel(string channelName, string channelId)
    {
        // Only the id is kept; it is appended to "users/twitch/" on the next load.
        _channelId = channelId;
    }

    public async Task LoadEmotesAsync()
    {
        HttpResponseMessage response = await _httpClient.GetAsync("emotes/global");

        if (response.IsSuccessStatusCode)
        {
            string content = await response.Content.ReadAsStringAsync();

            List<ChannelInformation> emoteList = JsonConvert.DeserializeObject<List<ChannelInformation>>(content);

            // Cleared only after a successful response, so a failed request leaves the earlier
            // global emotes in place.
            _globalEmotes.Clear();

            foreach (ChannelInformation emote in emoteList)
            {
                var cardInfo = new CardInfo() { 
                    Name = emote.Code,
                    ImageUrl = EmoteImageUrl + emote.Id + "@1x.png",
                    Type = "unknown"
                };

                if (_globalEmotes.ContainsKey(emote.Code))
                {
                    Log.Error("Emote conflict for " + emote.Code);
                }
                else
                {
                    _globalEmotes.Add(emote.Code, cardInfo);
                }
            }
        }

        response = await _httpClient.GetAsync("users/twitch/" + _channelId);

        if (response.IsSuccessStatusCode == false)
            return;

        string channelContent = await response.Content.ReadAsStringAsync();

        EmoteCatalog catalog = JsonConvert.DeserializeObject<EmoteCatalog>(channelContent);

        // Channel and shared emotes fill this one map, so a shared emote whose code matches a
        // channel emote is logged and skipped.
        _channelEmotes.Clear();

        foreach (ChannelInformation emote in catalog.ChannelEmotes)
        {
            var cardInfo = new CardInfo() { 
                Name = emote.Code,
                ImageUrl = EmoteImageUrl + emote.Id + "@1x.png",
                Type = "unknown"
            };

            if (_channelEmotes.ContainsKey(emote.Code))
            {
                Log.Error("Emote conflict for " + emote.Code);
            }
            else
            {
                _channelEmotes.Add(emote.Code, cardInfo);
            }
        }

        foreach (ChannelInformation emote in catalog.SharedEmotes)
        {
            var cardInfo = new CardInfo() { 
                Name = emote.Code,
                ImageUrl = EmoteImageUrl + emote.Id + "@1x.png",
                Type = "unknown"
            };

            if (_channelEmotes.ContainsKey(emote.Code))
            {
                Log.Error("Emote conflict for " + emote.Code);
            }
            else
            {
                _channelEmotes.Add(emote.Code, cardInfo);
            }
        }
    }

    public bool TryGetEmote(string key, out CardInfo emote)
    {
        // Globals are checked first, so a code found in both maps resolves to the global entry.
        if (_globalEmotes.TryGetValue(key, out emote))
            return true;

        if (_channelEmotes.TryGetValue(key, out emote))
            return true;

        return false;
    }
}
