/*
 * Fetches 7TV emote lists over HTTP into two name-keyed dictionaries and answers emote-name
 * lookups from them. JoinChannel stores the user id that FetchEmotes7Tv later puts into its second
 * request path, so it has to be called before fetching. FetchEmotes7Tv fills one dictionary from
 * the API root and the other from that user's emote list, handling each request on its own.
 * TryParseEmotes reads both dictionaries, checking the root set first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Serilog;

public class SevenTvClient : IEmoteService
{
    /// <summary>
    /// Relative paths below resolve against this base. The trailing slash makes "users/..." append
    /// to it rather than replace its last segment.
    /// </summary>
    private const string EmoteProvider7TvBaseUrl = "https://api.7tv.app/v2/";

    private static readonly JsonSerializer Serializer = new JsonSerializer();

    public string EmoteProviderBttvBaseUrl { get; }

    private readonly HttpClient _httpClient;
    /// <summary>
    /// Emotes from the request to the API root, keyed by exact emote name.
    /// </summary>
    private readonly Dictionary<string, MediaAsset> _emotes7Tv;
    /// <summary>
    /// Holds the emotes from the per-user request, keyed by name. TryParseEmotes checks it second.
    /// </summary>
    private readonly Dictionary<string, MediaAsset> _emotesBttv;

    private string _user7tvId;
    private string _user7tvBearerToken;

    public SevenTvClient()
    {
        _httpClient = new HttpClient();
        _httpClient.BaseAddress = new Uri(EmoteProvider7TvBaseUrl);
        _emotesBttv = new Dictionary<string, MediaAsset>();
        _emotes7Tv = new Dictionary<string, MediaAsset>();
    }

    ~SevenTvClient()
    {
        _httpClient.Dispose();
    }
    
    /// <summary>
    /// Only stores the values; nothing is requested here, and the id takes effect at the next
    /// FetchEmotes7Tv call.
    /// </summary>
    public void JoinChannel(string user7TvId, string bearerToken)
    {
        _user7tvId = user7TvId;
        _user7tvBearerToken = bearerToken;
    }

    public async System.Threading.Tasks.Task FetchEmotes7Tv()
    {
        // Both dictionaries are emptied up front, so a failed request leaves its set empty until
        // the next successful fetch rather than keeping old entries.
        _emotesBttv.Clear();
        _emotes7Tv.Clear();

        try
        {
            // An empty relative path requests the base address itself. A non-success status is
            // skipped without logging, leaving the set empty.
            var response = await _httpClient.GetAsync("");
            if (response.IsSuccessStatusCode)
            {
                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var streamReader = new StreamReader(stream))
                using (var jsonTextReader = new JsonTextReader(streamReader))
                {
                    var emoteJson = Serializer.Deserialize<List<ImageInfo>>(jsonTextReader);

                    _emotes7Tv.Clear();

                    foreach (var emote in emoteJson)
                    {
                        // Takes the last inner group of Urls, and then that group's last entry as
                        // the image URL. Emotes with no groups are skipped. A null Urls makes
                        // LastOrDefault throw ArgumentNullException, which the catch below logs,
                        // ending the rest of the loop.
                        var urls = emote.Urls.LastOrDefault();
                        if (urls == null)
                        {
                            continue;
                        }

                        var mediaAsset = new MediaAsset
                        {
                            ImageUrl = urls.Last(),
                            Name = emote.Name,
                            Provider = "7TV",
                        };

                        // When names repeat, the first entry is kept and later ones are logged and
                        // dropped.
                        if (!_emotes7Tv.ContainsKey(emote.Name))
                        {
                            _emotes7Tv.Add(emote.Name, mediaAsset);
                        }
                        else
                        {
                            Log.Error($"Duplicate emote {emote.Name} skipped");
                        }
                    }
                }
            }
        }
        catch (ArgumentNullException ex)
        {
            // Catching here lets the per-user request below still run after the root request
            // fails.
            Log.Error(ex, "Failed fetching emotes");
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "Failed fetching emotes");
        }
        catch (WebException ex)
        {
            Log.Error(ex, "Failed fetching emotes");
        }

        // If JoinChannel was never called, the null id interpolates as empty, giving the path
        // users//emotes.
        try
        {
            // fetch for just the user, if they have 7tv
            var response2 = await _httpClient.GetAsync($"users/{_user7tvId}/emotes");
            if (response2.IsSuccessStatusCode)
            {
                using (var stream = await response2.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var streamReader = new StreamReader(stream))
                using (var jsonTextReader = new JsonTextReader(streamReader))
                {
                    var emoteJson = Serializer.Deserialize<List<ImageInfo>>(jsonTextReader);

                    _emotesBttv.Clear();

                    foreach (var emote in emoteJson)
                    {
                        var urls = emote.Urls.LastOrDefault();
                        if (urls == null)
                        {
                            continue;
                        }

                        var mediaAsset = new MediaAsset
                        {
                            ImageUrl = urls.Last(),
                            Name = emote.Name,
                            Provider = "7TV",
                        };

                        if (!_emotesBttv.ContainsKey(emote.Name))
                        {
                            _emotesBttv.Add(emote.Name, mediaAsset);
                        }
                        else
                        {
                            Log.Error($"Duplicate emote {emote.Name} skipped");
                        }
                    }
                }
            }
        }
        catch (ArgumentNullException ex)
        {
            Log.Error(ex, "Failed fetching emotes. Invalid Url");
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "Failed fetching emotes");
        }
        catch (WebException ex)
        {
            Log.Error(ex, "Failed fetching emotes");
        }
    }

    public bool TryParseEmotes(string emoteName, out MediaAsset mediaAsset)
    {
        // Root emotes take precedence: if both sets contain the same name, the root entry is
        // returned. On a miss in both, mediaAsset ends up null and the result is false.
        if (_emotes7Tv.TryGetValue(emoteName, out mediaAsset))
        {
            return true;
        }

        return _emotesBttv.TryGetValue(emoteName, out mediaAsset);
    }
}
