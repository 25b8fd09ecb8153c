using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class TwitchClientApi
{
    /// <summary>
    /// Fetches every followed channel in ascending creation order; the -1 passed to GqlFetchAsync
    /// is used as-is and its meaning lies with that method.
    /// </summary>
    private async Task<List<Channel>> ExchangeFollowsListAsync()
    {
        string apiUrl = "kraken/users/follows/channels?direction=ASC&sortby=created_at";
        return await GqlFetchAsync<Channel>(apiUrl, -1).ConfigureAwait(continueOnCapturedContext: false);
    }

    public async Task<bool> SendMinuteWatchedEventAsync(string url)
    {
        string apiUrl = "ign2" + url;
        return await SendRequestAsync(apiUrl).ConfigureAwait(continueOnCapturedContext: false);
    }

    public async Task<Page2> SpadeGetBroadcastingSettingsAsync(string login, string channel, ContentEndState kind)
    {
        // Only the default ContentEndState selects the first platform value; every other state
        // selects the second.
        string platform = kind == default(ContentEndState) ? "ign9" : "ign10";
        JObject data = new JObject();
        data.Add("login", login);
        data.Add("channel", channel);
        data.Add("platform", platform);
        string apiUrl = "ign3";
        ApiResponse<Page2> response = await TwitchClientApiRequestAsync<ApiResponse<Page2>>(apiUrl, data).ConfigureAwait(continueOnCapturedContext: false);
        // Returns the first item when the response has several, and null when it has none.
        if (response.Items.Count > 0)
            return response.Items[0];
        return null;
    }

    public async Task<ItemSummary> RequestMakePredictionAsync(string channelId, Guid eventId, PredictionEndType action, Guid? outcomeId)
    {
        // The action is sent as the enum member name in upper case, so renaming a member changes
        // the request.
        string actionText = action.ToString().ToUpperInvariant();
        JObject data = new JObject();
        data.Add("user_id", channelId);
        data.Add("event_id", eventId.ToString("D"));
        data.Add("action", actionText);
        // Only the default PredictionEndType sends optional_id, and a null outcomeId is sent as
        // Guid.Empty in "D" form.
        if (action == default(PredictionEndType))
        {
            Guid outcome = outcomeId ?? Guid.Empty;
            data["optional_id"] = outcome.ToString("D");
        }
        string apiUrl = "ign8";
        ApiResponse<ItemSummary> response = await TwitchClientApiRequestAsync<ApiResponse<ItemSummary>>(apiUrl, data).ConfigureAwait(continueOnCapturedContext: false);
        if (response.Items.Count > 0)
            return response.Items[0];
        return null;
    }
}
