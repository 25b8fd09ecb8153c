/*
 * Fetches a user by login and a chatter by channel, yielding null when the response holds no
 * usable entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;

public partial class PageLoader
{
    public async Task<Note> GetUserByLoginAsync(string Path)
    {
        Note note;
        List<Note> userAPI = await GetListAsync<Note>("users?login=" + Path, -1).ConfigureAwait(continueOnCapturedContext: false);
        // A null or empty list both give null.
        note = ((userAPI != null) ? userAPI.FirstOrDefault() : null);
        return note;
    }

    public async Task<Item3> GetChatterAsync(string Key, string sender)
    {
        ApiResponse3<Item3> result = await GetAsync<ApiResponse3<Item3>>($"channels/{Key}/chatters{Key}").ConfigureAwait(continueOnCapturedContext: false);
        // Only a single entry counts as success; zero or several log a warning and return null.
        if (result.Data.Count == 1)
        {
            return result.Data.First();
        }
        Log.Warning("Could not get chatters for user " + Key);
        return null;
    }
}
