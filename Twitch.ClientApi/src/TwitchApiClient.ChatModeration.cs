/*
 * Builds small JSON request bodies with Json.NET and passes each, with a route or caller-supplied
 * slug and method, to the client's shared send helpers, returning their awaited result.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Twitch.Common;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<bool> ClearChatAsync(string channelId,
        IEnumerable<string> types)
    {
        // The channel id is concatenated as given, with no encoding, so the route is exactly the
        // caller's string.
        string slug = "/api/chat/" + channelId;

        JObject body = new JObject();
        JArray array = new JArray();
        // Types keep enumeration order; an empty sequence yields an empty array, and a null
        // sequence throws before any request is sent.
        foreach (string type in types)
        {
            array.Add(type);
        }
        body["types"] = array;

        return await PostJsonAsync<bool>(slug, body)
            .ConfigureAwait(false);
    }

    public async Task<ApiLoginEntry> BlockChatMessageAsync(
        string slug, string method, bool issuedChatBan)
    {
        JObject body = new JObject();
        body["issued_chat_ban"] = issuedChatBan;

        // Slug and method come from the caller, so this method fixes only the body's shape.
        return await SendCommandAsync(slug, method, body)
            .ConfigureAwait(false);
    }

    public async Task<ApiLoginEntry> DeleteChatMessageAsync(
        string slug, string method, bool value)
    {
        JObject body = new JObject();
        body["message_id"] = value;

        return await SendCommandAsync(slug, method, body)
            .ConfigureAwait(false);
    }

    public async Task<ApiItem> UpdateItemAsync(
        string slug, string method, string name)
    {
        JObject body = new JObject();
        body[""] = "";

        return await SendItemAsync(slug, method, name, body)
            .ConfigureAwait(false);
    }
}
