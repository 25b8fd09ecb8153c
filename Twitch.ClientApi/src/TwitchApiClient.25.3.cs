/*
 * Fetches top games by passing a limit-bearing games/top query to the shared paged-list helper.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Models;
using System.Collections.Generic;
using System.Net;

public partial class TwitchApiClient
{
    public async Task<List<GameInfo>> GetTopGames(string amount)
    {
        // Encoding keeps characters such as & or spaces in amount from adding query parameters.
        string endpoint = "games/top?limit=" + WebUtility.UrlEncode(amount);
        return await GetPagedList<GameInfo>(endpoint, -1).ConfigureAwait(false);
    }
}
