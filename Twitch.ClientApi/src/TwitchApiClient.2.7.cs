/*
 * Wraps HTTP lookups against third-party endpoints and Twitch into async methods on the partial
 * TwitchApiClient, each creating and disposing its own HttpClient. User lookups feed from a query
 * key through GetNamesByIdsAsync and GetUserNamesAsync into a comma-joined string for
 * GetBTTVTwitchUsers. The other methods fetch one JSON document each and map it into dictionaries,
 * tuples or model lists with Newtonsoft.Json. Several methods read the accessToken and
 * broadcasterId members shared across the class, so those must be set before calling them.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.Common;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Maps one of three ContainerKeyNames keys to a fixed list of numbers, collects names for the
    /// query, and passes them on comma-joined; any other key returns null instead of a task result
    /// with users.
    /// </summary>
    private async Task<IEnumerable<TwitchUser>> GetBTTVTwitchUsersMultiThreaded(string query)
    {
        List<int> Indexes = new List<int>();
        switch (query)
        {
            case ContainerKeyNames.Moderators:
                Indexes.Add(000000);
                break;
            case ContainerKeyNames.Staffs:
                Indexes.Add(0005000);
                break;
            case ContainerKeyNames.Admins:
                Indexes.Add(1000001);
                Indexes.Add(1000002);
                Indexes.Add(1000003);
                Indexes.Add(1000005);
                break;
            default:
                return null;
        }
        // The list size sets how many lookups run, so Admins triggers four requests and the other
        // two keys one each.
        List<string> ids = await GetNamesByIdsAsync(query, Indexes);
        // For names ["a","b"] this yields "a,b"; an empty list yields an empty string.
        string q = string.Join(",", ids);
        return await GetBTTVTwitchUsers(q);
    }

    /// <summary>Gets BTTV users for specified query.</summary>
    /// <param name="query">The query.</param>
    public async Task<IEnumerable<TwitchUser>> SearchUsersAsync(string query)
    {
        using (HttpClient httpClient = new HttpClient())
        {
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
            // The body is read whatever the status code, so an error page is also handed to
            // ApiUtils.GetId.
            using (HttpResponseMessage response = await httpClient.GetAsync($"https://decapi.me/bttv/{query}"))
            {
                string json = await response.Content.ReadAsStringAsync();
                return ApiUtils.GetId(json);
            }
        }
    }

    /// <summary>Gets BTTV users for specified query.</summary>
    /// <param name="query">The query.</param>
    public async Task<IEnumerable<TwitchUser>> LookupUsersAsync(string query)
    {
        using (HttpClient httpClient = new HttpClient())
        {
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
            // The query fills placeholder {0} of the Gets.Decapi.me.Admins format string.
            using (HttpResponseMessage response = await httpClient.GetAsync(string.Format(Gets.Decapi.me.Admins, query)))
            {
                string json = await response.Content.ReadAsStringAsync();
                return ApiUtils.GetId(json);
            }
        }
    }

    public async Task<IEnumerable<string>> GetUserNamesAsync(string query)
    {
        using (HttpClient httpClient = new HttpClient())
        {
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
            using (HttpResponseMessage response = await httpClient.GetAsync($"https://decapi.me/bttv/{query}"))
            {
                // Callers get null on a non-success status; GetNamesByIdsAsync skips those nulls.
                if (response.IsSuccessStatusCode)
                    return (await response.Content.ReadAsStringAsync()).SplitIntoArray(",");
                else
                    return null;
            }
        }
    }

    /// <summary>
    /// Returns a dictionary with exactly the keys "channelEmotes" and "sharedEmotes", or null when
    /// the request fails.
    /// </summary>
    public async Task<Dictionary<string, FieldValue>> GetBadgeVersionsAsync(string broadcaster_id)
    {
        using (HttpClient httpClient = new HttpClient())
        {
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
            using (HttpResponseMessage response = await httpClient.GetAsync($"https://api.betterttv.net/3/cached/users/twitch/{broadcaster_id}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    // Parsed as dynamic so the two properties can be read by name without a model
                    // type.
                    var obj = (dynamic)JsonConvert.DeserializeObject(json);

                    Dictionary<string, FieldValue> ret = new Dictionary<string, FieldValue>();
                    // If a property is absent, the cast gives null and ToObject throws; a
                    // non-container value makes the cast throw.
                    ret.Add("channelEmotes", ((JContainer)obj.channelEmotes).ToObject<FieldValue>());
                    ret.Add("sharedEmotes", ((JContainer)obj.sharedEmotes).ToObject<FieldValue>());

                    return ret;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Success depends only on the PUT status code; the action argument is not read.
    /// </summary>
    public async Task<bool> CheckAccessAsync(string myId, int action)
    {
        using (HttpClient httpClient = new HttpClient())
        {
            httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v5+json");
            httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + accessToken);
            httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchHelix.clientIdWeb);
            // An empty form-encoded body is sent because PutAsync requires content even when the
            // endpoint needs none.
            StringContent s = new StringContent("",Encoding.UTF8,"application/x-www-form-urlencoded");
            // The target id comes from the class's broadcasterId member, not from an argument.
            HttpResponseMessage response = await httpClient.PutAsync($"https://api.twitch.tv/helix/users/follows?from_id={myId}&to_id={broadcasterId}", s);
            return response.IsSuccessStatusCode;
        }
    }

    private async Task<List<string>> GetNamesByIdsAsync(string query, IEnumerable<int> Indexes)
    {
        List<string> ids = new List<string>();
        // Each entry causes one call with the same query, so results are appended once per entry;
        // for Admins each name can appear four times.
        foreach (int i in Indexes)
        {
            IEnumerable<string> users = await GetUserNamesAsync(query);
            if (users != null)
                ids.AddRange(users);
        }
        return ids;
    }

    /// <summary>Gets the number of stream viewers and follower counts.</summary>
    public async Task<Tuple<int, int>> GetCountsAsync(string broadcasterId)
    {
        using (var httpClient = HttpClientFactory.CreateSocialMediaClient())
        {
            using (var response = await httpClient.GetAsync(string.Format(SocialEndpoints.LiveStreamsInfoJson, broadcasterId)))
            {
                string json = await response.Content.ReadAsStringAsync();

                var obj = (dynamic)Newtonsoft.Json.JsonConvert.DeserializeObject(json);

                // Item1 holds followers and Item2 viewers; a missing or non-numeric property makes
                // the int cast throw.
                return new Tuple<int, int>((int)obj.followers, (int)obj.viewers);
            }
        }
    }

    public async Task<List<Cheermote>> GetCheermotesAsync()
    {
        using (var httpClient = HttpClientFactory.CreateSocialMediaClient())
        {
            // Uses the class's broadcasterId member; the status code is not checked before the
            // body is deserialized.
            using (var response = await httpClient.GetAsync(TwitchApiClient.GetChannelCheerEmotes(broadcasterId)))
            {
                var s = await response.Content.ReadAsStringAsync();
                var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<CheermoteHelper>(s);
                // Returns only the actions list of the wrapper; a body without it gives null.
                return ret.actions;
            }
        }
    }

    public async Task<List<TwitchApiEmote>> GetEmotesAsync()
    {
        using (var httpClient = HttpClientFactory.CreateSocialMediaClient())
        {
            // Same pattern as GetCheermotesAsync, with the emotes list of TwitchApiEmotesHelper as
            // the result.
            using (var response = await httpClient.GetAsync(TwitchApiClient.GetChannelChatEmotes(broadcasterId)))
            {
                var s = await response.Content.ReadAsStringAsync();
                var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<TwitchApiEmotesHelper>(s);
                return ret.emotes;
            }
        }
    }

    public async Task<List<TwitchApiEmote>> GetEmotesByIdsAsync(List<string> id)
    {
        using (var httpClient = HttpClientFactory.CreateSocialMediaClient())
        {
            // Ids ["1","2"] become "1,2"; an empty list gives an empty string.
            var ids = string.Join(",", id);
            // The format string receives accessToken as {0} and the joined ids as {1}.
            using (var response = await httpClient.GetAsync(string.Format(TwitchApiClient.GetEmoteSets, accessToken, ids)))
            {
                var s = await response.Content.ReadAsStringAsync();
                var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<TwitchApiEmotesHelper>(s);
                return ret.emotes;
            }
        }
    }
}
