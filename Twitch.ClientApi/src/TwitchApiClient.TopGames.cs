/*
 * Builds a top-games request capped at 100 items per call and returns whatever list
 * GetAllPagesAsync produces for it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models;
using Serilog;

public partial class TwitchApiClient
{
    public async Task<List<GameInfo>> GetTopGamesAsync()
    {
        //https://dev.twitch.tv/docs/v5/reference/games/#get-top-games
        string request = "/games/top?limit=100";
        return await GetAllPagesAsync<GameInfo>(request, -1).ConfigureAwait(false);
    }
}
