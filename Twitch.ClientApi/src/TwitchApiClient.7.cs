/*
 * Builds requests for the partial API client. It posts a JSON query for a single channel item,
 * checks whether URLs or clips exist, and sends an empty header list, all through the client's
 * shared request methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.Common;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
using Twitch.Models;

public partial class TwitchApiClient
{
    private async Task<ChannelItem> FetchFirstItem(string channelName, string targetName, int limit, string cursor)
    {
        // When the two names match, it returns null without sending a request. Two null names also
        // count as a match.
        if (channelName == targetName)
            return null;

        string endpoint = "" + channelName + "" + channelName;
        JObject variables = new JObject();
        variables.Add("", targetName ?? "");
        // Limit and cursor are added only when set. A zero or negative limit and a null or empty
        // cursor are left out.
        if (limit > 0)
            variables[""] = limit;
        if (!string.IsNullOrEmpty(cursor))
            variables[""] = cursor;
        JObject body = new JObject();
        body.Add("", variables);

        ApiResponse3<ChannelItem> response =
            await this.PostJson<ApiResponse3<ChannelItem>>(endpoint, body).ConfigureAwait(false);
        // An item is returned only when exactly one comes back. Zero or several items give null.
        return response.Data.Count == 1 ? response.Data.First() : null;
    }

    private async Task<bool> SendList(string name) =>
        await this.SendWithHeaders(name, new List<string>());

    private async Task<bool> SendUrl(string baseUrl, string resourcePath) =>
        await this.UrlExists("" + baseUrl + "" + resourcePath).ConfigureAwait(false);

    private async Task<bool> CheckClipExists(string path)
    {
        string url = Endpoints.Instance.ClipsTwitchTv(path);
        try
        {
            return await this.UrlExists(url).ConfigureAwait(false);
        }
        catch (TwitchApiError e)
        {
            // Not-found means the clip is absent. Other API errors are logged and also return
            // false, so callers can't tell the two cases apart.
            if (e.ErrorCode == System.Net.HttpStatusCode.NotFound)
                return false;
            Serilog.Log.Error("Unable to retrieve clip info");
        }
        return false;
    }
}
