/*
 * Fetches emotes from the FrankerFaceZ v1 API and answers lookups by emote name. SetChannel must
 * store the channel id and login before LoadEmotesAsync runs. LoadEmotesAsync fills two name-keyed
 * maps, one from the global default sets and one from the channel's room set. Each request sits in
 * its own try block, so a failed global fetch still lets the channel fetch run. TryGetEmote reads
 * both maps.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

public class FrankerFaceZClient : IEmoteService
{
    private readonly HttpClient _client;
    /// <summary>
    /// Holds global emotes keyed by name; the first emote with a given name is kept and later
    /// duplicates are only logged.
    /// </summary>
    private readonly Dictionary<string, CardInfo> _globalEmotes;

    private readonly Dictionary<string, CardInfo> _streamerEmotes;
    private const string BaseUrl = "https://api.frankerfacez.com/v1/";
    private string _streamerId;
    private string _channelName;

    public FrankerFaceZClient()
    {
        _client = new HttpClient { BaseAddress = new Uri(BaseUrl) };
        _globalEmotes = new Dictionary<string, CardInfo>();
        _streamerEmotes = new Dictionary<string, CardInfo>();
    }

    ~FrankerFaceZClient()
    {
        // Releases the HttpClient when this object is finalized.
        _client.Dispose();
    }

    public string ServiceName => "ffz";

    public void SetChannel(string streamerChannelId, string streamerChannelName)
    {
        _streamerId = streamerChannelId;
        _channelName = streamerChannelName;
    }

    public async Task LoadEmotesAsync()
    {
        // Both maps are emptied up front, so a failed or unsuccessful request leaves its map empty
        // rather than holding entries from an earlier load.
        _globalEmotes.Clear();
        _streamerEmotes.Clear();

        try
        {
            var response = await _client.GetAsync("set/global");
            if (response.IsSuccessStatusCode)
            {
                var data = await response.Content.ReadAsStringAsync();
                var emotesRes = JsonConvert.DeserializeObject<EmoteSetsResponse>(data);

                _globalEmotes.Clear();

                // Only sets listed in DefaultSets are read, and a listed id with no matching key
                // in Sets is skipped; the id is turned into a string because Sets is keyed by
                // string.
                foreach (var setId in emotesRes.DefaultSets)
                {
                    if (emotesRes.Sets.ContainsKey(setId.ToString()))
                    {
                        foreach (var ffzGlobalEmoticon in emotesRes.Sets[setId.ToString()].Emoticons)
                        {
                            var emote = new CardInfo { Name = ffzGlobalEmoticon.Name };
                            var lastImage = ffzGlobalEmoticon.Urls.Last();
                            emote.ImageUrl = $"https:{lastImage.Value}";
                            emote.Type = ServiceName;

                            if (!_globalEmotes.ContainsKey(ffzGlobalEmoticon.Name))
                                _globalEmotes.Add(ffzGlobalEmoticon.Name, emote);
                            else
                                Log.Error($"Duplicate ffz global emote found: {ffzGlobalEmoticon.Name}");
                        }
                    }
                }
            }
        }
        catch (WebException ex)
        {
            Log.Error(ex, "Error fetching ffz emotes");
        }
        catch (TaskCanceledException ex)
        {
            Log.Error(ex, "Error fetching ffz emotes");
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "Error fetching ffz emotes");
        }

        try
        {
            var response = await _client.GetAsync($"room/id/{_streamerId}");
            if (response.IsSuccessStatusCode)
            {
                var data = await response.Content.ReadAsStringAsync();
                var emotesRes = JsonConvert.DeserializeObject<RoomEmotesResponse>(data);

                // The response is used only if its room login equals the name given to SetChannel
                // and its room set id is a key in Sets; otherwise the channel map stays empty.
                if (emotesRes.Room.Login == _channelName && emotesRes.Sets.ContainsKey(emotesRes.Room.Set.ToString()))
                {
                    _streamerEmotes.Clear();

                    foreach (var setEmote in emotesRes.Sets[emotesRes.Room.Set.ToString()].Emoticons)
                    {
                        var emote = new CardInfo { Name = setEmote.Name };
                        var lastImage = setEmote.Urls.Last();
                        emote.ImageUrl = $"https:{lastImage.Value}";
                        emote.Type = ServiceName;

                        if (!_streamerEmotes.ContainsKey(setEmote.Name))
                            _streamerEmotes.Add(setEmote.Name, emote);
                        else
                            Log.Error($"Duplicate ffz channel emote found: {setEmote.Name}");
                    }
                }
            }
        }
        catch (WebException ex)
        {
            Log.Error(ex, "Error fetching ffz emotes");
        }
        catch (TaskCanceledException ex)
        {
            Log.Error(ex, "Error fetching ffz emotes");
        }
    }

    public bool TryGetEmote(string name, out CardInfo emoticon)
    {
        // The global map is checked first, so a global emote hides a channel emote with the same
        // name; on a miss in both maps, emoticon holds its default value.
        if (_globalEmotes.TryGetValue(name, out emoticon)) return true;
        if (_streamerEmotes.TryGetValue(name, out emoticon)) return true;
        return false;
    }
}
