/*
 * Loads two emote sets over HTTP, one global and one for a channel, and answers lookups by emote
 * name. Initialize stores the channel name and id, and RunAsync reads from the name. RunAsync
 * empties both maps, then reads each JSON array of MediaItem. It turns each item into a
 * ContactCard with a name, an image URL and a type string, then stores it in that set's
 * dictionary. TryGetEmote checks the global map before the channel map. Initialize should run
 * before RunAsync so the channel request has a name.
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

public class SevenTvClient : IEmoteService
{
    private const string BaseUrl = "https://api.7tv.app/v2/";

    private static readonly JsonSerializer _serializer = new JsonSerializer();

    private readonly HttpClient _httpClient;
    /// <summary>
    /// Keyed by emote name. If one response holds the same name twice, the first card is kept and
    /// the repeat is logged.
    /// </summary>
    private readonly Dictionary<string, ContactCard> _globalEmotes;
    private readonly Dictionary<string, ContactCard> _channelEmotes;
    /// <summary>
    /// Set only by Initialize. RunAsync puts it into the channel request path.
    /// </summary>
    private string _channelName;
    private string _channelId;

    public SevenTvClient()
    {
        HttpClient httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(Module.q<string>(-625013333));
        _httpClient = httpClient;
        _globalEmotes = new Dictionary<string, ContactCard>();
        _channelEmotes = new Dictionary<string, ContactCard>();
    }

    /// <summary>
    /// Disposes the HttpClient when the garbage collector finalizes this instance.
    /// </summary>
    ~SevenTvClient()
    {
        _httpClient.Dispose();
    }

    public string ApiName
    {
        get { return Module.r<string>(616351003); }
    }

    public void Initialize(string channelName, string channelId)
    {
        _channelName = channelName;
        _channelId = channelId;
    }

    /// <summary>
    /// A name found in both sets resolves to the global card. On a miss, emote is left as null and
    /// the method returns false.
    /// </summary>
    public bool TryGetEmote(string name, out ContactCard emote)
    {
        if (_globalEmotes.TryGetValue(name, out emote))
            return true;

        if (_channelEmotes.TryGetValue(name, out emote))
            return true;

        return false;
    }

    /// <summary>
    /// Both maps are cleared first, so a failed or non-success fetch leaves that set empty rather
    /// than stale. Each fetch has its own try, so a failure in the global fetch does not stop the
    /// channel fetch. Exceptions other than the three caught types propagate to the caller.
    /// </summary>
    public async Task RunAsync()
    {
        _globalEmotes.Clear();
        _channelEmotes.Clear();

        try
        {
            HttpResponseMessage globalResponse = await _httpClient.GetAsync(Module.bo<string>(78657355));
            if (globalResponse.IsSuccessStatusCode)
            {
                using (Stream stream = await globalResponse.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (StreamReader streamReader = new StreamReader(stream))
                using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
                {
                    var items = _serializer.Deserialize<List<MediaItem>>(jsonReader);

                    _globalEmotes.Clear();
                    foreach (var item in items)
                    {
                        var emote = new ContactCard();
                        emote.Name = item.Name;

                        // Urls is read as a list of URL lists. With [[a,b],[c,d]] the last group
                        // [c,d] gives "d". An empty Urls leaves ImageUrl unset.
                        var urls = item.Urls.LastOrDefault();
                        if (urls != null)
                            emote.ImageUrl = urls.Last();

                        emote.Type = Module.bo<string>(978417771);

                        // The type string set above marks these cards as coming from the global
                        // list.
                        if (_globalEmotes.ContainsKey(item.Name))
                            Log.Error(Module.bq<string>(994198112) + item.Name + Module.bo<string>(1643130513));
                        else
                            _globalEmotes.Add(item.Name, emote);
                    }
                }
            }
        }
        catch (ArgumentNullException ex)
        {
            Log.Error(ex, Module.bo<string>(1693765748));
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, Module.bp<string>(1688046703));
        }
        catch (WebException ex)
        {
            Log.Error(ex, Module.bo<string>(1693765748));
        }

        try
        {
            // The channel name goes between two fixed path parts. A null name adds nothing to the
            // string.
            HttpResponseMessage channelResponse = await _httpClient.GetAsync(Module.bq<string>(2018854616) + _channelName + Module.bp<string>(1411128702));
            if (channelResponse.IsSuccessStatusCode)
            {
                using (Stream stream = await channelResponse.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (StreamReader streamReader = new StreamReader(stream))
                using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
                {
                    var items = _serializer.Deserialize<List<MediaItem>>(jsonReader);

                    _channelEmotes.Clear();

                    foreach (var item in items)
                    {
                        ContactCard emote = new ContactCard();
                        emote.Name = item.Name;

                        var urls = item.Urls.LastOrDefault();
                        if (urls != null)
                            emote.ImageUrl = urls.Last();

                        // A different type string from the global loop, so callers can tell where
                        // a card came from.
                        emote.Type = Module.bo<string>(1680885984);

                        if (_channelEmotes.ContainsKey(item.Name))
                            Log.Error(Module.bq<string>(994198112) + item.Name + Module.bo<string>(1598433066));
                        else
                            _channelEmotes.Add(item.Name, emote);
                    }
                }
            }
        }
        catch (ArgumentNullException ex)
        {
            Log.Error(ex, Module.bo<string>(1475154937));
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, Module.bp<string>(1473213200));
        }
        catch (WebException ex)
        {
            Log.Error(ex, Module.bo<string>(1475154937));
        }
    }
}
