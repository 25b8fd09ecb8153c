/*
 * Sends HTTP GET requests to Twitch hosts (api.twitch.tv, tmi.twitch.tv, player.twitch.tv) and
 * turns the JSON replies into model objects with Newtonsoft.Json, returning either the model or a
 * bool derived from it. Each method builds its own HttpClient, sets a base address and default
 * headers, and sends one request; only UpdatePageAsync sends two, where the second depends on a
 * token from the first. The methods share no state. They handle status codes differently: some log
 * a warning and throw, some return false or null, and some deserialize whatever body arrives.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Belbevik.Common;
using Newtonsoft.Json;
using Serilog;
using Twitch.Common.Models.Api.Parts;
using Twitch.Common.Models.Api.Responses;

public partial class ApiClient
{
    /// <summary>
    /// Queries the Helix streams endpoint for one user id and returns true when the reply's data
    /// array has at least one entry, so an empty stream list gives false. Any status other than 200
    /// is logged and thrown as an Exception.
    /// </summary>
    public async Task<bool> IsBroadcasterLive(string channelId, string clientId)
    {
        // channelId is inserted into the query without escaping, so it must already be URL-safe.
        var url = $"/helix/streams?user_id={channelId}";

        // The default headers set below apply to every request sent through this client instance.
        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new Uri("https://api.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Client-Id", clientId);
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
        }

        var response = await httpClient.GetAsync(url);
        switch (response.StatusCode)
        {
            case System.Net.HttpStatusCode.OK:
                break;

            default:
                // The warning records the status and the id before the throw, because the thrown
                // exception carries neither.
                Log.Warning("Recieved HTTP: {StatusCode} for {Route} {Id}",
                    response.StatusCode,
                    "GetChannelId",
                    channelId);
                throw new Exception("Couldn't get channel name -- something wrong with twitch?");
        }

        var body = await response.Content.ReadAsStringAsync();

        var channelId_ = JsonConvert.DeserializeObject<ApiResult>(body);

        return channelId_.Datas.Length > 0;
    }

    /// <summary>
    /// Fetches the chat resource from the tmi host and returns the deserialized ApiResult
    /// unchanged. A non-200 status is logged and thrown.
    /// </summary>
    public async Task<ApiResult> ReloadAllAsync()
    {
        var url = $"chat";
        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new Uri("https://tmi.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Accept", "*/*");
        }

        var response = await httpClient.GetAsync(url);
        switch (response.StatusCode)
        {
            case System.Net.HttpStatusCode.OK:
                break;

            default:
                Log.Warning("Recieved HTTP: {StatusCode} for {Route}",
                    response.StatusCode,
                    "GetChannelServers");
                throw new Exception("Couldn't get channel name -- something wrong with twitch?");
        }

        var body = await response.Content.ReadAsStringAsync();

        var channelId_ = JsonConvert.DeserializeObject<ApiResult>(body);

        return channelId_;
    }

    /// <summary>
    /// Reads the v5 block list for the channel and returns true when it holds at least one block.
    /// limit=1 keeps the reply to a single entry, since only the count is checked.
    /// </summary>
    public async Task<bool> ApplyEntryAsync(string clientId, string oauth, string channelId)
    {
        var url = $"/v5/users/{channelId}/blocks?limit=1";

        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new Uri("https://api.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Client-Id", clientId);
            // oauth is sent as the raw Authorization value, so any scheme prefix must already be
            // part of the string.
            httpClient.DefaultRequestHeaders.Add("Authorization", oauth);
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
        }

        var response = await httpClient.GetAsync(url);
        switch (response.StatusCode)
        {
            case System.Net.HttpStatusCode.OK:
                break;

            default:
                Log.Warning("Recieved HTTP: {StatusCode} for {Route} {Id}",
                    response.StatusCode,
                    "GetBlockList",
                    channelId);
                throw new Exception("Couldn't get block list -- something wrong with twitch?");
        }

        var body = await response.Content.ReadAsStringAsync();
        var bl = JsonConvert.DeserializeObject<BlockListData>(body);
        return bl.Blocks.Length > 0;
    }

    /// <summary>
    /// Looks up a user through the v5 users endpoint, passing the blockUserId argument as the login
    /// value. The status code is not inspected, so whatever body comes back is deserialized into
    /// UserLookupResult.
    /// </summary>
    public async Task<UserLookupResult> SearchPagesAsync(string clientId,
        string blockUserId)
    {
        var url = $"/v5/users?login={blockUserId}";
        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new Uri("https://api.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Client-Id", clientId);
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v3+json");
        }


        var response = await httpClient.GetAsync(url);
        var body = await response.Content.ReadAsStringAsync();

        var userData = JsonConvert.DeserializeObject<UserLookupResult>(body);

        return userData;
    }

    /// <summary>
    /// Builds the Helix streams query from the dictionary in its enumeration order, without
    /// escaping keys or values. For example, {"first":"5","user_login":"abc"} gives
    /// /helix/streams/?first=5&amp;user_login=abc&amp; with a trailing ampersand, and an empty
    /// dictionary gives /helix/streams/?.
    /// </summary>
    public async Task<ApiResult> ImportPagesAsync(string clientId,
        string oauth, Dictionary<string, string> query, string httproute)
    {
        var parms = new StringBuilder();
        parms.Append("/?");

        foreach (var pair in query)
        {
            parms.Append(pair.Key);
            parms.Append("=");
            parms.Append(pair.Value);
            parms.Append("&");
        }

        var url = $"/helix/streams{parms}";
        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new Uri("https://api.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Client-Id", clientId);
            httpClient.DefaultRequestHeaders.Add("Authorization", oauth);
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
        }

        // The status is not checked here, so an error body is deserialized as an ApiResult too.
        var response = await httpClient.GetAsync(url);
        var body = await response.Content.ReadAsStringAsync();
        var data2 = JsonConvert.DeserializeObject<ApiResult>(body);

        return data2;
    }

    /// <summary>
    /// Requests a fixed absolute player URL and returns true only on status 200, logging the
    /// request URI in that case. Every other status gives false without throwing.
    /// </summary>
    public async Task<bool> IsPlaylistAvailable(string chanName)
    {
        var url = $"https://player.twitch.tv/testverymuchhere.m3u8?player=YOUR_PLAYER_ID&allow_source=false";
        // No base address is set because the URL is already absolute.
        var httpClient = new HttpClient();

        var response = await httpClient.GetAsync(url);
        var body = await response.Content.ReadAsStringAsync();

        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            Log.Information(response.RequestMessage.RequestUri.ToString());
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fetches a channel access token in two steps. The first reply's Token is fed into a second
    /// access_token query, and the method returns true when the second reply also carries a
    /// non-null token. A non-200 status at either step is logged and returns false rather than
    /// throwing.
    /// </summary>
    public async Task<bool> UpdatePageAsync(string clientId, string oauth, string channelId)
    {
        // The "oauth:" prefix is stripped for the query string, so "oauth:abc123" becomes
        // "abc123". The Authorization header below still sends the full string.
        var url = $"/api/channels/{channelId}/access_token?need_https=true&oauth_token={oauth.Replace("oauth:", "")}&allow_source=true&allow_spectre=false&allow_audio_only=false&player=twitchweb&playlist_include_framerate=true";

        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new Uri("https://api.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
            httpClient.DefaultRequestHeaders.Add("Client-Id", clientId);

            httpClient.DefaultRequestHeaders.Add("Authorization", oauth);
        }

        var response = await httpClient.GetAsync(url);

        switch (response.StatusCode)
        {
            case System.Net.HttpStatusCode.OK:
                break;

            default:
                Log.Warning("Recieved HTTP: {StatusCode} for {Route} {Id}", response.StatusCode, "NeedHTTPS", channelId);
                return false;
        }
        var body = await response.Content.ReadAsStringAsync();

        var restriction = JsonConvert.DeserializeObject<AccessTokenData>(body);

        // Each value goes through Uri.EscapeDataString. In C#, true.ToString() yields "True", and
        // the empty string leaves allowed_restrictions with no value. The builder keeps a trailing
        // "&".
        StringBuilder param = new StringBuilder();
        param.Append("allow_source=");
        param.Append(Uri.EscapeDataString(true.ToString()));
        param.Append("&");
        param.Append("allow_spectre=");
        param.Append(Uri.EscapeDataString(false.ToString()));
        param.Append("&");
        param.Append("allowed_restrictions=");
        param.Append(Uri.EscapeDataString(""));
        param.Append("&");
        param.Append("player=");
        param.Append(Uri.EscapeDataString("twitchweb"));
        param.Append("&");
        param.Append("player_backend=");
        param.Append(Uri.EscapeDataString("mediaplayer"));
        param.Append("&");
        param.Append("playlist_include_framerate=");
        param.Append(Uri.EscapeDataString(true.ToString()));
        param.Append("&");
        param.Append("segment_preference=");
        param.Append(Uri.EscapeDataString("4"));
        param.Append("&");
        param.Append("token=");
        // If the first reply had no token, EscapeDataString receives null and throws
        // ArgumentNullException.
        param.Append(Uri.EscapeDataString(restriction.Token));
        param.Append("&");
        param.Append("transcoding_target=");
        param.Append(Uri.EscapeDataString("source"));
        param.Append("&");

        string paramOut = param.ToString();
        // The same path is used again with the same client, so the Client-Id, Accept and
        // Authorization headers carry over to the second request.
        string reqUrl = $"/api/channels/{channelId}/access_token?" + paramOut;

        var response2 = await httpClient.GetAsync(reqUrl);

        switch (response2.StatusCode)
        {
            case System.Net.HttpStatusCode.OK:
                break;

            default:
                Log.Warning("Recieved HTTP: {StatusCode} for {Route} {Id}", response2.StatusCode, "AccessToken", channelId);
                return false;
        }
        var body2 = await response2.Content.ReadAsStringAsync();
        var restriction2 = JsonConvert.DeserializeObject<AccessTokenData>(body2);

        // Success here means only that the token field was present in the second reply.
        return restriction2.Token != null;
    }

    /// <summary>
    /// Queries Helix streams with an empty user_id and returns true only for a 200 reply with a
    /// non-empty data array. Other statuses give false without logging.
    /// </summary>
    public async Task<bool> SavePageAsync(string clientId, string oauth)
    {
        var url = $"/helix/streams?user_id=";
        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new Uri("https://api.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Client-Id", clientId);
            httpClient.DefaultRequestHeaders.Add("Authorization", oauth);
        }

        var response = await httpClient.GetAsync(url);
        var body = await response.Content.ReadAsStringAsync();

        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var data2 = JsonConvert.DeserializeObject<ApiResult>(body);

            if (data2.Datas.Length > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sends the same request as SavePageAsync and reads the body, but returns true whatever the
    /// response was.
    /// </summary>
    public async Task<bool> RemovePageAsync(string clientId, string oauth)
    {
        var url = $"/helix/streams?user_id=";
        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new Uri("https://api.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Client-Id", clientId);
            httpClient.DefaultRequestHeaders.Add("Authorization", oauth);
        }

        var response = await httpClient.GetAsync(url);
        var body = await response.Content.ReadAsStringAsync();
        return true;
    }

    /// <summary>
    /// On a 200 reply, fills a fresh ChannelInfo from the body; on any other status it returns
    /// null. precheck only adds the v5 Accept header.
    /// </summary>
    public async Task<ChannelInfo> QueryPagesAsync(string clientId, string oauth, bool precheck)
    {
        var data = new ChannelInfo();
        var url = $"/helix/streams?user_id=";

        var httpClient = new HttpClient();
        // HTTP header names are case-insensitive, so "Client-ID" here matches the "Client-Id"
        // spelling used elsewhere.
        httpClient.DefaultRequestHeaders.Add("Client-ID", clientId);
        httpClient.DefaultRequestHeaders.Add("Authorization", oauth);
        httpClient.BaseAddress = new System.Uri("https://api.twitch.tv");

        if (precheck)
        {
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
        }

        var response = await httpClient.GetAsync(url);
        switch (response.StatusCode)
        {
            case System.Net.HttpStatusCode.OK:
                {
                    var body = await response.Content.ReadAsStringAsync();

                    // PopulateObject writes into the existing instance, so properties missing from
                    // the JSON keep ChannelInfo's defaults.
                    JsonConvert.PopulateObject(body, data);
                    break;
                }

            default:
                {
                    data = null;
                    break;
                }
        }

        return data;
    }

    /// <summary>
    /// Looks up a user by login on Helix and returns a new CallResult holding one UserData with
    /// only DisplayName and Id copied. Non-200 replies, or replies with no users, return null.
    /// </summary>
    public async Task<CallResult> GetUserAsync(string login, string clientId)
    {
        string apiRoute;

        apiRoute = $"/helix/users?login={login}";

        var httpClient = new HttpClient();
        httpClient.DefaultRequestHeaders.Add("Client-ID", clientId);
        httpClient.BaseAddress = new System.Uri("https://api.twitch.tv");

        var response = await httpClient.GetAsync(apiRoute);

        var twitchUser = new Twitch.Common.Models.Api.Parts.UserData();

        switch (response.StatusCode)
        {
            case System.Net.HttpStatusCode.OK:
                break;

            default:
                Log.Error("Unable to fetch user data");
                return null;
        }

        var body = await response.Content.ReadAsStringAsync();

        var twitchUsers = JsonConvert.DeserializeObject<CallResult>(body);
        // An empty or missing Users array returns null.
        if (twitchUsers?.Users == null || twitchUsers.Users.Length == 0)
        {
            return null;
        }
        // Users after the first are ignored.
        twitchUser = twitchUsers.Users[0];

        return new CallResult
        {
            Users = new[]
            {
                new UserData
                {
                    DisplayName =twitchUser.DisplayName,
                    Id = twitchUser.Id
                }
            }
        };
    }

    /// <summary>
    /// Performs the same Helix login lookup as GetUserAsync but skips the status check and returns
    /// the deserialized CallResult as is, with every user and field it contains.
    /// </summary>
    public async Task<CallResult> ReadPageAsync(string clientId, string channelName)
    {
        var url = "";
        url = $"/helix/users?login={channelName}";

        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new System.Uri("https://api.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Client-ID", clientId);
        }
        var response = await httpClient.GetAsync(url);

        var body = await response.Content.ReadAsStringAsync();

        var twitchUsers = JsonConvert.DeserializeObject<CallResult>(body);
        return twitchUsers;
    }

    /// <summary>
    /// Requests /followers on the player host. A 404 returns false, a body that fails to
    /// deserialize is logged and thrown, and otherwise the result is true when the data array is
    /// non-empty. channelId appears only in the log entry.
    /// </summary>
    public async Task<bool> ExistsAsync(string channelId)
    {
        var url = $"/followers";

        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new Uri("https://player.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
        }

        var response = await httpClient.GetAsync(url);
        switch (response.StatusCode)
        {
            // Only NotFound is special-cased; other error statuses fall through to parsing.
            case System.Net.HttpStatusCode.NotFound:
                {
                    return false;
                }
        }

        var body = await response.Content.ReadAsStringAsync();
        ApiResult channelId_ = new ApiResult();

        try
        {
            // Deserialization errors are caught so that the status and id are logged before a
            // plain Exception replaces the parser's exception.
            channelId_ = JsonConvert.DeserializeObject<ApiResult>(body);
        }
        catch (Exception)
        {
            Log.Warning("Recieved HTTP: {StatusCode} for {Route} {Id}",
                response.StatusCode,
                "GetChannelId",
               channelId);
            throw new Exception("Couldn't get channel id -- something wrong with twitch?");
        }

        return channelId_.Datas.Length > 0;
    }

    /// <summary>
    /// Sends the same /followers request as ExistsAsync but treats any non-200 status as a failure:
    /// it logs and throws. Otherwise it returns the parsed ApiResult.
    /// </summary>
    public async Task<ApiResult> LoadAllAsync()
    {
        var url = $"/followers";

        var httpClient = new HttpClient();
        {
            httpClient.BaseAddress = new Uri("https://player.twitch.tv");
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
        }

        var response = await httpClient.GetAsync(url);
        switch (response.StatusCode)
        {
            case System.Net.HttpStatusCode.OK:
                break;

            default:
                Log.Warning("Recieved HTTP: {StatusCode} for {Route}",
                   response.StatusCode,
                    "GetChannelServers");
                throw new Exception("Couldn't get channel servers -- something wrong with twitch?");
        }

        var body = await response.Content.ReadAsStringAsync();
        var channelPlaybackServers = JsonConvert.DeserializeObject<ApiResult>(body);

        return channelPlaybackServers;
    }
}
