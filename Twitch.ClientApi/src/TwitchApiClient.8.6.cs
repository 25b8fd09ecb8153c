/*
 * Builds JSON request bodies for three POST calls and sends each through SendPostAsync, which
 * returns the typed response. The subscription call returns that response as is. The poll and
 * prediction calls unwrap an ApiResponse list and give back its first item.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<EventSubResponse> SubscribeEventSubAsync(string broadcasterId, string sessionId, Dictionary<string, string> headers, string sessionId2)
    {
        var path = Module.r<string>(301810743);

        var body = new JObject();
        body[Module.q<string>(601102491)] = broadcasterId;
        body[Module.p<string>(-2043930077)] = sessionId;
        body[Module.p<string>(51360362)] = JObject.FromObject(headers);

        // Nested object holding one fixed string value and sessionId2, placed under its own key in
        // the body.
        var transport = new JObject();
        transport[Module.o<string>(666008900)] = Module.s<string>(908911994);
        transport[Module.s<string>(-118299130)] = sessionId2;
        body[Module.q<string>(151139767)] = transport;

        return await SendPostAsync<EventSubResponse>(path, body).ConfigureAwait(false);
    }

    public async Task<Poll> CreatePollAsync(string body, JObject options)
    {
        var request = new JObject { { Module.r<string>(-1528304124), body } };
        // Merge copies every property of options into request, so an options property with the
        // same key as the first one replaces it.
        request.Merge(options);

        var response = await SendPostAsync<ApiResponse<Poll>>(Module.s<string>(1351837575), request).ConfigureAwait(false);

        // Null when Data is empty.
        return response.Data.Count > 0 ? response.Data[0] : null;
    }

    public async Task<Prediction> CreatePredictionAsync(string title, string name, List<string> outcomes, int points)
    {
        var request = new JObject();
        request[Module.s<string>(2122245918)] = title;
        request[Module.p<string>(-1730770823)] = name;

        var outcomeArray = new JArray();
        // Each outcome string becomes its own one-property object, so ["Yes","No"] sends two
        // objects and an empty list sends an empty array.
        foreach (var outcome in outcomes)
        {
            var item = new JObject();
            item[Module.s<string>(67823670)] = outcome;
            outcomeArray.Add(item);
        }
        request[Module.q<string>(-923383650)] = outcomeArray;
        request[Module.q<string>(-1544817971)] = points;

        var response = await SendPostAsync<ApiResponse<Prediction>>(Module.s<string>(1281157594), request).ConfigureAwait(false);

        // Same unwrapping as for polls.
        return response.Data.Count > 0 ? response.Data[0] : null;
    }
}
