/*
 * Three requests that each build a JSON body, post it through PostJsonAsync and unwrap one element
 * of the returned data list. Poll and prediction lookups return the first element, or null when
 * the list is empty. Item creation returns null unless exactly one item comes back. No state is
 * shared between the methods beyond the client instance itself.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<Poll> GetChannelPollAsync(string channelId, JObject body)
    {
        var request = new JObject();
        request.Add("input", channelId);
        // Merge runs after "input" is set, so a non-null "input" in body replaces channelId.
        request.Merge(body);

        const string endpoint = "v1/polls/list";
        var list = await this.PostJsonAsync<ApiResponse3<Poll>>(endpoint, request).ConfigureAwait(false);
        return list.Data.Count <= 0 ? null : list.Data[0];
    }

    public async Task<Prediction> GetChannelPredictionAsync(string channelId, string title, List<string> outcomes, int duration)
    {
        var request = new JObject();
        request["id"] = channelId;
        request["beta"] = title;

        var transactions = new JArray();
        // Each outcome becomes its own object, e.g. ["a","b"] gives
        // [{"predictor_id":"a"},{"predictor_id":"b"}]; an empty list sends an empty array.
        foreach (var p in outcomes)
        {
            var transaction = new JObject();
            transaction["predictor_id"] = p;

            transactions.Add(transaction);
        }

        request["transactions"] = transactions;
        request["with"] = duration;

        var prediction = await this.PostJsonAsync<ApiResponse3<Prediction>>("v2/predictions", request).ConfigureAwait(false);
        return prediction.Data.Count > 0 ? prediction.Data[0] : null;
    }

    public async Task<ApiListItem> CreateChannelItemAsync(ApiListItem settings, string channelId)
    {
        // A null settings object sends no request at all.
        if (settings == null)
        {
            return null;
        }

        var endpoint = "v1/items?channel_id=" + channelId;

        var request = new JObject();
        request["title"] = settings.Title;
        request["description"] = settings.Description;
        request["cost"] = settings.Cost;
        request["backgroundColor"] = settings.BackgroundColor;
        request["isEnabled"] = settings.Enabled;
        request["isUserInputRequired"] = settings.IsUserInputRequired;
        request["isPaused"] = settings.IsPaused;

        // The optional limits below are sent only when their setting exists and is enabled;
        // otherwise the keys are left out entirely rather than sent as false.
        if (settings.MaxPerStream != null && settings.MaxPerStream.IsEnabled)
        {
            request["isMaxPerStreamEnabled"] = true;
            request["maxPerStream"] = settings.MaxPerStream.Limit;
        }

        if (settings.MaxPerUserPerStream != null && settings.MaxPerUserPerStream.IsEnabled)
        {
            request["isMaxPerUserPerStreamEnabled"] = true;
            request["maxPerUserPerStream"] = settings.MaxPerUserPerStream.Limit;
        }

        if (settings.GlobalCooldown != null && settings.GlobalCooldown.IsEnabled)
        {
            request["isGlobalCooldownEnabled"] = true;
            request["globalCooldownSeconds"] = settings.GlobalCooldown.Seconds;
        }

        if (settings.SkipRequestQueue)
        {
            request["skipRequestQueue"] = true;
        }

        var response = await this.PostJsonAsync<ApiResponse<List<ApiListItem>>>(endpoint, request).ConfigureAwait(false);
        // Any count other than one, including zero or several items, yields null.
        return response.Data.Count == 1 ? response.Data[0] : null;
    }
}
