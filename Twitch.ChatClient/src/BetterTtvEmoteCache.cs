/*
 * Fetches BetterTTV emotes over HTTP and caches each one as a ContactCard keyed by its emote code.
 * Initialize must store the channel id before RunAsync runs. RunAsync loads the global list, then
 * the channel's own and shared emotes, filling one dictionary per source. TryGetEmote checks the
 * global dictionary before the channel one, so a global code wins over a channel code of the same
 * name.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

public class BetterTtvEmoteCache : IEmoteService
{
    /// <summary>
    /// The trailing slash lets relative paths such as "emotes/global" append to this base instead
    /// of replacing its last segment.
    /// </summary>
    private const string BttvUrl = "https://api.betterttv.net/3/cached/";

    private readonly HttpClient _client;
    private readonly Dictionary<string, ContactCard> _globalEmotes;

    /// <summary>
    /// Holds channel and shared emotes together; channel entries are added first.
    /// </summary>
    private readonly Dictionary<string, ContactCard> _sameEmoteNames;

    /// <summary>
    /// Set by Initialize and placed in the channel request path "users/twitch/{id}".
    /// </summary>
    private string _channelId;

    public string ProviderName => "BTTV";

    public BetterTtvEmoteCache()
    {
        _client = new HttpClient();
        _client.BaseAddress = new Uri(BttvUrl);

        _globalEmotes = new Dictionary<string, ContactCard>();
        _sameEmoteNames = new Dictionary<string, ContactCard>();
    }

    ~BetterTtvEmoteCache()
    {
        _client.Dispose();
    }

    public void Initialize(string channel, string channelId)
    {
        _channelId = channelId;
    }

    public async Task RunAsync()
    {
        var globalEmotesResponse = await _client.GetAsync("emotes/global");

        if (globalEmotesResponse.IsSuccessStatusCode)
        {
            var globalEmotesStr = await globalEmotesResponse.Content.ReadAsStringAsync();
            var globalEmotes = JsonConvert.DeserializeObject<List<Emote2>>(globalEmotesStr);

            // Cleared only after a successful response, so a failed request keeps the earlier
            // cache.
            _globalEmotes.Clear();
            foreach (var emote in globalEmotes)
            {
                // When a code repeats, the first entry is kept.
                if (_globalEmotes.ContainsKey(emote.Code)) continue;

                var outEmote = new ContactCard();
                outEmote.Name = emote.Code;
                outEmote.ImageUrl = $"https://cdn.betterttv.net/emote/{emote.Id}/2x";
                outEmote.Type = "";

                _globalEmotes.Add(emote.Code, outEmote);

                Log.Error("GlobalEmote: " + emote.Code + " url: ");
            }
        }

        // Runs even if the global request failed.
        var channelEmotesResponse = await _client.GetAsync("users/twitch/" + _channelId);

        if (channelEmotesResponse.IsSuccessStatusCode)
        {
            var channelEmotesStr = await channelEmotesResponse.Content.ReadAsStringAsync();
            var channelEmotes = JsonConvert.DeserializeObject<EmoteCatalog>(channelEmotesStr);

            _sameEmoteNames.Clear();
            foreach (var emote in channelEmotes.ChannelEmotes)
            {
                if (_sameEmoteNames.ContainsKey(emote.Code)) continue;

                var outEmote = new ContactCard();
                outEmote.Name = emote.Code;
                outEmote.ImageUrl = $"https://cdn.betterttv.net/emote/{emote.Id}/2x";
                outEmote.Type = "";

                _sameEmoteNames.Add(emote.Code, outEmote);

                Log.Error("ChannelEmote: " + emote.Code + " url: ");
            }

            // Shared emotes come after channel emotes, so a channel emote keeps a code they share.
            foreach (var emote in channelEmotes.SharedEmotes)
            {
                if (_sameEmoteNames.ContainsKey(emote.Code)) continue;

                var outEmote = new ContactCard
                {
                    Name = emote.Code,
                    ImageUrl = $"https://cdn.betterttv.net/emote/{emote.Id}/2x",
                    Type = ""
                };

                _sameEmoteNames.Add(emote.Code, outEmote);

                Log.Error("ChannelEmote: " + emote.Code + " url: ");
            }
        }
    }

    /// <summary>
    /// Returns false with emote left at default when neither dictionary holds the code.
    /// </summary>
    public bool TryGetEmote(string code, out ContactCard emote)
    {
        if (_globalEmotes.TryGetValue(code, out emote))
        {
            return true;
        }

        return _sameEmoteNames.TryGetValue(code, out emote);
    }
}
