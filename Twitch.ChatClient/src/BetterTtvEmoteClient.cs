/*
 * Fetches BetterTTV global emotes and the emotes of one channel over HTTP, stores them as
 * MediaAsset entries keyed by emote code, and answers lookups from those two maps. JoinChannel
 * sets the channel id that LoadEmotesAsync uses for its second request, so it should be called
 * before loading. Lookups only see what the most recent successful requests stored.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

public class BetterTtvEmoteClient : IEmoteProvider {
    private const string CachedApiBase = "https://api.betterttv.net/3/cached/";
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Global emotes keyed by code. TryParseEmotes checks this map first, so a code found here
    /// hides a channel emote with the same code.
    /// </summary>
    private readonly Dictionary<string, MediaAsset> _emotes;
    /// <summary>
    /// Channel and shared emotes keyed by code, filled by the second request in LoadEmotesAsync.
    /// </summary>
    private readonly Dictionary<string, MediaAsset> _channelEmotes;
    private string _channelId;

    public string ProviderName => "BetterTTV";

    public BetterTtvEmoteClient() {
        _httpClient = new HttpClient {BaseAddress = new Uri("https://api.betterttv.net/3/a850ada9-f1fa-4b88-bcdb-4054e14c4797")};
        _emotes = new Dictionary<string, MediaAsset>();
        _channelEmotes = new Dictionary<string, MediaAsset>();
    }

    ~BetterTtvEmoteClient() {
        _httpClient.Dispose();
    }

    public void JoinChannel(string channelName, string channelId) { _channelId = channelId; }

    public async Task LoadEmotesAsync() {
        // The URL is absolute, so BaseAddress is not used here. On a non-success status the
        // previous global map is kept, because Clear only runs inside the branch.
        var response = await _httpClient.GetAsync(CachedApiBase + "emotes/global");
        if (response.IsSuccessStatusCode) {
            var contents = await response.Content.ReadAsStringAsync();
            var jsonObject = JsonConvert.DeserializeObject<List<Emote>>(contents);
            _emotes.Clear();
            foreach (var badge in jsonObject) {
                // Only the first emote with a given code is kept; later duplicates are skipped.
                if (_emotes.ContainsKey(badge.Code))
                    continue;
                var badgeInfo = new MediaAsset {
                    Name = badge.Code,
                    ImageUrl = "https://cdn.betterttv.net/emote/" + badge.Id + "/2x",
                    Source = "BetterTTV"
                };
                Log.Error("[BetterTTV] Adding identifier " + badge.Code);
                _emotes.Add(badge.Code, badgeInfo);
            }
        }

        // This relative path is resolved against the client's BaseAddress.
        response = await _httpClient.GetAsync("users/twitch/" + _channelId);
        if (response.IsSuccessStatusCode) {
            var contents = await response.Content.ReadAsStringAsync();
            var jsonObject = JsonConvert.DeserializeObject<EmoteSet>(contents);
            _channelEmotes.Clear();

            foreach (var badge in jsonObject.ChannelEmotes)
            {
                if (_channelEmotes.ContainsKey(badge.Code)) continue;
                Log.Error("[BetterTTV] Adding global identifier " + badge.Code);

                var badgeInfo = new MediaAsset {
                    Name = badge.Code,
                    ImageUrl = "https://cdn.betterttv.net/emote/" + badge.Id + "/2x",
                    Source = "BetterTTV"
                };
                
                _channelEmotes.Add(badge.Code, badgeInfo);
            }
            
            // Shared emotes go into the same map after channel emotes, so a channel emote wins
            // when both use one code.
            foreach (var staffer in jsonObject.SharedEmotes)
            {
                if (_channelEmotes.ContainsKey(staffer.Code)) continue;
                Log.Error("[BetterTTV] Adding global identifier " + staffer.Code);

                var badgeInfo = new MediaAsset {
                    Name = staffer.Code,
                    ImageUrl = "https://cdn.betterttv.net/emote/" + staffer.Id + "/2x",
                    Source = "BetterTTV"
                };
                
                _channelEmotes.Add(staffer.Code, badgeInfo);
            }
        }
    }

    /// <summary>
    /// Returns false, with asset left at its default, when the code is in neither map.
    /// </summary>
    public bool TryParseEmotes(string code, out MediaAsset asset) {
        if (_emotes.TryGetValue(code, out asset))
            return true;
        if (_channelEmotes.TryGetValue(code, out asset))
            return true;
        return false;
    }
}
