/*
 * Loads 7TV chat badges over HTTP into two lookup tables keyed by badge name, one global and one
 * for a Twitch user, and resolves names against them. The user request path is built from the id
 * stored by SetUser, so that call comes before LoadEmotesAsync. LoadEmotesAsync empties both
 * tables and then runs two independent fetches, so a failed global fetch does not stop the user
 * fetch. TryGetChatBadge checks the global table before the user table.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Serilog;

public class SevenTvChatBadges : ChatModule
{
    /// <summary>
    /// Relative paths such as "badges?loader=full" resolve against this base, so it keeps its
    /// trailing slash; without it the "v2" segment would be replaced during resolution.
    /// </summary>
    private const string _baseApiUrl = "https://api.7tv.app/v2/";

    /// <summary>
    /// Shared by all instances; both responses are deserialized straight from the response stream
    /// rather than from a buffered string.
    /// </summary>
    private static readonly JsonSerializer _serializer = new JsonSerializer();

    private readonly HttpClient _httpClient;
    /// <summary>
    /// The first entry for a name wins; later items with the same name are only logged.
    /// </summary>
    private readonly Dictionary<string, ChatBadge> _globalBadges;
    private readonly Dictionary<string, ChatBadge> _userBadges;

    private string _userId;
    private string _apiKey;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public SevenTvChatBadges()
    {
        _httpClient = new HttpClient
        {
            BaseAddress = new System.Uri(_baseApiUrl)
        };

        _globalBadges = new Dictionary<string, ChatBadge>();
        _userBadges = new Dictionary<string, ChatBadge>();
    }

    ~SevenTvChatBadges()
    {
        _httpClient.Dispose();
    }

    public string ServiceName => "7TV";

    public void SetUser(string userId, string apiKey)
    {
        _userId = userId;
        _apiKey = apiKey;
    }

    public async Task LoadEmotesAsync()
    {
        // Clearing first means a fetch that fails or returns a non-success status leaves its table
        // empty rather than holding the previous load.
        _globalBadges.Clear();
        _userBadges.Clear();

        try
        {
            // A non-success status skips parsing without logging; only the three caught exception
            // types are logged, and any other exception reaches the caller.
            var globalBadgeResponseMessage = await _httpClient.GetAsync("badges?loader=full");
            if (globalBadgeResponseMessage.IsSuccessStatusCode)
            {
                using var globalBadgeContentStream = await globalBadgeResponseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
                using var globalBadgeContentReader = new StreamReader(globalBadgeContentStream);
                using var globalBadgeJsonReader = new JsonTextReader(globalBadgeContentReader);
                var globalBadges = _serializer.Deserialize<List<SevenTvEmoteItem>>(globalBadgeJsonReader);

                _globalBadges.Clear();
                foreach (var badge in globalBadges)
                {
                    var chatBadge = new ChatBadge
                    {
                        Name = badge.Name,
                        Type = "7TV"
                    };

                    // Urls holds lists of URLs; the last inner list is taken and its last entry
                    // becomes the image. For [[a,b],[c,d]] the image is d, and for an empty Urls
                    // the ImageUrl stays unset.
                    var urls = badge.Urls.LastOrDefault();
                    if (urls != null)
                        chatBadge.ImageUrl = urls.Last();

                    if (!_globalBadges.ContainsKey(badge.Name))
                        _globalBadges.Add(badge.Name, chatBadge);
                    else
                        Log.Error("7TV global emote " + badge.Name + " is already registered!");
                }
            }
        }
        catch (System.ArgumentNullException error)
        {
            Log.Error(error, "7TV global badge fetching has failed!");
        }
        catch (HttpRequestException error)
        {
            Log.Error(error, "7TV global badge fetching has failed!");
        }
        catch (System.Net.WebException error)
        {
            Log.Error(error, "7TV global badge fetching has failed!");
        }

        try
        {
            // Expects the same item-list shape as the global response and fills the user table by
            // the same rules.
            var userBadgeResponseMessage = await _httpClient.GetAsync("users/twitch/" + _userId);
            if (userBadgeResponseMessage.IsSuccessStatusCode)
            {
                using var userBadgeContentStream = await userBadgeResponseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
                using var userBadgeContentReader = new StreamReader(userBadgeContentStream);
                using var userBadgeJsonReader = new JsonTextReader(userBadgeContentReader);
                var userBadges = _serializer.Deserialize<List<SevenTvEmoteItem>>(userBadgeJsonReader);

                _userBadges.Clear();
                foreach (var badge in userBadges)
                {
                    var chatBadge = new ChatBadge
                    {
                        Name = badge.Name,
                        Type = "7TV"
                    };

                    var urls = badge.Urls.LastOrDefault();
                    if (urls != null)
                        chatBadge.ImageUrl = urls.Last();

                    if (!_userBadges.ContainsKey(badge.Name))
                        _userBadges.Add(badge.Name, chatBadge);
                    else
                        Log.Error("7TV user emote " + badge.Name + " is already registered!");
                }
            }
        }
        catch (System.ArgumentNullException error)
        {
            Log.Error(error, "7TV user badge fetching has failed!");
        }
        catch (HttpRequestException error)
        {
            Log.Error(error, "7TV user badge fetching has failed!");
        }
        catch (System.Net.WebException error)
        {
            Log.Error(error, "7TV user badge fetching has failed!");
        }
    }

    public bool TryGetChatBadge(string badgeId, out ChatBadge badge)
    {
        // A name present in both tables resolves to the global badge; on a miss in both, false is
        // returned and badge holds the default value left by the last TryGetValue.
        if (_globalBadges.TryGetValue(badgeId, out badge))
            return true;

        if (_userBadges.TryGetValue(badgeId, out badge))
            return true;

        return false;
    }
}
