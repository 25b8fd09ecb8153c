/*
 * Loads FrankerFaceZ emotes over HTTP into two name-keyed caches, one for the global default sets
 * and one for the current channel's room set, and answers name lookups from them. SetChannel must
 * run before LoadEmoteSetsAsync, because the room request path and its id check read the channel
 * name and room id it stores. Each load clears both caches first, so a failed request leaves that
 * cache empty rather than stale.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Newtonsoft.Json;

public class FrankerFaceZClient : ApiClientBase {
    private const string BaseUri = "https://api.frankerfacez.com/v1/";

    /// <summary>
    /// Relative paths such as "set/global" and "room/" plus the channel name resolve against
    /// BaseUri through BaseAddress.
    /// </summary>
    private readonly HttpClient mHttpClient; 

    private readonly Dictionary<string, EmoteEntry> mCachedGlobalEmotes;
    private readonly Dictionary<string, EmoteEntry> mCachedRoomEmotes;

    // The channel name of the channel
    private string mMyChannelName;
    // The channel id of the channel
    private string mRoomId;

    public FrankerFaceZClient() {
        mHttpClient = new HttpClient() {
            BaseAddress = new Uri(BaseUri)
        };
        mCachedGlobalEmotes = new Dictionary<string, EmoteEntry>();
        mCachedRoomEmotes = new Dictionary<string, EmoteEntry>();
    }

    /// <summary>
    /// The finalizer disposes the client when the object is collected.
    /// </summary>
    ~FrankerFaceZClient() {
        mHttpClient.Dispose();
    }

    public string Name => "FrankerFaceZ";

    public void SetChannel(string name, string roomId) {
        mMyChannelName = name;
        mRoomId = roomId;
    }

    public async Task LoadEmoteSetsAsync() {
        // Clearing up front means a failed or rejected response leaves the cache empty rather than
        // holding the previous channel's emotes.
        mCachedGlobalEmotes.Clear();
        mCachedRoomEmotes.Clear();

        // Only WebException, HttpRequestException and TaskCanceledException are caught here; any other exception, such
        // as a parse error, leaves this method before the room emotes load.
        try {
            var response = await mHttpClient.GetAsync("set/global");
            if (response.IsSuccessStatusCode) {
                string result = await response.Content.ReadAsStringAsync();
                EmoteSetsResponse globalEmotes = JsonConvert.DeserializeObject<EmoteSetsResponse>(result);

                mCachedGlobalEmotes.Clear();
                // DefaultSets holds integer ids, but Sets is keyed by string, so each id is
                // converted with ToString; ids with no matching set are skipped.
                foreach (int key in globalEmotes.DefaultSets) {
                    if (!globalEmotes.Sets.ContainsKey(key.ToString())) continue;
                    foreach (EmoteData ffzEmote in globalEmotes.Sets[key.ToString()].Emotes) {
                        var emote = new EmoteEntry();
                        KeyValuePair<string, string> smallestSize = ffzEmote.Urls.Last();
                        emote.Url = "https:" + smallestSize.Value;
                        emote.Name = ffzEmote.Name;
                        emote.Source = "FrankerFaceZ";

                        // On duplicate names the first emote wins and later ones are only logged.
                        if (mCachedGlobalEmotes.ContainsKey(ffzEmote.Name)) {
                            Log.Error("Global emote " + ffzEmote.Name + " is already cached");
                            continue;
                        }
                        mCachedGlobalEmotes.Add(ffzEmote.Name, emote);
                    }
                }
            }
        } catch (WebException e) {
            Log.Error(e, "FfzEmoteService.PreloadGlobalEmotes");
        } catch (HttpRequestException e) {
            Log.Error(e, "FfzEmoteService.PreloadGlobalEmotes");
        } catch (TaskCanceledException e) {
            Log.Error(e, "FfzEmoteService.PreloadStaticEmotes");
        }

        try {
            var response = await mHttpClient.GetAsync("room/" + mMyChannelName);
            if (response.IsSuccessStatusCode) {
                string result = await response.Content.ReadAsStringAsync();
                RoomEmotesResponse roomEmotes = JsonConvert.DeserializeObject<RoomEmotesResponse>(result);

                // The room set is accepted only if the response's Twitch id equals the id given to
                // SetChannel and its set id exists in Sets; otherwise the room cache stays empty.
                if (roomEmotes.Room.TwitchId == mRoomId && roomEmotes.Sets.ContainsKey(roomEmotes.Room.Set.ToString())) {
                    mCachedRoomEmotes.Clear();
                    foreach (EmoteData ffzEmote in roomEmotes.Sets[roomEmotes.Room.Set.ToString()].Emotes) {
                        var emote = new EmoteEntry();
                        KeyValuePair<string, string> smallestSize = ffzEmote.Urls.Last();
                        emote.Url = "https:" + smallestSize.Value;
                        emote.Name = ffzEmote.Name;
                        emote.Source = "FrankerFaceZ";

                        if (mCachedRoomEmotes.ContainsKey(ffzEmote.Name)) {
                            Log.Error("Room emote " + ffzEmote.Name + " is already cached");
                            continue;
                        }
                        mCachedRoomEmotes.Add(ffzEmote.Name, emote);
                    }
                }
            }
        } catch (WebException e) {
            Log.Error(e, "FfzEmoteService.PreloadRoomEmotes");
        } catch (TaskCanceledException e) {
            Log.Error(e, "FfzEmoteService.PreloadRoomEmotes");
        }
    }

    /// <summary>
    /// Global emotes are checked first, so a room emote sharing a global emote's name is never
    /// returned; when neither cache has the name, emote is null and the result is false.
    /// </summary>
    public bool TryGetEmote(string s, out EmoteEntry emote) {
         if (mCachedGlobalEmotes.TryGetValue(s, out emote)) {
            return true;
        }
        return mCachedRoomEmotes.TryGetValue(s, out emote);
    }
}
