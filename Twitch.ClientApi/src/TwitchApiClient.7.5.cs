/*
 * Builds JSON request bodies for creating predictions, polls and webhook event subscriptions, and
 * passes each one to SendRequest along with an endpoint path. The prediction and poll methods
 * return the first item of the response list, or null when that list is empty, while the
 * subscription method returns the whole parsed response.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<Prediction> CreatePrediction(string id, string title, List<string> outcomes, int windowSeconds)
    {
        JObject json = new JObject();

        json["broadcaster_id"] = id;
        json["title"] = title;
        // Each outcome string becomes an object with a single title field, so ["Yes","No"] becomes
        // [{"title":"Yes"},{"title":"No"}].
        var outcomesArray = new JArray();

        foreach (var outcome in outcomes)
        {
            var jObject = new JObject();
            jObject["title"] = outcome;
            outcomesArray.Add(jObject);
        }

        json["outcomes"] = outcomesArray;
        json["prediction_window"] = windowSeconds;

        var prediction = await SendRequest<ApiResponse<Prediction>>("predictions", json).ConfigureAwait(false);
        if (prediction.Items.Count > 0)
            return prediction.Items[0];
        return null;
    }

    public async Task<Poll> CreatePoll(string id, JObject options)
    {
        JObject json = new JObject();
        json.Add("broadcaster_id", id);
        // Merge runs after broadcaster_id is added, so an options key with that same name replaces
        // the id passed in.
        json.Merge(options);

        var poll = await SendRequest<ApiResponse<Poll>>("polls", json).ConfigureAwait(false);

        if (poll.Items.Count > 0)
            return poll.Items[0];
        return null;
    }

    public async Task<EventSubResponse> Create___private_Eventsub_subscription(string topic, string version, Dictionary<string, string> condition, string callbackSecret)
    {
        JObject json = new JObject();
        json["type"] = topic;
        json["version"] = version;
        // Each dictionary key becomes a property of the condition object, with its string value.
        json["condition"] = JObject.FromObject(condition);

        JObject transport = new JObject();
        transport["method"] = "webhook";
        transport["secret"] = callbackSecret;

        json["transport"] = transport;

        return await SendRequest<EventSubResponse>("eventsub/subscriptions", json).ConfigureAwait(false);
    }
}
