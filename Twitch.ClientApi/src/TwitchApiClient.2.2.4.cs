/*
 * Fetches predictions through GetListAsync, returning either the first entry of a filtered query
 * or the whole list, with both query URLs built directly from the caller's strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.RequestBodies;

public partial class TwitchApiClient
{
    public async Task<Prediction> GetChannelPredictionAsync(string channelName, string clientId)
    {
        var url = $"predictions?broadcaster_id={channelName}&id={clientId}";
        var predictions = await GetListAsync<Prediction>(url, -1).ConfigureAwait(false);
        // An empty result gives null instead of throwing, and when several entries match, only the
        // first is returned.
        return predictions.Count > 0 ? predictions[0] : null;
    }

    public async Task<List<Prediction>> GetChannelPredictionsAsync(string channelName)
    {
        var url = $"channels?login={channelName}";
        var predictions = await GetListAsync<Prediction>(url, -1).ConfigureAwait(false);
        return predictions;
    }
}
