/*
 * Calls SendRedemptionRequest with the cache name, entry key and value and a settings object
 * naming the operation, then returns the redemption it yields.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class ApiClient
{
    public async Task<ChannelPointsRedemption> Put_Rewards(string cacheName, string entryKey, string entryValue)
    {
        var rewardSettings = new JObject();
        // Only the operation name goes into the settings, so this call adds nothing else to the
        // request.
        rewardSettings["operationName"] = "Put_Rewards";

        return await SendRedemptionRequest(cacheName, entryKey, entryValue, rewardSettings).ConfigureAwait(false);
    }
}
