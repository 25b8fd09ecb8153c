/*
 * Fetches BetterTTV emote lists over HTTP and resolves emote codes to image info. Notify stores a
 * room id, and ConnectAsync then loads global emotes and that room's channel and shared emotes
 * into two dictionaries keyed by code. TryResolveChannel answers lookups from those dictionaries.
 * Notify has to run before ConnectAsync, because the room id forms the path of the second request.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

public class BttvEmoteClient : IChatClient
{
    private const string _globalBttvEmoteEndpointUrl = "https://api.betterttv.net/3/cached/";
    private const string _subscriberEmotesRequestUrlBase = "https://api.betterttv.net/3/cached/users/twitch/";

    private readonly HttpClient _httpClient;
    /// <summary>
    /// Keyed by emote code and refilled only when its request succeeds.
    /// </summary>
    private readonly Dictionary<string, ImageInfo> _globalEmotesByCode;
    private readonly Dictionary<string, ImageInfo> _subscriberEmotesByCode;
    /// <summary>
    /// Set by Notify and returned by ConfiguredValue. It is appended to the subscriber endpoint
    /// path.
    /// </summary>
    private string _roomId;

    public string ConfiguredValue() { return _roomId; }

    public BttvEmoteClient()
    {
        _httpClient = new HttpClient();
        _httpClient.BaseAddress = new Uri(_globalBttvEmoteEndpointUrl);
        _globalEmotesByCode = new Dictionary<string, ImageInfo>();
        _subscriberEmotesByCode = new Dictionary<string, ImageInfo>();
    }

    /// <inheritdoc />
    protected override void ReleaseResources()
    {
        // The finally block makes base cleanup run even if disposing the client throws.
        try
        {
            _httpClient.Dispose();
        }
        finally
        {
            base.ReleaseResources();
        }
    }

    public void Notify(string twitchUserName, string roomId)
    {
        _roomId = roomId;
    }

    public async Task ConnectAsync()
    {
        // If this request fails, the previous global entries stay as they were and the subscriber
        // request still runs.
        HttpResponseMessage globalEmotesHttpResponse = await _httpClient.GetAsync(_globalBttvEmoteEndpointUrl + "emotes/global");
        if (globalEmotesHttpResponse.IsSuccessStatusCode)
        {
            string globalEmotesResponseJson = await globalEmotesHttpResponse.Content.ReadAsStringAsync();
            List<BttvEmote> globalEmotes = JsonConvert.DeserializeObject<List<BttvEmote>>(globalEmotesResponseJson);

            // The clear happens only after a successful response, so old entries are dropped only
            // once new data has arrived.
            _globalEmotesByCode.Clear();
            foreach (BttvEmote emote in globalEmotes)
            {
                var chatEmote = new ImageInfo()
                {
                    Kind = "global",
                    Name = emote.Code,
                    ImageUrl = "https://cdn.betterttv.net/emote/" + emote.Id + "/1x"
                };

                // The first emote with a given code is kept. Later duplicates are logged and
                // skipped, which also keeps Add from throwing.
                if (_globalEmotesByCode.ContainsKey(emote.Code))
                {
                    Log.Error($"Adding a second global emote with the same name {emote.Code}");
                    continue;
                }

                _globalEmotesByCode.Add(emote.Code, chatEmote);
            }
        }


        HttpResponseMessage subscriberEmotesHttpResponse = await _httpClient.GetAsync(_subscriberEmotesRequestUrlBase + _roomId);
        // On failure this returns early, and the previous subscriber entries are kept.
        if (!subscriberEmotesHttpResponse.IsSuccessStatusCode)
        {
            return;
        }

        string subscriberEmotesResponseJson = await subscriberEmotesHttpResponse.Content.ReadAsStringAsync();
        EmoteSet subscriberEmotesResponse = JsonConvert.DeserializeObject<EmoteSet>(subscriberEmotesResponseJson);

        _subscriberEmotesByCode.Clear();
        foreach (BttvEmote emote in subscriberEmotesResponse.ChannelEmotes)
        {
            var chatEmote = new ImageInfo()
            {
                Kind = "channel",
                Name = emote.Code,
                ImageUrl = "https://cdn.betterttv.net/emote/" + emote.Id + "/1x"
            };

            if (_subscriberEmotesByCode.ContainsKey(emote.Code))
            {
                Log.Error($"Adding a second subscriber emote with the same name {emote.Code}");
                continue;
            }

            _subscriberEmotesByCode.Add(emote.Code, chatEmote);
        }

        // Shared emotes go into the same dictionary after the channel emotes, so a channel emote
        // wins over a shared emote with the same code.
        foreach (BttvEmote emote in subscriberEmotesResponse.SharedEmotes)
        {
            var chatEmote = new ImageInfo()
            {
                Name = emote.Code,
                ImageUrl = "https://cdn.betterttv.net/emote/" + emote.Id + "/1x",
                Kind = "shared"
            };

            if (_subscriberEmotesByCode.ContainsKey(emote.Code))
            {
                Log.Error($"Adding a second shared emote with the same name {emote.Code}");
                continue;
            }

            _subscriberEmotesByCode.Add(emote.Code, chatEmote);
        }
    }

    /// <summary>
    /// Global emotes are checked first, so a global code hides a channel or shared emote with the
    /// same code. When false is returned, emote holds the default value.
    /// </summary>
    public bool TryResolveChannel(string code, out ImageInfo emote)
    {
        if (_globalEmotesByCode.TryGetValue(code, out emote))
        {
            return true;
        }

        if (_subscriberEmotesByCode.TryGetValue(code, out emote))
        {
            return true;
        }

        return false;
    }
}
