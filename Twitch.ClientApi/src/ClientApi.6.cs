/*
 * Fetches chatter counts and stream and game snapshots by name, building each request path from
 * the name and passing it to shared fetch helpers. A single-user id lookup wraps the list-based
 * overload.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class ClientApi
{
    #region StreamInfo

    public async Task<int> GetChatterCount(string channelName)
    {
        var result = await FetchAsync<ApiResponse2<List<Document2>>>("" + channelName + "").ConfigureAwait(false);
        // A missing total gives 0 instead of throwing.
        return result.Total.GetValueOrDefault();
    }

    public async Task<Snapshot> GetStream(string channelName)
    {
        string url = "" + channelName;
        return await GetSnapshotAsync(url).ConfigureAwait(false);
    }

    public async Task<Snapshot> GetGame(string gameName)
    {
        string url = "" + gameName;
        return await GetSnapshotAsync(url).ConfigureAwait(false);
    }

    #endregion

    #region Helpers

    async Task<List<ListEntry>> LoadPages(string first, string second, string third)
    {
        return await FetchPagesAsync(first, second, third, "").ConfigureAwait(false);
    }

    async Task<RecordItem> GetTwitchUserId(string userName)
    {
        List<string> userNames = new List<string> { userName };
        var validClients = await GetTwitchUserId(userNames).ConfigureAwait(false);

        // A null or empty lookup result maps to null. Otherwise only the first entry is returned.
        if(validClients == null || validClients.Count == 0)
            return null;
        else
            return validClients[0];
    }

    #endregion
}
