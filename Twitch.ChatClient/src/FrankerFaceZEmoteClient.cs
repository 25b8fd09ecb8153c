/*
 * Keeps two name-keyed tables of emote images, one global and one for the current room, fills them
 * from an HTTP JSON API and answers lookups against them. ProcessMessage stores the room id and
 * name, and RunAsync depends on it, since it uses both to request the room's data and to check the
 * returned room. RunAsync empties both tables, then loads the global sets and then the room set in
 * separate try blocks, so a logged network error or timeout in one load does not stop the other.
 * TryParse reads the global table before the room table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

/// <summary>
/// Used to process FFZ room and global emote caches.
///
/// For any questions about FFZ's API visit
/// https://www.frankerfacez.com/developers.
/// </summary>
public class FrankerFaceZEmoteClient : IMessageParser
{
    /// <summary>
    /// The variable is read on each access, but only the constructor uses this, so changing it
    /// later does not move an existing client.
    /// </summary>
    private static string _BaseApiEndpoint => Environment.GetEnvironmentVariable("FFZ_API_URL") ?? "https://api.frankerfacez.com/v1/";

    private readonly HttpClient _httpClient;
    /// <summary>
    /// Keys are emote names as they appear in text, so a lookup needs an exact, case-sensitive
    /// match.
    /// </summary>
    private readonly Dictionary<string, MediaItem> _idToGlobalEmoteCache;
    private readonly Dictionary<string, MediaItem> _idToRoomEmoteCache;

    /// <summary>
    /// These stay null until ProcessMessage sets them.
    /// </summary>
    private string _roomId;
    private string _roomName;

    public FrankerFaceZEmoteClient()
    {
        _httpClient = new HttpClient();
        _httpClient.BaseAddress = new Uri(_BaseApiEndpoint);
        _idToGlobalEmoteCache = new Dictionary<string, MediaItem>();
        _idToRoomEmoteCache = new Dictionary<string, MediaItem>();
    }

    public string ProviderName => "FrankerFaceZ";

    protected void ReleaseResources()
    {
        // After this, RunAsync can no longer issue requests with this client.
        _httpClient.Dispose();
    }

    public void ProcessMessage(string roomId, string roomName)
    {
        _roomId = roomId;
        _roomName = roomName;
    }

    public async Task RunAsync()
    {
        // Clearing before any request means a failed fetch leaves no stale emotes, and a lookup
        // made during the awaits below sees partly filled tables.
        _idToGlobalEmoteCache.Clear();
        _idToRoomEmoteCache.Clear();

        try
        {
            // load global emotes
            // https://api.frankerfacez.com/v1/set/global
            HttpResponseMessage globalEmotesResponse = await _httpClient.GetAsync("set/global");
            if (globalEmotesResponse.IsSuccessStatusCode)
            {
                string json = await globalEmotesResponse.Content.ReadAsStringAsync();
                FrankerFaceZGlobalEmoteCache result = JsonConvert.DeserializeObject<FrankerFaceZGlobalEmoteCache>(json);
                _idToGlobalEmoteCache.Clear();

                // Only the sets listed as defaults are loaded; their ids are integers while Sets
                // is keyed by strings, so id 3 is looked up as "3", and ids absent from Sets are
                // skipped.
                foreach (int setId in result.DefaultSets)
                {
                    if (result.Sets.ContainsKey(setId.ToString()) == false)
                        continue;

                    foreach (EmoteData ffzGlobalEmote in result.Sets[setId.ToString()].Emotes)
                    {
                        MediaItem globalEmote = new MediaItem();
                        globalEmote.Name = ffzGlobalEmote.Name;
                        // The image address is the value of the last entry in Urls.
                        globalEmote.ImageUrl = ffzGlobalEmote.Urls.Last().Value;
                        globalEmote.Type = ProviderName;

                        // When two default sets share a name, the first one loaded is kept and the
                        // later one is logged and dropped.
                        if (_idToGlobalEmoteCache.ContainsKey(ffzGlobalEmote.Name))
                        {
                            Log.Error("FFZ global emote '" + ffzGlobalEmote.Name + "' is already cached.");
                            continue;
                        }

                        _idToGlobalEmoteCache.Add(ffzGlobalEmote.Name, globalEmote);
                    }
                }
            }
        }
        catch (WebException ex)
        {
            Log.Error(ex, "FFZ global emote cache http error");
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "FFZ global emote cache http error");
        }
        catch (TaskCanceledException ex)
        {
            // An HttpClient timeout surfaces as a TaskCanceledException, so it is logged here
            // instead of escaping RunAsync.
            Log.Error(ex, "FFZ global emote cache http task timeout error");
        }

        try
        {
            // load room emotes
            // https://api.frankerfacez.com/v1/room/
            HttpResponseMessage roomInfoResponse = await _httpClient.GetAsync("room/" + _roomId);
            if (roomInfoResponse.IsSuccessStatusCode)
            {
                string roomInfoJson = await roomInfoResponse.Content.ReadAsStringAsync();
                RoomSetsResponse roomInfo = JsonConvert.DeserializeObject<RoomSetsResponse>(roomInfoJson);
                _idToRoomEmoteCache.Clear();

                // Room emotes load only when the returned room's name equals the stored name and
                // its own set id is present in Sets.
                if (roomInfo.Room.Name == _roomName
                    && roomInfo.Sets.ContainsKey(roomInfo.Room.Set.ToString()))
                {
                    foreach (EmoteData ffzRoomEmote in roomInfo.Sets[roomInfo.Room.Set.ToString()].Emotes)
                    {
                        MediaItem roomEmote = new MediaItem();
                        roomEmote.Name = ffzRoomEmote.Name;
                        roomEmote.ImageUrl = ffzRoomEmote.Urls.Last().Value;
                        roomEmote.Type = ProviderName;

                        // Within the room set, a repeated name keeps its first entry.
                        if (_idToRoomEmoteCache.ContainsKey(ffzRoomEmote.Name))
                        {
                            Log.Error("FFZ room emote '" + ffzRoomEmote.Name + "' is already cached.");
                            continue;
                        }

                        _idToRoomEmoteCache.Add(ffzRoomEmote.Name, roomEmote);
                    }
                }
            }
        }
        catch (WebException ex)
        {
            Log.Error(ex, "FFZ room emote cache http error");
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "FFZ room emote cache http error");
        }
        catch (TaskCanceledException ex)
        {
            Log.Error(ex, "FFZ room emote cache http task timeout error");
        }
    }

    /// <summary>
    /// Tries to find the associated Emote with the given <param name="cachedEmoteName">cachedEmoteName</param>.
    /// </summary>
    /// <param name="cachedEmoteName">The emote to search all emote caches for.</param>
    /// <param name="emote">If successful, this out param is set with the found emote.</param>
    /// <returns>True if the given emote is in any active emote cache, otherwise false.</returns>
    public bool TryParse(string cachedEmoteName, out MediaItem emote)
    {
        // A name in both tables resolves to the global entry, because the room table is only
        // checked when the global lookup misses.
        if (_idToGlobalEmoteCache.TryGetValue(cachedEmoteName, out emote))
            return true;

        if (_idToRoomEmoteCache.TryGetValue(cachedEmoteName, out emote))
            return true;

        return false;
    }
}
