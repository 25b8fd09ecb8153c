/*
 * Fetches FrankerFaceZ emote sets over HTTP and keeps them in two name-keyed tables used to
 * resolve chat words to images. Notify stores two strings that ConnectAsync later uses to build
 * the room request path and to check the returned room id, so Notify should be called before
 * ConnectAsync. ConnectAsync empties both tables, fills one from the global default sets and the
 * other from the room's set. TryResolveChannel then searches the global table before the room
 * table.
 */
using System;

using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;


using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Serilog;
using Newtonsoft.Json;

public class FrankerFaceZClient : IChatClient
{
    /// <summary>
    /// Base address for every relative request path; ProviderName also returns it.
    /// </summary>
    const string GiGa_URL= "https://api.frankerfacez.com/v1/";
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Despite its name, this table is keyed by emote name and holds emotes from the global default
    /// sets.
    /// </summary>
    private readonly Dictionary<string, ImageInfo> _emotesById;
    /// <summary>
    /// Emotes from the room's own set, keyed by emote name.
    /// </summary>
    private readonly Dictionary<string, ImageInfo> _emotesByName;
    private string Hash;
    private string Bits;

    public FrankerFaceZClient()
    {
        _httpClient = new HttpClient();
        _httpClient.BaseAddress = new Uri(GiGa_URL);
        _emotesById = new Dictionary<string, ImageInfo>();
        _emotesByName = new Dictionary<string, ImageInfo>();
    }
    /// <summary>
    /// Releases the HttpClient when the object is finalized.
    /// </summary>
    ~FrankerFaceZClient()
    {
        _httpClient.Dispose();
    }
    public string ProviderName
    {
        get
        {
            return GiGa_URL;
        }
    }
    public void Notify(string giga_hash_key, string giga_hash_bits)
    {
        Hash = giga_hash_key;
        Bits = giga_hash_bits;
    }
    public async Task ConnectAsync()
    {
        // Clearing first means a failed or non-success request leaves that table empty instead of
        // keeping emotes from an earlier connect.
        _emotesById.Clear();
        _emotesByName.Clear();
        // Each request has its own try block, so a failed global fetch still lets the room fetch
        // run. Only WebException, HttpRequestException (global fetch) and TaskCanceledException are
        // caught; other exceptions reach the caller.
        try
        {
            var response = await _httpClient.GetAsync("set/global");

            if (response.IsSuccessStatusCode)
            {
                var responseContent = await response.Content.ReadAsStringAsync();


                var emotes =  Newtonsoft.Json.JsonConvert.DeserializeObject<EmoteSetsResponse>(responseContent);
                _emotesById.Clear();
                // Only sets listed in default_sets are loaded, and an id with no matching key in
                // sets is skipped. For example, default_sets [3] with sets keyed "3" and "4" loads
                // set "3" only.
                foreach (int setId in emotes.default_sets)
                {
                    if (emotes.sets.ContainsKey(setId.ToString()))
                    {
                        foreach (var driver in emotes.sets[setId.ToString()].emoticons)
                        {
                            ImageInfo emote1 = new ImageInfo();
                            emote1.Name = driver.Name;
                            // Takes the last entry of urls. An empty urls collection makes Last
                            // throw InvalidOperationException, which none of these catch blocks
                            // handle.
                            emote1.ImageUrl = (driver.urls.Last()).Value;
                            emote1.Kind = "FFZ";

                            // The first emote with a given name is kept; later emotes with the
                            // same name are only logged.
                            if (!_emotesById.ContainsKey(driver.Name))
                            {
                                _emotesById.Add(driver.Name, emote1);
                            }
                            else
                            {
                                Log.Error("Dupicate driver Name " + driver.Name);
                            }
                        }
                    }
                }
            }
        }
        catch (WebException ex)
        {
            Log.Error(ex, "Http Exception");
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "Http Exception");
        }
        catch (TaskCanceledException ex)
        {
            Log.Error(ex, "Http Timeout");
        }
        try
        {
            // The path is "room/" followed by Hash.
            var response2 = await _httpClient.GetAsync("room/" + Hash);

            if (response2.IsSuccessStatusCode)
            {
                var responseContent2 = await response2.Content.ReadAsStringAsync();

                var emotes2 = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomResponse>(responseContent2);
                // The room set is loaded only when the returned room id equals Bits and the room's
                // set number is a key in sets. Otherwise the room table stays empty.
                if (emotes2.room.id == Bits && emotes2.sets.ContainsKey(emotes2.room.set.ToString()))
                {
                    _emotesByName.Clear();

                    foreach (var driver in emotes2.sets[emotes2.room.set.ToString()].emoticons)
                    {
                        ImageInfo emote1 = new ImageInfo();
                        emote1.Name = driver.Name;
                        emote1.ImageUrl = (driver.urls.Last()).Value;
                        emote1.Kind = "FFZ";

                        if (!_emotesByName.ContainsKey(driver.Name))
                        {
                            _emotesByName.Add(driver.Name, emote1);
                        }
                        else
                        {
                            Log.Error("Dupicate driver Name " + driver.Name);
                        }
                    }
                }
            }
        }
        catch (WebException ex)
        {
            Log.Error(ex, "Http Exception");
        }
        catch (TaskCanceledException ex)
        {
            Log.Error(ex, "Http Exception");
        }
    }
    public bool TryResolveChannel(string Query, out ImageInfo driver)
    {
        // Global emotes take precedence, so a name found in both tables resolves to the global
        // entry. When neither table matches, driver holds the default value that TryGetValue
        // assigns.
        if (_emotesById.TryGetValue(Query, out driver))
        {
            return true;
        }
        if (_emotesByName.TryGetValue(Query, out driver))
        {
            return true;
        }
        return false;
    }
}
