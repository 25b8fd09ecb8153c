/*
 * Builds request URLs for three lookups and passes each to shared GET helpers, which return either
 * a deserialized list or, for the access-token call, a single ChannelInfo.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async System.Threading.Tasks.Task<System.Collections.Generic.List<SearchHit>> GetSearchHitsAsync(System.String part1, System.String part2, System.String part3, System.String part4)
    {
        // The four parts are joined in argument order with no separator, so the caller supplies
        // any slashes or query markers.
        System.String url = "" + part1 + "" + part2 + "" + part3 + "" + part4 + "";
        return await this.DoTwitchGetRequestAsync<SearchHit>(url, apiV: -1).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task<System.Collections.Generic.List<PredictionSummary>> GetBlockedTermsAsync(System.String oauthToken)
    {
        System.String url = BaseUrl + "../v5/blocked_terms?oauth_token=" + oauthToken;
        return await this.DoTwitchGetRequestAsync<PredictionSummary>(url, apiV: -1).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task<ChannelInfo> GetChannelAccessTokensAsync()
    {
        System.String url = BaseUrl + "../api/channels/access_token";
        // Uses the single-object helper instead of the list helper, so this returns one
        // ChannelInfo.
        ChannelInfo token = await this.DoTwitchGetSingleRequestAsync(url).ConfigureAwait(false);
        return token;
    }
}
