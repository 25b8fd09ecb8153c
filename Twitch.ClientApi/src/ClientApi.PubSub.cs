using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Sends a poll request, merging the given payload into the request body
    /// </summary>
    /// <param name="requestValue">The value sent with the request</param>
    /// <param name="payload">Additional fields merged into the request body</param>
    /// <returns>The first returned poll, or null</returns>
    public async Task<Poll> SendPollRequest(string requestValue, JObject payload)
    {
        // Body starts with only the request value; any other fields come from the payload merge
        // below.
        JObject body = new JObject();
        body.Add("key_1", requestValue);
        // Merge runs after the Add, so a payload field with the same name replaces the request
        // value.
        body.Merge(payload);

        var response = await SendRequestAsync<DataResponse<Poll>>("https://api.service.example/endpoint-1", body).ConfigureAwait(false);
        // An empty Data list gives null rather than an exception; only the first poll is returned.
        if (response.Data.Count > 0)
        {
            return response.Data[0];
        }
        return null;
    }

    /// <summary>
    /// Creates a new Prediction
    /// </summary>
    /// <param name="title">The prediction title</param>
    /// <param name="prompt">The prediction prompt</param>
    /// <param name="outcomeTitles">Collection of prediction outcome titles</param>
    /// <param name="predictionWindowSeconds">The duration in seconds for the prediction to last</param>
    /// <returns>The created prediction</returns>
    public async Task<Prediction> CreatePrediction(string title, string prompt, List<string> outcomeTitles, int predictionWindowSeconds)
    {
        JObject body = new JObject();
        // The title argument is sent under "prompt", and the prompt argument under a separate key.
        body.Add("prompt", title);
        body.Add("key_2", prompt);

        JArray jOutcomeTitles = new JArray();
        // Each outcome title becomes its own object with a single "title" field, in list order.
        foreach (var item in outcomeTitles)
        {
            JObject jOutcomeTitle = new JObject();
            jOutcomeTitle.Add("title", item);
            jOutcomeTitles.Add(jOutcomeTitle);
        }

        body.Add("outcomes", jOutcomeTitles);
        body.Add("prediction_window_seconds", predictionWindowSeconds);

        var response = await SendRequestAsync<DataResponse<Prediction>>("https://api.twitch.tv/extensions/message/", body).ConfigureAwait(false);
        if (response.Data.Count > 0)
        {
            return response.Data[0];
        }
        return null;
    }

    /// <summary>
    /// Updates a custom reward with the given options
    /// </summary>
    /// <param name="options">The reward settings to send</param>
    /// <param name="predictionId">The ID appended to the request address</param>
    /// <returns>The updated reward, or null</returns>
    public async Task<ApiResponse> UpdateCustomReward(ApiResponse options, string predictionId)
    {
        if (options == null)
        {
            return null;
        }

        // The ID is appended as is; an empty ID leaves the URL ending in a slash.
        string url = "https://api.service.example/endpoint-2/" + predictionId;

        JObject body = new JObject();
        body["key_3"] = options.Title;
        body["key_4"] = options.Prompt;
        body["key_5"] = options.Cost;
        body["key_6"] = options.BackgroundColor;
        body["key_7"] = options.Enabled;
        body["key_8"] = options.IsUserInputRequired;
        body["key_9"] = options.IsPaused;

        // Each limit is sent only when its setting exists and is enabled; otherwise its keys are
        // left out of the body entirely.
        if (options.MaxPerStreamSetting != null && options.MaxPerStreamSetting.IsEnabled)
        {
            body["key_10"] = true;
            body["key_11"] = options.MaxPerStreamSetting.MaxPerStream;
        }

        if (options.MaxPerUserPerStreamSetting != null && options.MaxPerUserPerStreamSetting.IsEnabled)
        {
            body["key_12"] = true;
            body["key_13"] = options.MaxPerUserPerStreamSetting.MaxPerUserPerStream;
        }

        if (options.GlobalCooldownSetting != null && options.GlobalCooldownSetting.IsEnabled)
        {
            body["key_14"] = true;
            body["key_15"] = options.GlobalCooldownSetting.GlobalCooldownSeconds;
        }

        // The queue-skip flag is only ever sent as true; false is expressed by omitting the key.
        if (options.ShouldRedemptionsSkipRequestQueue)
        {
            body["key_16"] = true;
        }

        var response = await SendRequestAsync<PagedResponse<List<ApiResponse>>>(url, body).ConfigureAwait(false);
        // A reward is returned only for exactly one record; zero or several records both give
        // null.
        if (response.Data.Count == 1)
        {
            return response.Data[0];
        }
        return null;
    }
}
