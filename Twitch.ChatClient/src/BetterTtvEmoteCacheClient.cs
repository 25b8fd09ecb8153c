/*
 * Keeps an in-memory lookup of BetterTTV emotes, mapping each emote code to an entry with a CDN
 * image URL. SetChannelId must run before LoadEmotesAsync, because the channel request path is
 * built from the stored broadcaster id. LoadEmotesAsync fills one dictionary from the global
 * endpoint and another from the channel endpoint, which holds both channel and shared emotes.
 * TryGetEmote then looks up chat words in these two dictionaries.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

public class BetterTtvEmoteCacheClient : ApiClientBase
{
    /// <summary>
    /// The trailing slash is needed so that relative paths such as "emotes/global" are appended
    /// after "cached/" rather than replacing that segment.
    /// </summary>
    private const string BetterTTvEmotesCdnApi = "https://api.betterttv.net/3/cached/";

    private readonly HttpClient _betterTtvHttpClient;
    private readonly Dictionary<string, EmoteEntry> _globalBetterTtvEmotesCodes;
    private readonly Dictionary<string, EmoteEntry> _channelBetterTtvEmotesCodes;

    /// <summary>
    /// Stays null until SetChannelId is called.
    /// </summary>
    private string _broadcasterId;

    public string GetProviderName()
    {
        return "BetterTTV";
    }

    public BetterTtvEmoteCacheClient()
    {
        _betterTtvHttpClient = new HttpClient {BaseAddress = new System.Uri(BetterTTvEmotesCdnApi)};
        
        _globalBetterTtvEmotesCodes = new Dictionary<string, EmoteEntry>();
        _channelBetterTtvEmotesCodes = new Dictionary<string, EmoteEntry>();
    }

    /// <summary>
    /// The finally block ensures that base.Dispose still runs if disposing the HttpClient throws.
    /// </summary>
    protected override void Dispose()
    {
        try
        {
            _betterTtvHttpClient.Dispose();
        }
        finally
        {
            base.Dispose();
        }
    }
    
    public void SetChannelId(string clientId, string broadcasterId)
    {
        _broadcasterId = broadcasterId;
    }
    
    public async Task LoadEmotesAsync()
    {
        var bttvEmotesResponse = await _betterTtvHttpClient.GetAsync("emotes/global");
        if (bttvEmotesResponse.IsSuccessStatusCode)
        {
            var bttvEmotesContentStr = await bttvEmotesResponse.Content.ReadAsStringAsync();
            var bttvGlobalEmotes = JsonConvert.DeserializeObject<List<BttvChannelEmoteDto>>(bttvEmotesContentStr);
            
            // The dictionary is cleared only after a successful response, so a failed request
            // leaves the previously loaded entries in place.
            _globalBetterTtvEmotesCodes.Clear();
            foreach (var dto in bttvGlobalEmotes)
            {
                // When the response repeats a code, the first entry is kept and the later one is
                // logged and skipped.
                if (_globalBetterTtvEmotesCodes.ContainsKey(dto.Code))
                {
                    Log.Error($"EMOTE SERVICE - Global BetterTTV emote {dto.Code} is already registered.");
                    continue;
                }

                // Each image URL is built from the emote id and requests the 4x size.
                _globalBetterTtvEmotesCodes.Add(dto.Code, new EmoteEntry
                {
                    Code = dto.Code,
                    Type = "global",
                    Url = $"https://cdn.betterttv.net/emote/{dto.Id}/4x"
                });
            }
        }
        
        // Without a broadcaster id, this requests "users/twitch/".
        var bttvChannelEmotesResponse = await _betterTtvHttpClient.GetAsync($"users/twitch/{_broadcasterId}");
        if (bttvChannelEmotesResponse.IsSuccessStatusCode)
        {
            var bttvEmotesContentStr = await bttvChannelEmotesResponse.Content.ReadAsStringAsync();
            var bttvGlobalEmotes = JsonConvert.DeserializeObject<EmoteResponse>(bttvEmotesContentStr);
            
            _channelBetterTtvEmotesCodes.Clear();
            foreach (var dto in bttvGlobalEmotes.ChannelEmotes)
            {
                if (_channelBetterTtvEmotesCodes.ContainsKey(dto.Code))
                {
                    Log.Error($"EMOTE SERVICE - Channel BetterTTV emote {dto.Code} is already registered.");
                    continue;
                }

                _channelBetterTtvEmotesCodes.Add(dto.Code, new EmoteEntry
                {
                    Code = dto.Code,
                    Type = "global",
                    Url = $"https://cdn.betterttv.net/emote/{dto.Id}/4x"
                });
            }
            
            // Shared emotes are added after channel emotes, so a channel emote keeps its code when
            // a shared emote has the same one.
            foreach (var dto in bttvGlobalEmotes.SharedEmotesDtos)
            {
                if (_channelBetterTtvEmotesCodes.ContainsKey(dto.Code))
                {
                    Log.Error($"EMOTE SERVICE - Shared BetterTTV emote {dto.Code} is already registered.");
                    continue;
                }

                _channelBetterTtvEmotesCodes.Add(dto.Code, new EmoteEntry
                {
                    Code = dto.Code,
                    Type = "global",
                    Url = $"https://cdn.betterttv.net/emote/{dto.Id}/4x"
                });
            }
        }
    }

    /// <summary>
    /// Global emotes are checked first, so a code found in both dictionaries returns the global
    /// entry.
    /// </summary>
    public bool TryGetEmote(string code, out EmoteEntry emote)
    {
        if (_globalBetterTtvEmotesCodes.TryGetValue(code, out emote))
        {
            return true;
        }

        if (_channelBetterTtvEmotesCodes.TryGetValue(code, out emote))
        {
            return true;
        }

        return false;
    }
}
