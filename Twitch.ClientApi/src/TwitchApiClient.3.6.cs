/*
 * Wraps calls to Twitch's Kraken HTTP API. Most methods build a RequestOptions value (HTTP method,
 * Accept types, one header, an optional token), pair it with a URL and query string in an
 * ApiRequest, await SendAsync, check the status code, and read one named property of the response
 * JSON into model objects. Failures are logged and returned as null rather than thrown. The
 * exception is the methods that return JsonModelResult: they pass the raw TwitchResult and a
 * property name on without checking. SearchAllAsync calls SearchAsync, which calls
 * RequestListAsync, and GetGamesByIdsAsync filters the result of GetTopGames. The poll methods
 * send a "sha1=" token, and ParsePollAsync posts through its own HttpClient instead of SendAsync
 * and always clears pendingRequest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HttpMethod = System.Net.Http.HttpMethod;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Formatting = Newtonsoft.Json.Formatting;
using JsonError = Twitch.Common.Models.Api.JsonError;

public partial class TwitchApiClient
{
    /// <summary>
    /// Passes "get_moderators" and 0 to RequestSingleAsync, with the three arguments unchanged, and
    /// returns its result.
    /// </summary>
    public async Task<SearchHit> RequestAsync(string b, string @as, string by)
    {
        return await RequestSingleAsync("get_moderators", 0, b, @as, by);
    }

    public async Task<List<SearchHit>> SearchAsync(string b, string @as, string by)
    {
        List<SearchHit> list = await RequestListAsync("get_moderators", 0, b, @as, by);
        List<SearchHit> list2 = list;
        // An empty list is turned into null, so callers get null instead of a list with Count 0.
        List<SearchHit> list3 = (list2.Count > 0) ? list2 : null;
        return list3;
    }

    public async Task<List<SearchHit>> SearchAllAsync(string b, string @as, string by)
    {
        List<SearchHit> list = await SearchAsync(b, @as, by);
        List<SearchHit> list2 = list;
        // Both branches return what SearchAsync returned, so null stays null and a non-empty list
        // passes through unchanged.
        List<SearchHit> list3 = (list != null) ? list2 : null;
        return list3;
    }

    public async Task<List<SearchHit>> GetAllAsync(string b, string @as, string by)
    {
        string text = "https://api.twitch.tv/kraken/moderators";
        string text2 = string.Empty;
        // Asks only for the first page: the limit comes from the shared constant and the offset is
        // fixed at 0, giving "?limit=N&offset=0".
        text2 += $"?limit={TwitchResult.MAX_STREAMS_PER_REQUEST}";
        text2 += $"&offset={0}";
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Get;
        options.AcceptTypes = new string[0];
        // The third argument becomes the "OAuth <by>" Authorization header, and the first argument
        // goes into options.Token.
        options.Headers = new HeaderPair[1] { new HeaderPair("Authorization", "OAuth " + by) };
        options.Token = b;
        ApiRequest request = new ApiRequest("https://api.twitch.tv/kraken/moderators", text2, options);
        TwitchResult result = await SendAsync(request, null, default(uint));
        // Casting the status to uint makes any code above 299 a failure. For example, 404 is
        // logged and gives null, while 204 goes on to parse.
        if ((uint)result.StatusCode > 299u)
        {
            var msg = result.Msg;
            Logger.Error($"HTTP request errored ({result.StatusCode}, {result.Message}) {text} {msg}", Array.Empty<object>());
            await Task.CompletedTask;
            return null;
        }
        // Reads the "users" array of the response into SearchHit objects. The ?. in the log keeps
        // a null result from throwing while the count is logged.
        List<SearchHit> result3 = result.Msg.As<List<SearchHit>>("users");
        Logger.Verbose($"Mods {result3?.Count}", Array.Empty<object>());
        await Task.CompletedTask;
        return result3;
    }

    public async Task<List<SearchHit>> QueryAsync(string b, string @as, string by, string @do)
    {
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Post;
        // The caller chooses the only Accept type. The POST goes to users/{@as}/follows/channels
        // with no query string.
        options.AcceptTypes = new string[1] { @do };
        options.Headers = new HeaderPair[1] { new HeaderPair("Authorization", "OAuth " + by) };
        options.Token = b;
        ApiRequest request = new ApiRequest("https://api.twitch.tv/kraken/users/" + @as + "/follows/channels", null, options);
        TwitchResult result = await SendAsync(request);
        // Only exactly 200 counts as success here, unlike the ≤299 range used elsewhere, so a 201
        // gives null.
        if (result.StatusCode == HttpStatusCode.OK)
        {
            List<SearchHit> result3 = new List<SearchHit>();
            var msg = result.Msg;
            // Each entry of "users" has its created_at and _links logged, then is converted to a
            // SearchHit. The list keeps the JSON order.
            IEnumerable<JToken> users = msg.GetValue("users");
            foreach (JToken user in users)
            {
                Logger.Debug("Follow: { Date: {0}, Link: {1} }", new object[2]
                {
                    user["created_at"],
                    user["_links"]
                });
                result3.Add(user.ToObject<SearchHit>());
            }
            return result3;
        }
        return null;
    }

    public async Task<List<GameInfo>> GetTopGamesAsync()
    {
        string text = "https://api.twitch.tv/kraken/games/top";
        string text2 = string.Empty;
        text2 += $"?limit={TwitchResult.MAX_STREAMS_PER_REQUEST}";
        text2 += $"&offset={0}";
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Get;
        // Sends the v5 Accept type and a Client-ID header but no OAuth token. The games come from
        // the "top" property.
        options.AcceptTypes = new string[1] { "application/vnd.twitchtv.v5+json" };
        options.Headers = new HeaderPair[1] { new HeaderPair("Client-ID", ClientId) };
        ApiRequest request = new ApiRequest(text, text2, options);
        TwitchResult result = await SendAsync(request);
        // Success is 299 or below. Failures here are logged at Verbose level, while most other
        // methods in this class log them at Error level.
        if ((uint)result.StatusCode <= 299u)
        {
            List<GameInfo> result3 = result.Msg.As<List<GameInfo>>("top");
            Logger.Verbose($"Top Games {result3?.Count}", Array.Empty<object>());
            return result3;
        }
        var msg = result.Msg;
        Logger.Verbose($"HTTP request errored ({result.StatusCode}, {result.Message}) {text} {msg}", Array.Empty<object>());
        return null;
    }

    public async Task<List<GameInfo>> SearchGamesAsync(string b)
    {
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Get;
        options.AcceptTypes = new string[1] { "application/vnd.twitchtv.v5+json" };
        options.Headers = new HeaderPair[1] { new HeaderPair("Client-ID", ClientId) };
        options.Token = b;
        // Uses the games/followed endpoint with b as the token and reads the "follows" property
        // into GameInfo objects.
        ApiRequest request = new ApiRequest("https://api.twitch.tv/kraken/games/followed", null, options);
        TwitchResult result = await SendAsync(request);
        if ((uint)result.StatusCode > 299u)
        {
            var msg = result.Msg;
            Logger.Error($"HTTP request errored ({result.StatusCode}, {result.Message}) {msg}", Array.Empty<object>());
            return null;
        }
        List<GameInfo> result3 = result.Msg.As<List<GameInfo>>("follows");
        Logger.Verbose($"Followed Games {result3?.Count}", Array.Empty<object>());
        return result3;
    }

    public async Task<GameInfo> GetGameAsync(string b)
    {
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Get;
        options.AcceptTypes = new string[1] { "application/vnd.twitchtv.v5+json" };
        options.Headers = new HeaderPair[1] { new HeaderPair("Client-ID", ClientId) };
        options.Token = b;
        // Calls the same endpoint as SearchGamesAsync but reads a single GameInfo from the "game"
        // property.
        ApiRequest request = new ApiRequest("https://api.twitch.tv/kraken/games/followed", null, options);
        TwitchResult result = await SendAsync(request);
        if ((uint)result.StatusCode <= 299u)
        {
            return result.Msg.As<GameInfo>("game");
        }
        var msg = result.Msg;
        Logger.Error($"HTTP request errored ({result.StatusCode}, {result.Message}) {msg}", Array.Empty<object>());
        return null;
    }

    public async Task<List<GameInfo>> GetGamesByIdsAsync(List<string> b)
    {
        List<GameInfo> result = new List<GameInfo>();
        // One GetTopGames request serves every name in b. An empty b still makes that request and
        // returns an empty list.
        List<Twitch.Common.Models.Api.Game> result2 = await GetTopGames();
        List<string> result3 = b;
        foreach (string item in result3)
        {
            // A name missing from the top games is skipped. Names match regardless of letter case.
            // The output keeps the order of b, and a name listed twice is added twice.
            Twitch.Common.Models.Api.Game game = result2.FirstOrDefault((Twitch.Common.Models.Api.Game g) => g.Game.Name.Equals(item, StringComparison.OrdinalIgnoreCase));
            if (game != null)
                result.Add(game.Game);
        }
        return result;
    }

    public async Task<LeaderboardResponse> FetchPageAsync(int b)
    {
        string text = "https://api.twitch.tv/kraken/search/games";
        string text2 = string.Empty;
        text2 += $"?limit={TwitchResult.MAX_STREAMS_PER_REQUEST}";
        text2 += $"&offset={0}";
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Get;
        options.AcceptTypes = new string[1] { "application/vnd.twitchtv.v5+json" };
        options.Headers = new HeaderPair[1] { new HeaderPair("Client-ID", ClientId) };
        ApiRequest request = new ApiRequest(text, text2, options);
        TwitchResult intent = await SendAsync(request);
        // The status is not checked here. The TwitchResult and the "games" key go into a
        // JsonModelResult, which is returned as a LeaderboardResponse.
        return new JsonModelResult<List<GameInfo>>(intent, "games");
    }

    public async Task<LeaderboardResponse> RefreshItemAsync(int b)
    {
        string text = "https://api.twitch.tv/kraken/chat/emoticon_images";
        string text2 = string.Empty;
        // b is put into the query as written, e.g. b = 19151 gives "?emotesets=19151".
        text2 += $"?emotesets={b}";
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Get;
        options.AcceptTypes = new string[1] { "application/vnd.twitchtv.v5+json" };
        options.Headers = new HeaderPair[1] { new HeaderPair("Client-ID", ClientId) };
        ApiRequest request = new ApiRequest(text, text2, options);
        TwitchResult intent = await SendAsync(request);
        // An empty property name is passed, unlike the named keys in the other JsonModelResult
        // wrappers.
        return new JsonModelResult<List<GameInfo>>(intent, string.Empty);
    }

    public async Task<LeaderboardResponse> ReloadItemAsync(int b)
    {
        string text = "https://api.twitch.tv/api/bits/actions";
        // The int is added to the query string, e.g. b = 5 gives "?channel=5".
        string text2 = "?channel=" + b;
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Get;
        options.AcceptTypes = new string[1] { "application/vnd.twitchtv.v5+json" };
        options.Headers = new HeaderPair[1] { new HeaderPair("Client-ID", ClientId) };
        ApiRequest request = new ApiRequest(text, text2, options);
        TwitchResult intent = await SendAsync(request);
        return new JsonModelResult<List<GameInfo>>(intent, "actions");
    }

    private async Task<LeaderboardResponse> ReadItemAsync(string b, int @as)
    {
        // b is put directly into the path, with no escaping, before "/emoticons".
        string text = "https://api.twitch.tv/kraken/chat/" + b + "/emoticons";
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Get;
        options.AcceptTypes = new string[1] { "application/vnd.twitchtv.v5+json" };
        options.Headers = new HeaderPair[1] { new HeaderPair("Client-ID", ClientId) };
        ApiRequest request = new ApiRequest(text, null, options);
        TwitchResult intent = await SendAsync(request);
        return new JsonModelResult<List<GameInfo>>(intent, "emoticons");
    }

    public async Task<List<Poll>> GetPollsAsync(string b)
    {
        string text = "https://api.twitch.tv/kraken/channels/" + b + "/polls";
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Get;
        options.AcceptTypes = new string[1] { "application/vnd.twitchtv.v5+json" };
        options.Headers = new HeaderPair[1] { new HeaderPair("Client-ID", ClientId) };
        ApiRequest request = new ApiRequest(text, null, options);
        TwitchResult result = await SendAsync(request);
        if ((uint)result.StatusCode <= 299u)
        {
            var msg = result.Msg;
            // Each element of "polls" is tagged with kind "get_polls" and mapped through ToPoll.
            // ToList runs the lazy Select before the method returns, so the list keeps the JSON
            // order.
            return ((IEnumerable<JToken>)msg["polls"]).Select(delegate(JToken p)
            {
                PollSource source = default(PollSource);
                source.Kind = "get_polls";
                source.Data = p;
                return ToPoll(source);
            }).ToList();
        }
        var msg2 = result.Msg;
        Logger.Error($"HTTP request errored ({result.StatusCode}, {result.Message}) {msg2}", Array.Empty<object>());
        return null;
    }

    public async Task<Poll> FetchPollAsync(string b, string @as)
    {
        // Hashes the UTF-8 bytes of b with SHA-1 and writes each byte as two lowercase hex digits,
        // giving 40 characters; e.g. the bytes 0x0A 0xFF would become "0aff".
        string value = string.Join(string.Empty, HashAlgorithm.Create("SHA1").ComputeHash(Encoding.UTF8.GetBytes(b)).Select(x => x.ToString("x2")));
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Get;
        options.AcceptTypes = new string[1] { "application/vnd.twitchtv.v5+json" };
        options.Headers = new HeaderPair[1] { new HeaderPair("Authorization", "OAuth " + @as) };
        // The token is "sha1=" followed by that digest. The second argument goes into the
        // Authorization header.
        options.Token = "sha1=" + value;
        ApiRequest request = new ApiRequest("https://api.twitch.tv/kraken/polls/" + b, null, options);
        TwitchResult result = await SendAsync(request);
        if ((uint)result.StatusCode > 299u)
        {
            var msg = result.Msg;
            Logger.Error($"HTTP request errored ({result.StatusCode}, {result.Message}) {msg}", Array.Empty<object>());
            return null;
        }
        PollSource source = default(PollSource);
        source.Kind = "get_poll";
        // The whole response object, not one of its properties, goes to ToPoll with kind
        // "get_poll".
        source.Data = result.Msg;
        return ToPoll(source);
    }

    public async Task<Poll> ParsePollAsync(string b, JObject @as)
    {
        // Uses the same SHA-1 hex digest as FetchPollAsync, so CreateHttpClient gets a token in
        // the same "sha1=<hex>" form.
        string value = string.Join(string.Empty, HashAlgorithm.Create("SHA1").ComputeHash(Encoding.UTF8.GetBytes(b)).Select(x => x.ToString("x2")));
        try
        {
            // The using block disposes the client on every path out of the block: success, a
            // non-success status, or an exception.
            using (HttpClient httpClient = CreateHttpClient("sha1=" + value))
            {
                // Only channel_id comes from the arguments. The duration of 60 seconds, the two
                // choices, the 50 bits and 50 channel points per vote, and the title are fixed.
                // Null fields are serialized, and the JSON is indented.
                HttpResponseMessage response = await httpClient.PostAsJsonAsync<JsonBodyData>("https://api.twitch.tv/kraken/polls", new JsonBodyData
                {
                    channel_id = @as,
                    duration_seconds = 60,
                    choices = new List<ChoiceOption>
                    {
                        new ChoiceOption { title = "Option 1" },
                        new ChoiceOption { title = "Option 2" }
                    },
                    bits_per_vote = 50,
                    channel_points_per_vote = 50,
                    title = "Test Poll Title."
                }, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Include,
                    Formatting = Formatting.Indented
                });
                Logger.Verbose(response.ToString(), Array.Empty<object>());
                // A non-success status returns null right away. The finally block still runs and
                // clears pendingRequest.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
            }
        }
        catch (TaskCanceledException ex)
        {
            // This handler must stay above the general one. TaskCanceledException derives from
            // Exception, so cancellations and timeouts are caught here and logged as CANCEL.
            Logger.Error($"CANCEL {{ message: {ex.Message} , call stack: {ex.StackTrace} }}", Array.Empty<object>());
            return null;
        }
        catch (Exception ex)
        {
            // Any other failure, including one from building the client, is logged with its inner
            // exception and turned into null.
            Logger.Error($"EXCEPTION {{ message: {ex.Message}-{ex.InnerException} , call stack: {ex.StackTrace} }}", Array.Empty<object>());
            return null;
        }
        finally
        {
            // Clears pendingRequest whether the post succeeded, failed, or threw, so nothing stays
            // pending after this method.
            pendingRequest = null;
        }
        // A new Poll is returned only when the post succeeded; the response is only logged, never
        // parsed.
        return await Task.FromResult(new Poll());
    }

    public async Task<Poll> CreatePollAsync(string b, string @as, PollSettings by)
    {
        string text = "https://api.twitch.tv/kraken/polls";
        RequestOptions options = default(RequestOptions);
        options.Method = RequestMethod.Post;
        options.AcceptTypes = new string[1] { "application/vnd.twitchtv.v5+json" };
        options.Headers = new HeaderPair[1] { new HeaderPair("Authorization", "OAuth " + @as) };
        // b is used as given: unlike FetchPollAsync and ParsePollAsync, it is not hashed here.
        options.Token = "sha1=" + b;
        // The PollSettings value is passed as the fourth ApiRequest argument, next to the URL, a
        // null query, and the options.
        ApiRequest request = new ApiRequest(text, null, options, by);
        TwitchResult result = await SendAsync(request);
        // Only exactly 200 leads on to reading the poll. Any other code, including other 2xx
        // codes, is logged as an error and gives null.
        if (result.StatusCode == HttpStatusCode.OK)
        {
            // Reads a status from the response under the "new_poll" key before building the poll.
            var status = await result.Msg.ReadStatusAsync("new_poll");
            Logger.Verbose($"Status {status}", Array.Empty<object>());
            // When status.In(400) holds, the "message" value is logged and null is returned
            // instead of a Poll.
            if (status.In(400))
            {
                Logger.Verbose($"{status}{result.Msg.GetValue("message")}", Array.Empty<object>());
                return null;
            }
            PollSource source = default(PollSource);
            source.Kind = "new_poll";
            source.Data = result.Msg;
            return ToPoll(source);
        }
        var msg = result.Msg;
        Logger.Error($"HTTP request errored ({result.StatusCode}, {result.Message}) {msg}", Array.Empty<object>());
        return null;
    }
}
