/*
 * Loads 7TV emote lists over HTTP and answers emote-code lookups against them. A caller stores the
 * channel with ProcessMessage, then awaits RunAsync, which empties both dictionaries and refills
 * them from a global request and then a per-channel request. TryParse reads those dictionaries
 * afterwards. Each request has its own try block, so a failed global fetch still lets the channel
 * fetch run, and a failed or non-success request leaves its dictionary empty.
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

public class SevenTvEmoteClient : IMessageParser
{
    /// <summary>
    /// This is read on every access, but only the constructor reads it, so SEVENTV_API_URL must be
    /// set before construction; when it is unset, the public v2 API base is used.
    /// </summary>
    private static string SevenTvApiUrl => Environment.GetEnvironmentVariable("SEVENTV_API_URL") ?? "https://api.7tv.app/v2/";
    private static readonly JsonSerializer Serializer = new JsonSerializer();
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Keyed by emote name with the default case-sensitive comparer; when a name repeats, the first
    /// emote is kept.
    /// </summary>
    private readonly Dictionary<string, MediaItem> _globalEmotes = new Dictionary<string, MediaItem>();
    private readonly Dictionary<string, MediaItem> _channelEmotes = new Dictionary<string, MediaItem>();
    private string _channelId;
    private string _channelName;

    public SevenTvEmoteClient()
    {
        _httpClient = new HttpClient
        {
            BaseAddress = new Uri(SevenTvApiUrl)
        };
    }

    /// <summary>
    /// Releases the HttpClient only when the instance is finalized.
    /// </summary>
    ~SevenTvEmoteClient()
    {
        _httpClient.Dispose();
    }

    public string ProviderName => "7TV";

    /// <summary>
    /// This only stores the ids; the channel request in RunAsync reads _channelId, so this call
    /// must come before RunAsync.
    /// </summary>
    public void ProcessMessage(string channelId, string channelName)
    {
        _channelId = channelId;
        _channelName = channelName;
    }

    public async Task RunAsync()
    {
        // Both sets are cleared up front so that a failed request leaves no emotes from an earlier
        // run.
        _globalEmotes.Clear();
        _channelEmotes.Clear();

        try
        {
            var response = await _httpClient.GetAsync("emotes/global");

            if (response.IsSuccessStatusCode)
            {
                var content = response.Content;
                using var result = await content.ReadAsStreamAsync().ConfigureAwait(false);
                using var streamReader = new StreamReader(result);
                using var jsonTextReader = new JsonTextReader(streamReader);
                var data = Serializer.Deserialize<List<ImageInfo>>(jsonTextReader);

                _globalEmotes.Clear();

                foreach (var globalEmote in data!)
                {
                    var emote = new MediaItem
                    {
                        Name = globalEmote.Name
                    };

                    // Urls holds a list of groups, and the last entry of the last group becomes
                    // the image URL. With groups A and B, the final entry of B is used; with no
                    // groups, ImageUrl stays unset.
                    var gifUrls = globalEmote.Urls.LastOrDefault();
                    if (gifUrls != null)
                    {
                        emote.ImageUrl = gifUrls.Last();
                    }

                    emote.Type = "3x";

                    // For a duplicate name, the first emote stays and only the later name is
                    // logged.
                    if (!this._globalEmotes.ContainsKey(globalEmote.Name))
                    {
                        _globalEmotes.Add(globalEmote.Name, emote);
                    }
                    else
                    {
                        Log.Error($"{globalEmote.Name}  ");
                    }
                }
            }
        }
        catch (ArgumentNullException error)
        {
            Log.Error(error, "ExtractGlobalEmotes: ArgumentNullException.");
        }
        catch (HttpRequestException error)
        {
            Log.Error(error, "ExtractGlobalEmotes: HttpRequestException.");
        }
        catch (WebException error)
        {
            Log.Error(error, "ExtractGlobalEmotes: WebException.");
        }

        try
        {
            // The path is relative to BaseAddress, so a channel id of 123 requests
            // users/123/emotes under the configured base.
            var response = await _httpClient.GetAsync($"users/{_channelId}/emotes");

            if (response.IsSuccessStatusCode)
            {
                var content = response.Content;
                using var result = await content.ReadAsStreamAsync().ConfigureAwait(false);
                using var streamReader = new StreamReader(result);
                using var jsonTextReader = new JsonTextReader(streamReader);
                var data = Serializer.Deserialize<List<ImageInfo>>(jsonTextReader);

                _channelEmotes.Clear();

                foreach (var channelEmote in data!)
                {
                    var emote = new MediaItem
                    {
                        Name = channelEmote.Name
                    };

                    var gifUrls = channelEmote.Urls.LastOrDefault();
                    if (gifUrls != null)
                    {
                        emote.ImageUrl = gifUrls.Last();
                    }

                    emote.Type = "3x";

                    if (!this._channelEmotes.ContainsKey(channelEmote.Name))
                    {
                        _channelEmotes.Add(channelEmote.Name, emote);
                    }
                    else
                    {
                        Log.Error($"{channelEmote.Name}  ");
                    }
                }
            }
        }
        catch (ArgumentNullException error)
        {
            Log.Error(error, "ExtractChannelEmotes: ArgumentNullException.");
        }
        catch (HttpRequestException error)
        {
            Log.Error(error, "ExtractChannelEmotes: HttpRequestException.");
        }
        catch (WebException error)
        {
            Log.Error(error, "ExtractChannelEmotes: WebException.");
        }
    }

    public bool TryParse(string code, out MediaItem emote)
    {
        // Global emotes are checked first, so a name present in both sets resolves to the global
        // one.
        if (this._globalEmotes.TryGetValue(code, out emote))
        {
            return true;
        }

        return this._channelEmotes.TryGetValue(code, out emote);
    }
}
