/*
 * Private helpers that turn API calls into yes/no answers: one sends a patch carrying an "id" JSON
 * variable, and two run SearchAsync with one filter set, reporting whether a non-null result came
 * back.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System.Linq;
using System.Threading.Tasks;

public partial class ApiClient
{
    private async Task<bool> TryPatchAsync(string key, string value)
    {
        var path = "REQUEST_PATH_PREFIX" + key;
        var variables = new JObject();
        variables.Add("id", value);

        try
        {
            // Only ApiException becomes false; any other exception still reaches the caller.
            return await Patch<bool>(path, variables).ConfigureAwait(false);
        }
        catch (ApiException)
        {
            return false;
        }
    }

    private async Task<bool> HasResultsInChannelAsync(string key, int channelId, bool isActive)
    {
        // A channel not in channelIds returns false before any search request is sent.
        if (!channelIds.Contains(channelId))
        {
            Log.Warning(string.Format("Unable to cache game IDs {0}", string.Join(" ", channelIds), channelId));
            return false;
        }

        var result = await SearchAsync(key, null, null, null, null, isActive, channelId, null, null, null).ConfigureAwait(false);
        return result != null;
    }

    private async Task<bool> HasResultsWithinAsync(string key, int count, bool isActive)
    {
        // Counts from 0 through 129600 inclusive are searched; -1 or 129601 log a warning and
        // return false.
        if (count < 0 || count > 129600)
        {
            Log.Warning(string.Format("Unable to cache game ID {0}", count));
            return false;
        }

        var result = await SearchAsync(key, null, null, isActive, count, null, null, null, null, null).ConfigureAwait(false);
        return result != null;
    }
}
