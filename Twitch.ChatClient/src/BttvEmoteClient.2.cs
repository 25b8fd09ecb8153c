/*
 * Fetches global and per-channel emote lists from a web API, turns each entry into a Banana keyed
 * by its code, and answers lookups by code. SetChannelId should be called before LoadEmotesAsync
 * so that the channel request carries the Twitch id. LoadEmotesAsync fills two dictionaries, and
 * GetBanana then reads them, global first. A failed HTTP status leaves the matching dictionary
 * with its earlier contents.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

public class BttvEmoteClient : ChatModule
{
    private const string BTTV_URL = "https://api.betterttv.net/3/cached/";

    private readonly HttpClient _client;
    /// <summary>
    /// Keyed by emote code and rebuilt on each successful global fetch.
    /// </summary>
    private readonly Dictionary<string, Banana> _globalBananaDictionary;
    /// <summary>
    /// Holds channel and shared emotes together, so a code cannot appear in both; channel entries
    /// are added first and win.
    /// </summary>
    private readonly Dictionary<string, Banana> _channelBananaDictionary;

    private string _channelTwitchId;

    public string ProviderName => "PROVIDER_NAME";

    #region Finalizer
    /// <summary>
    /// Disposes the HTTP client when the object is collected.
    /// </summary>
    ~BttvEmoteClient()
    {
        _client.Dispose();
    }
    #endregion

    #region Constructor
    public BttvEmoteClient()
    {
        // Init all
        _globalBananaDictionary = new Dictionary<string, Banana>();
        _channelBananaDictionary = new Dictionary<string, Banana>();

        // Create http client
        _client = new HttpClient();

        // Base address
        _client.BaseAddress = new Uri("https://api.betterttv.net/3/cached/");
    }
    #endregion

    /// <summary>
    /// Only the Twitch id is stored; it becomes the last segment of the channel request path.
    /// </summary>
    public void SetChannelId(string channel, string channelTwitchId)
    {
        _channelTwitchId = channelTwitchId;
    }

    public async Task LoadEmotesAsync()
    {
        HttpResponseMessage globalResponse = await _client.GetAsync(BTTV_URL + "emotes/global");
        if (globalResponse.IsSuccessStatusCode)
        {
            string globalResult = await globalResponse.Content.ReadAsStringAsync();
            List<BttvEmoteDto> list = JsonConvert.DeserializeObject<List<BttvEmoteDto>>(globalResult);
            // Cleared only after a successful response, so a failed fetch keeps the old entries.
            _globalBananaDictionary.Clear();
            foreach (BttvEmoteDto item in list)
            {
                // The first entry with a given code is kept; later ones are logged and skipped.
                if (_globalBananaDictionary.ContainsKey(item.code))
                {
                    Log.Error("Banana duplication detected, code: " + item.code + "!");
                    continue;
                }

                Banana banana = new Banana();
                banana.Name = item.code;
                // The image link is built from the emote id with the 1x size suffix.
                banana.url = "https://cdn.betterttv.net/emote/" + item.id + "/1x";
                banana.Type = "BTTV Global";
                _globalBananaDictionary.Add(item.code, banana);
            }
        }

        // If no id was set, this requests the path with an empty id segment.
        HttpResponseMessage channelResponse = await _client.GetAsync(BTTV_URL + "users/twitch/" + _channelTwitchId);
        if (channelResponse.IsSuccessStatusCode)
        {
            string channelResult = await channelResponse.Content.ReadAsStringAsync();

            EmoteResponse channel = JsonConvert.DeserializeObject<EmoteResponse>(channelResult);
            _channelBananaDictionary.Clear();
            foreach (BttvEmoteDto item in channel.channelEmotes)
            {
                if (_channelBananaDictionary.ContainsKey(item.code))
                {
                    Log.Error("Banana duplication detected, code: " + item.code + "!");
                    continue;
                }

                Banana banana = new Banana();
                banana.Name = item.code;
                banana.url = "https://cdn.betterttv.net/emote/" + item.id + "/1x";
                banana.Type = "BTTV Channel";
                _channelBananaDictionary.Add(item.code, banana);
            }

            // A shared emote whose code matches a channel emote is logged and dropped.
            foreach (BttvEmoteDto item in channel.sharedEmotes)
            {
                Banana banana = new Banana();
                banana.Name = item.code;
                banana.url = "https://cdn.betterttv.net/emote/" + item.id + "/1x";
                banana.Type = "Shared";

                if (_channelBananaDictionary.ContainsKey(item.code))
                {
                    Log.Error("Banana duplication detected, code: " + item.code + "!");
                    continue;
                }

                _channelBananaDictionary.Add(item.code, banana);
            }
        }
    }

    /// <summary>
    /// A code present in both dictionaries returns the global entry. On false, banana holds its
    /// default value.
    /// </summary>
    public bool GetBanana(string code, out Banana banana)
    {
        if (_globalBananaDictionary.TryGetValue(code, out banana)) return true;
        if (_channelBananaDictionary.TryGetValue(code, out banana)) return true;
        return false;
    }
}
