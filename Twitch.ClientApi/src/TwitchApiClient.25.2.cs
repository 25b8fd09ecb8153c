/*
 * Finds games matching a name by URL-encoding it into a request URL and collecting every page of
 * results into one list.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    #region public methods

    public async Task<List<GameInfo>> GetGamesByName(string name)
    {
        // Encoding stops spaces or ampersands in the name from changing the URL's structure.
        string url = Module.p<string>(1062948386) + WebUtility.UrlEncode(name);

        return await Paginate<GameInfo>(
                url,
                -1)
            .ConfigureAwait(false);
    }

    #endregion
}
