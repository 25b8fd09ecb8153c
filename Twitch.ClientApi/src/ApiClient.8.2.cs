/*
 * Each method reduces an API call to a bool. FlushAsync posts an access token under a "/check"
 * path and turns an ApiException into false. TryUnlockAsync and TryLockAsync first check
 * retryCount, log and return false if it is invalid, then report whether QueryAsync returned
 * non-null.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class ApiClient
{
    internal async Task<bool> FlushAsync(string endpoint, string accessToken)
    {
        // The endpoint is appended as given, so "/x" becomes "/check/x".
        var url = "/check" + endpoint;
        var body = new JObject();
        body.Add("token", accessToken);
        try
        {
            var result = await _2SbY7bF6P76g9znkfyyMac5YABk<bool>(url, body)
                .ConfigureAwait(false);
            return result;
        }
        catch (ApiException)
        {
            // Only ApiException becomes false; other exceptions still propagate.
            return false;
        }
    }

    internal async Task<bool> TryUnlockAsync(string name, int retryCount, bool flag)
    {
        if (!_Lp5b3Pq2bcvlxxMxGFqLdo042Pm.Contains(retryCount))
        {
            // The placeholders are swapped: {1} is retryCount and {0} is the joined list of valid
            // values.
            Log.Warning(string.Format("[Get or Create CHAT Room] - Invalid retryCount value: {1}. Valid values: {0}.",
                string.Join(", ", _Lp5b3Pq2bcvlxxMxGFqLdo042Pm), retryCount));
            return false;
        }

        var result = await QueryAsync(name, null, null, null, null, flag, retryCount, null, null, null)
            .ConfigureAwait(false);
        return result != null;
    }

    internal async Task<bool> TryLockAsync(string name, int retryCount, bool flag)
    {
        // Both ends are inclusive, so 0 and 129600 pass while -1 and 129601 are rejected.
        if (retryCount < 0 || retryCount > 129600)
        {
            Log.Warning(string.Format("[Get Or Create CHAT Room] - Invalid retryCount value: {0}.", retryCount));
            return false;
        }

        // flag and retryCount sit in different argument positions than in TryUnlockAsync.
        var result = await QueryAsync(name, null, null, flag, retryCount, null, null, null, null, null)
            .ConfigureAwait(false);
        return result != null;
    }
}
