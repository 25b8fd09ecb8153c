/*
 * Fetches the global and channel emote lists from the 7TV API and turns each emote into a CardInfo
 * keyed by its name. SetChannel must run before LoadEmotesAsync, because the channel request path
 * is built from the stored user name. LoadEmotesAsync rebuilds both dictionaries, which
 * TryGetEmote then reads. The sets are emptied when a load starts, so a lookup made during a load
 * can miss emotes that were present before it.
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

// ReSharper disable once CheckNamespace
namespace Twitch.ChatClient
{
    public class SevenTvClient : IEmoteService
    {
        /// <summary>
        /// The trailing slash matters: relative paths such as "emotes/global" are resolved under
        /// "v2/" instead of replacing that segment.
        /// </summary>
        private const string BaseUrl = "https://api.7tv.app/v2/";

        /// <summary>
        /// Shared by every instance and used with default settings for both responses.
        /// </summary>
        private static readonly JsonSerializer _deserializer = new JsonSerializer();

        private readonly HttpClient _httpClient;

        /// <summary>
        /// Both sets use the default case-sensitive string comparer, so emote names must match
        /// exactly.
        /// </summary>
        private readonly Dictionary<string, CardInfo> _globalEmoteSet;
        private readonly Dictionary<string, CardInfo> _streamerEmoteSet;

        private string _userName;
        private string _userId;

        public SevenTvClient()
        {
            _httpClient = new HttpClient();
            _httpClient.BaseAddress = new Uri(BaseUrl);

            _globalEmoteSet = new Dictionary<string, CardInfo>();
            _streamerEmoteSet = new Dictionary<string, CardInfo>();
        }

        /// <summary>
        /// The class is not IDisposable, so the HttpClient is released only when the garbage
        /// collector finalizes the instance.
        /// </summary>
        ~SevenTvClient()
        {
            _httpClient.Dispose();
        }

        public string ServiceName
        {
            get { return "7TV"; }
        }

        public void SetChannel(string userName, string userId)
        {
            _userName = userName;
            _userId = userId;
        }

        public async Task LoadEmotesAsync()
        {
            // Used for both responses, which share the same list-of-ImageInfo JSON shape.
            static List<ImageInfo> Deserialize(JsonSerializer serializer, Stream stream)
            {
                using StreamReader streamReader = new StreamReader(stream);
                using JsonTextReader jsonTextReader = new JsonTextReader(streamReader);
                return serializer.Deserialize<List<ImageInfo>>(jsonTextReader);
            }

            // Clearing up front means a failed or unsuccessful request leaves that set empty
            // rather than keeping stale emotes.
            _globalEmoteSet.Clear();
            _streamerEmoteSet.Clear();

            // Each request has its own try block, so a failed global fetch does not stop the
            // channel fetch. Only these three exception types are caught; a JSON parse error, for
            // example, propagates to the caller.
            try
            {
                var responseGlobal = await _httpClient.GetAsync("emotes/global");
                // A non-success status is skipped without logging, and the global set stays empty.
                if (responseGlobal.IsSuccessStatusCode)
                {
                    using var stream = await responseGlobal.Content.ReadAsStreamAsync().ConfigureAwait(false);

                    var emoteGlobal = Deserialize(_deserializer, stream);

                    _globalEmoteSet.Clear();

                    foreach (var emote in emoteGlobal)
                    {
                        var card = new CardInfo()
                        {
                            Type = "7TV",
                            Name = emote.Name
                        };
                        // Takes the last element of the last URL entry; for example, entries
                        // [["1","a"],["4","b"]] give "b". If there are no entries, ImageUrl stays
                        // unset.
                        var urls = emote.Urls.LastOrDefault();
                        if (urls != null)
                        {
                            card.ImageUrl = urls.Last();
                        }

                        // The first emote with a given name is kept; later ones are logged and
                        // dropped.
                        if (!_globalEmoteSet.ContainsKey(emote.Name))
                        {
                            _globalEmoteSet.Add(emote.Name, card);
                        }
                        else
                        {
                            Log.Error("[7tv] Duplicate emote: " + emote.Name + ".");
                        }
                    }
                }
            }
            catch (ArgumentNullException ane)
            {
                Log.Error(ane, "[7tv] ArgumentNullException: ");
            }
            catch (HttpRequestException hre)
            {
                Log.Error(hre, "[7tv] HttpRequestException: ");
            }
            catch (WebException we)
            {
                Log.Error(we, "[7tv] WebException: ");
            }

            try
            {
                // Uses the name stored by SetChannel, not the id.
                var responseUser = await _httpClient.GetAsync(
                    $"users/{_userName}/emotes");
                if (responseUser.IsSuccessStatusCode)
                {
                    using var stream = await responseUser.Content.ReadAsStreamAsync().ConfigureAwait(false);

                    var emoteChannel = Deserialize(_deserializer, stream);

                    _streamerEmoteSet.Clear();

                    foreach (var emote in emoteChannel)
                    {
                        var card = new CardInfo()
                        {
                            Type = "7TV",
                            Name = emote.Name
                        };
                        var urls = emote.Urls.LastOrDefault();
                        if (urls != null)
                        {
                            card.ImageUrl = urls.Last();
                        }

                        if (!_streamerEmoteSet.ContainsKey(emote.Name))
                        {
                            _streamerEmoteSet.Add(emote.Name, card);
                        }
                        else
                        {
                            Log.Error("[7tv] Duplicate emote: " + emote.Name + ".");
                        }
                    }
                }
            }
            catch (ArgumentNullException ane)
            {
                Log.Error(ane, "[7tv] ArgumentNullException: ");
            }
            catch (HttpRequestException hre)
            {
                Log.Error(hre, "[7tv] HttpRequestException: ");
            }
            catch (WebException we)
            {
                Log.Error(we, "[7tv] WebException: ");
            }
        }

        /// <summary>
        /// The global set is checked first, so a name found in both sets resolves to the global
        /// card.
        /// </summary>
        public bool TryGetEmote(string value, out CardInfo emote)
        {
            if (_globalEmoteSet.TryGetValue(value, out emote))
            {
                return true;
            }

            if (_streamerEmoteSet.TryGetValue(value, out emote))
            {
                return true;
            }

            return false;
        }
    }
}
