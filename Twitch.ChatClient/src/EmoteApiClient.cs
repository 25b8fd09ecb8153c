/*
 * Loads emotes from a remote emote API into two name-keyed maps and answers whether a chat word is
 * one of them. Initialize must run before RunAsync, because the channel request path and the
 * room-id check both use the stored channel name and id. RunAsync empties both maps, then fills
 * one from the global default sets and the other from the channel's room set. Each request logs
 * and swallows its own network errors, so a failed global fetch does not stop the channel fetch.
 * TryGetEmote reads the global map first, so a global emote shadows a channel emote of the same
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

public class EmoteApiClient : IEmoteService
{
    /// <summary>
    /// The trailing slash lets relative paths such as "set/global" be appended to this base instead
    /// of replacing its last segment.
    /// </summary>
    private const string ApiUrl = "https://api.frankerfacez.com/v1/";
    private readonly HttpClient _client;
    private readonly Dictionary<string, ContactCard> _sizedEmotes;
    private readonly Dictionary<string, ContactCard> _unSizedEmotes;
    private string _channelId;
    private string _channelName;

    public EmoteApiClient()
    {
        _client = new HttpClient
        {
            BaseAddress = new System.Uri(ApiUrl)
        };

        _sizedEmotes = new Dictionary<string, ContactCard>();
        _unSizedEmotes = new Dictionary<string, ContactCard>();
    }

    /// <summary>
    /// The finalizer releases the HttpClient when the instance is collected, since the class
    /// exposes no Dispose of its own.
    /// </summary>
    ~EmoteApiClient()
    {
        _client?.Dispose();
    }

    public string ServiceName => "FFZ";

    public void Initialize(string channelName, string id)
    {
        _channelName = channelName;
        _channelId = id;
    }

    public async Task RunAsync()
    {
        // Clearing up front means a failed or rejected request leaves that map empty rather than
        // holding the previous run's emotes.
        _sizedEmotes.Clear();
        _unSizedEmotes.Clear();

        try
        {
            HttpResponseMessage response = await _client.GetAsync("set/global");
            if (response.IsSuccessStatusCode)
            {
                string jsonDataFromFfz = await response.Content.ReadAsStringAsync();
                SetsResponse deserializedEmotes = JsonConvert.DeserializeObject<SetsResponse>(jsonDataFromFfz);

                _sizedEmotes.Clear();

                // Only sets named in DefaultSets are loaded; Sets is keyed by the id's string
                // form, and ids with no entry there are skipped.
                foreach (int setId in deserializedEmotes.DefaultSets)
                {
                    if (!deserializedEmotes.Sets.ContainsKey(setId.ToString()))
                        continue;

                    foreach (var emote in deserializedEmotes.Sets[setId.ToString()].Emoticons)
                    {
                        var emoteImage = new ContactCard
                        {
                            Name = emote.Name,
                            ImageUrl = "https:" + emote.Images.Last().Value,
                            Type = ContactCard.FFZProvider
                        };

                        // The first emote seen with a name is kept; later ones are logged and
                        // dropped, never overwriting it.
                        if (!_sizedEmotes.ContainsKey(emote.Name))
                            _sizedEmotes.Add(emote.Name, emoteImage);
                        else
                            Log.Error($"FFZ issue with duplicate global emote {emote.Name}");
                    }
                }
            }
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "FFZ HttpRequestException");
        }
        catch (WebException ex)
        {
            Log.Error(ex, "FFZ WebException");
        }
        catch (TaskCanceledException ex)
        {
            Log.Error(ex, "FFZ TaskCanceledException");
        }

        try
        {
            var response = await _client.GetAsync($"channel/{_channelName}");
            if (response.IsSuccessStatusCode)
            {
                var jsonDataFromFfz = await response.Content.ReadAsStringAsync();
                var deserializedEmotes = JsonConvert.DeserializeObject<RoomResponse>(jsonDataFromFfz);

                // The channel set is taken only when the room's set id is present in Sets and the
                // returned room id equals the id given to Initialize; otherwise this map stays
                // empty.
                if (deserializedEmotes.Sets.ContainsKey(deserializedEmotes.Room.Set.ToString())
                    && deserializedEmotes.Room.Id == _channelId)
                {
                    _unSizedEmotes.Clear();

                    var emoticons = deserializedEmotes.Sets[deserializedEmotes.Room.Set.ToString()].Emoticons;
                    foreach (var emote in emoticons)
                    {
                        var emoteImage = new ContactCard
                        {
                            Name = emote.Name,
                            ImageUrl = "https:" + emote.Images.Last().Value,
                            Type = ContactCard.FFZProvider
                        };

                        if (!_unSizedEmotes.ContainsKey(emote.Name))
                            _unSizedEmotes.Add(emote.Name, emoteImage);
                        else
                            Log.Error($"FFZ issue with duplicate channel emote {emote.Name}");
                    }
                }
            }
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "FFZ HttpRequestException");
        }
        catch (WebException ex)
        {
            Log.Error(ex, "FFZ WebException");
        }
        catch (TaskCanceledException ex)
        {
            Log.Error(ex, "FFZ TaskCanceledException");
        }
    }

    /// <summary>
    /// Returns true on the first map that contains the word; on a miss in both, emote is left at
    /// its default value and false is returned.
    /// </summary>
    public bool TryGetEmote(string word, out ContactCard emote)
    {
        if (_sizedEmotes.TryGetValue(word, out emote))
            return true;

        if (_unSizedEmotes.TryGetValue(word, out emote))
            return true;

        return false;
    }
}
