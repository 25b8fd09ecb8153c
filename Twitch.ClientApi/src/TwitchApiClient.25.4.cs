/*
 * Builds a lookup string by appending the URL-encoded game name to a stored string, then awaits a
 * helper that returns a list of game records.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Common;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<List<GameInfo>> GetGamesByName(string gameName)
    {
        // Encoding stops spaces or ampersands in the name from breaking the URL.
        string s = Module.o<string>(1000160853) + WebUtility.UrlEncode(gameName);
        List<GameInfo> gameJ = await _IXHrH8YB6VIB0WqGmCeFO2z0VEwA<GameInfo>(s, -1).ConfigureAwait(false);
        var gameInfoList = gameJ;
        return gameInfoList;
    }
}
