/*
 * Adds three async request methods to a partial API client that share no state. Each builds a JSON
 * object from its arguments, sends it through GqlRequestAsync under an operation name or path, and
 * returns one deserialized item or null.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// fIds must not be null, since the loop enumerates it. For example, ids "a" and "b" become
    /// [{"key2":"a"},{"key2":"b"}].
    /// </summary>
    public async Task<Prediction> GetPredictionAsync(string fBroadcasterId, string fValue, List<string> fIds, int fCount)
    {
        JObject qGql = new JObject();
        JArray qIds = new JArray();
        qGql["channelID"] = fBroadcasterId;
        qGql["key1"] = fValue;
        foreach (string id in fIds)
        {
            JObject qItem = new JObject();
            qItem["key2"] = id;
            qIds.Add(qItem);
        }
        qGql["ids"] = qIds;
        qGql["key3"] = fCount;

        ApiResponse<Prediction> result = await GqlRequestAsync<ApiResponse<Prediction>>(Constants.FUNC_PREDICTION, qGql).ConfigureAwait(false);
        // Any non-empty result returns only its first item.
        if (result.Data.Count > 0) return result.Data[0];
        else return null;
    }
    public async Task<StreamMarker> CreateStreamMarkerAsync(string fBroadcasterId, string fDescription = null)
    {
        JObject qGql = new JObject();
        qGql["input"] = new JObject();
        qGql["input"]["description"] = fDescription;
        // The position is sent as 1000 whatever the caller passes, and the broadcaster id is used
        // as the stream id.
        qGql["input"]["positionMilliseconds"] = 1000;
        qGql["input"]["streamID"] = fBroadcasterId;

        ApiResponse<StreamMarker> result = await GqlRequestAsync<ApiResponse<StreamMarker>>("CreateStreamMarker", qGql).ConfigureAwait(false);
        // Null comes back when the result holds zero items or more than one.
        if (result.Data.Count == 1) return result.Data[0];
        else return null;
    }
    public async Task<BadgeItem> CreateBadgeItemAsync(BadgeItem fItem, string fUrlSuffix)
    {
        // A null item returns null without sending a request.
        if (fItem == null) return null;

        string qUrl = "endpoint/" + fUrlSuffix;
        JObject qBody = new JObject();
        qBody["field1"] = fItem.Title;
        qBody["field2"] = fItem.Prompt;
        qBody["field3"] = fItem.Cost;
        qBody["field4"] = fItem.BackgroundColor;
        qBody["field5"] = fItem.Enabled;
        qBody["field6"] = fItem.InputRequired;
        qBody["field7"] = fItem.Paused;
        // Each limit is added only when present and enabled, otherwise its keys are left out. For
        // example, an enabled MaxPerStream with Count 5 adds field8 true and field9 5.
        if (fItem.MaxPerStream != null && fItem.MaxPerStream.IsEnabled)
        {
            qBody["field8"] = true;
            qBody["field9"] = fItem.MaxPerStream.Count;
        }
        if (fItem.MaxPerUserPerStream != null && fItem.MaxPerUserPerStream.IsEnabled)
        {
            qBody["field10"] = true;
            qBody["field11"] = fItem.MaxPerUserPerStream.Count;
        }
        if (fItem.GlobalCooldown != null && fItem.GlobalCooldown.IsEnabled)
        {
            qBody["field12"] = true;
            qBody["field13"] = fItem.GlobalCooldown.Seconds;
        }
        if (fItem.SkipQueue) qBody["field14"] = true;

        // The built path takes the place of an operation name here.
        ApiEnvelope<List<BadgeItem>> result = await GqlRequestAsync<ApiEnvelope<List<BadgeItem>>>(qUrl, qBody).ConfigureAwait(false);
        if (result.Data.Count == 1) return result.Data[0];
        else return null;
    }
}
