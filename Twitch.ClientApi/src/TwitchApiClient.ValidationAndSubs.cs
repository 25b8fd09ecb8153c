/*
 * Makes several Twitch API HTTP calls: it validates a token, checks subscriptions, updates a
 * channel value and runs a per-user action. ValidateAsync builds its own short-lived HttpClient.
 * The other methods join fixed URL fragments with their arguments and pass the URL, with an
 * optional JSON body, to UpdateAsync. Each then reduces the typed result to a bool or a single
 * record.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    private static readonly JsonSerializer Serializer = new JsonSerializer();

    public async Task<bool> ValidateAsync(string token)
    {
        // A new client is created for each call and disposed when the using block ends; a request
        // that takes longer than 15 seconds throws TaskCanceledException instead of returning
        // false.
        using (var client = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(15)
        })
        {
            client.BaseAddress = new Uri(Module.o<string>(-946138003));
            client.DefaultRequestHeaders.Add(Module.o<string>(1929193132), Module.p<string>(853085544));
            client.DefaultRequestHeaders.Add(Module.o<string>(879964187), token);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Module.q<string>(-92382788), token);
            var response = await client.GetAsync(Module.r<string>(-1844903157)).ConfigureAwait(false);
            // True for any status from 200 to 299; the response body is never read.
            return response.IsSuccessStatusCode;
        }
    }

    public async Task<bool> IsUserSubscribedAsync(string host, string resourcePath, string channelName)
    {
        var url = Module.o<string>(1214045559) + host + Module.p<string>(1276324402) + resourcePath + Module.q<string>(720768471) + channelName;
        return await this.UpdateAsync<bool>(url, null).ConfigureAwait(false);
    }

    public async Task<bool> HasSubscriptionAsync(string userId, string authToken, string channelId)
    {
        var response = await this.UpdateAsync<ApiResponse<ChannelEntry>>(
            Module.r<string>(1262835419) + authToken 
            + Module.s<string>(-801334076) + channelId 
            + Module.t<string>(-1161230636) + userId
            + Module.u<string>(-1228210376), 
            null
        ).ConfigureAwait(false);
        // A null response and a null Data list both count as not subscribed.
        var data = response?.Data;
        if (data == null)
        {
            return false;
        }
        // Entries with no login or display name are dropped before matching, so such an entry
        // never counts, even if its UserId equals userId.
        var subscribers = data
            .Where(x => !string.IsNullOrEmpty(x.Login) && !string.IsNullOrEmpty(x.Display))
            .Select(x => new TwitchUser
            {
                Id = x.UserId,
                Display = x.Display,
                Name = x.Login,
                Subscribed = true,
                SubscriptionTier = x.Tier
            })
            .ToList();
        return subscribers.Any(x => x.Id == userId);
    }

    public async Task<ModeratorNote> UpdateChannelValueAsync(string channelId, string value)
    {
        var url = Module.p<string>(1285944376) + channelId + Module.q<string>(-992690865) + channelId;
        var body = new JObject();
        body.Add(Module.o<string>(1197512347), (JToken)value);
        var response = await this.UpdateAsync<ApiResponse<ModeratorNote>>(url, body).ConfigureAwait(false);
        // Only exactly one returned entry is accepted; zero or several entries are logged with the
        // channel and value and yield null.
        if (response.Data.Count == 1)
        {
            return response.Data.First();
        }
        Log.Warning(Module.r<string>(390388339) + channelId + Module.s<string>(-46639890) + value);
        return null;
    }

    public async Task<bool> RunUserActionAsync(string channelId, string userId)
    {
        // A channel acting on itself is refused without sending any request.
        if (channelId == userId)
        {
            return false;
        }
        var url = Module.r<string>(791444712) + channelId + Module.s<string>(1263088323) + userId;
        // The cast gives the null body a type, so the call binds to the non-generic UpdateAsync
        // overload that yields a bool.
        return await this.UpdateAsync(url, (JObject)null).ConfigureAwait(false);
    }
}
