using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Models;

/// <summary>
///     Handles the requests for the Twitch Client API.
/// </summary>
public partial class TwitchApiClient
{
    /// <summary>
    ///     Gets the first <see cref="UserRecord" /> returned by the requested path.
    /// </summary>
    /// <param name="path">The path part placed in the request URL.</param>
    /// <returns>Containing a <see cref="UserRecord" /> object.  Null if none was returned.</returns>
    public async Task<UserRecord> GetUserRecord(string path)
    {
        var url = Module.o<string>(-327426802) + path + Module.o<string>(-789508723);
        // Only the first record of the paged result is used; any further records or pages are
        // ignored, and an empty result gives null.
        var response = await _Mk0dnpKC3rRES6PvVM6hZ6uq3Ru<PagedResponse<List<UserRecord>>>(url).ConfigureAwait(false);
        return response._z2gzkI7R96iTZ5Lat0Q8FQjiNQQ.FirstOrDefault();
    }

    /// <summary>
    ///     Gets a <see cref="StreamData" /> object of the stream requested.
    /// </summary>
    /// <param name="userName">The username of the person you are getting the stream of.</param>
    /// <returns>Containing a <see cref="StreamData" /> object.  Null if no stream or wrong username.</returns>
    public async Task<StreamData> GetStream(string userName)
    {
        var url = "streams?channel=" + userName;
        var response = await _rqHt1BFqawDKcgI7ZaPDi6CW4Kh<StreamData>(url, -1).ConfigureAwait(false);
        // An empty result means the channel is not live or the name matched nothing, so null is
        // returned rather than throwing.
        return response.Count == 0 ? null : response[0];
    }

    /// <summary>
    ///     Gets a <see cref="List{TwitchUser}" /> of everyone watching a given stream.
    /// </summary>
    /// <param name="userName">The username of the person you are getting the viewership of.</param>
    /// <returns>Containing a <see cref="List{TwitchUser}" /> object.</returns>
    public async Task<IEnumerable<TwitchUser>> GetViewers(string userName)
    {
        var url = $"group/user/{userName}/chatters";
        // The -1 argument is passed the same way as in GetStream.
        var x = await _rqHt1BFqawDKcgI7ZaPDi6CW4Kh<IdentifiedRecord>(url, -1).ConfigureAwait(false);
        var list = new List<TwitchUser>();
        // Every chatter is tagged as a plain viewer whatever their real standing in the channel,
        // so callers cannot tell moderators apart here. An empty response gives an empty list,
        // never null.
        foreach (var response in x)
            list.Add(new TwitchUser
            {
                Id = response.Id,
                Name = response._nsEZnqNLg1csRUV2apT9MzybNLh,
                Display = response.Display,
                Role = ViewerRole.Viewer
            });
        return list;
    }
}
