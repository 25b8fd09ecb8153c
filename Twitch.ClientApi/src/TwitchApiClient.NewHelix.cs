/*
 * Pages through Helix list endpoints and wraps three poll and prediction lookups built on that
 * paging. NewHtssHelixApi calls NewHelixApi with a request URL and appends each page's items. It
 * then rebuilds the URL from the first query plus the returned cursor. Paging stops when the
 * cursor is absent, a page is empty or the limit is reached.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common;
using Twitch.Common.Enums.Api;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.Api.Helix;

public partial class TwitchApiClient
{
    /// <summary>
    /// A Limit below 1 means no limit. A full page is always added before the check, so Limit 50
    /// with pages of 40 and 40 returns 80.
    /// </summary>
    private async Task<List<T>> NewHtssHelixApi<T>(string Cursor, int Limit)
    {
        var Items = new List<T>();
        
        try
        {
            var NextCursor = string.Empty;
            var RequestUrl = Cursor ?? "";
            bool hasMore;

            do
            {
                var helixResponse = await NewHelixApi<ApiEnvelope<List<T>>>(RequestUrl);

                if (helixResponse.HelixPaginationModels != null &&
                    helixResponse.HelixPaginationModels.TryGetValue(ApiStatics.STR_CURSOR, out NextCursor))
                {
                    // Built from the first query each time, so the URL never holds more than one
                    // after parameter.
                    RequestUrl = $"{Cursor}&after={NextCursor}";
                    hasMore = helixResponse.HelixList.Count != 0;
                }
                else
                {
                    hasMore = false;
                }

                if (helixResponse.HelixList != null)
                    Items.AddRange(helixResponse.HelixList);

                Log.Debug($"{RequestUrl}");

                if (Limit >= 1 && Items.Count >= Limit)
                    hasMore = false;
            }
            while (!string.IsNullOrEmpty(NextCursor) && hasMore);
        }
        catch (TwitchApiServerError e)
        {
            // A 500 ends paging and keeps the pages already gathered. Other server errors
            // propagate.
            if (e.ErrorCode == HttpStatusCode.InternalServerError)
            {
                return Items;
            }
            else
            {
                throw;
            }
        }

        return Items;
    }

    private async Task<Poll> NewHelixGetLatestPoll(string ChannelId, string PollId)
    {
        var url = $"{ApiStatics.HELIX_POLLS}?{ApiStatics.STR_BROADCASTER_ID}={ChannelId}&{ApiStatics.STR_ID}={PollId}";
        var polls = await NewHtssHelixApi<Poll>(url, -1).ConfigureAwait(false);
        // Returns null when no poll matched.
        return polls.Count > 0 ? polls[0] : null;
    }

    private async Task<List<Poll>> NewHelixGetPolls(string ChannelId)
    {
        var url = $"{ApiStatics.HELIX_POLLS}?{ApiStatics.STR_BROADCASTER_ID}={ChannelId}";
        return await NewHtssHelixApi<Poll>(url, -1).ConfigureAwait(false);
    }

    private async Task<Prediction> NewHelixGetPredictions(string ChannelId, string Filter)
    {
        // Filter is sent as the id parameter.
        var url = $"{ApiStatics.HELIX_PREDICTIONS}?{ApiStatics.STR_BROADCASTER_ID}={ChannelId}&{ApiStatics.STR_ID}={Filter}";
        var predictions = await NewHtssHelixApi<Prediction>(url, -1).ConfigureAwait(false);
        return predictions.Count > 0 ? predictions[0] : null;
    }

}
