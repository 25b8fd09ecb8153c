/*
 * Wraps PostAsync and QueryAsync in methods that report success as a bool. The two query methods
 * first check their numeric argument; when the check fails, they log a warning and return false
 * without calling QueryAsync.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class PageLoader
{
    public async Task<bool> PostRecordAsync(string key, string payload)
    {
        string message = Module.p<string>(-1630161857) + key;
        JObject body = new JObject();
        body.Add(Module.p<string>(1701021896), (JToken)payload);
        try
        {
            // Only ApiException is turned into false; any other exception reaches the caller.
            return await PostAsync<bool>(message, body).ConfigureAwait(false);
        }
        catch (ApiException)
        {
            return false;
        }
    }

    public async Task<bool> QueryAndLogAsync(string query, bool isActive, int pageNumber)
    {
        // pageNumber must be one of ChannelIds, and the warning lists all of them.
        if (!ChannelIds.Contains(pageNumber))
        {
            Log.Warning(string.Format(Module.p<string>(564988892), string.Join(Module.s<string>(-2042592780), ChannelIds), pageNumber));
            return false;
        }

        Item3 result = await QueryAsync(query, null, null, null, null, isActive, pageNumber, null, null, null).ConfigureAwait(false);
        // Success means QueryAsync returned a non-null result.
        return result != null;
    }

    public async Task<bool> UpdateAsync(string query, bool isActive, int pageCount)
    {
        // Both bounds are inclusive, so 0 and 129600 pass, while -1 and 129601 are rejected.
        if (pageCount < 0 || pageCount > 129600)
        {
            Log.Warning(string.Format(Module.s<string>(1889462722), pageCount));
            return false;
        }

        Item3 result = await QueryAsync(query, null, null, isActive, pageCount, null, null, null, null, null).ConfigureAwait(false);
        return result != null;
    }
}
