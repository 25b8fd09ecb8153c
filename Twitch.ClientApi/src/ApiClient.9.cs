using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class ApiClient
{
    /// <summary>
    ///     Gets the first entry stored for the provided userName
    /// </summary>
    /// <param name="userName">Name to look the entry up by</param>
    /// <returns>The first entry found or null if none found</returns>
    public async Task<AdSchedule> GetUserByName(string userName)
    {
        // The name is appended directly to the key, so the same name always maps to the same key.
        var tr = await GetData<DataResponse<AdSchedule>>(Module.s<string>(1316580634) + userName).ConfigureAwait(false);
        // Both a missing Data list and an empty one give null, so callers must check for null
        // rather than catch an exception. Any entries after the first are dropped.
        return tr.Data?.FirstOrDefault();
    }

    /// <summary>
    ///     Gets the complete list of feeds
    /// </summary>
    /// <returns>List of feeds if any are found</returns>
    public async Task<List<StreamTag>> GetFeeds()
    {
        // The -1 is passed to GetList unchanged.
        return await GetList<StreamTag>(Module.o<string>(-1796566691), -1).ConfigureAwait(false);
    }

    /// <summary>
    ///     Gets one page of the leaderboard
    /// </summary>
    /// <param name="pageIndex">The page to get</param>
    /// <returns>The leaderboard page</returns>
    public async Task<LeaderboardResponse> GetLeaderboard(int pageIndex)
    {
        return await SendPartAsync(Module.o<string>(-372356591), pageIndex).ConfigureAwait(false);
    }

    /// <summary>
    ///     Used to get the data stored under the given key.
    /// </summary>
    /// <typeparam name="T">The type of class to convert and return as.</typeparam>
    /// <param name="key">The key of the data to return</param>
    /// <returns>The data converted to the given type.</returns>
    private async Task<T> GetData<T>(string key) where T : class
    {
        // Null is passed as the third argument, and the result is returned without a null check.
        var r = await SendRequest<T>(key, Module.o<string>(-1785398193), null, Module.s<string>(-47571734)).ConfigureAwait(false);
        return r;
    }
}
