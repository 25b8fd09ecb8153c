/*
 * Helpers that post requests through PostAsync: one returns the single item a user lookup yields,
 * and the other checks whether one id follows another.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class TwitchApiClient
{
    private static readonly JsonSerializer Serializer = new JsonSerializer();

    private async Task<ModeratorComment> FetchFirstUserAsync(string userId, string headerValue)
    {
        string url = "" + userId + "" + userId;
        JObject headers = new JObject();
        headers.Add("", headerValue);
        ApiResponse<ModeratorComment> response =
            await PostAsync<ApiResponse<ModeratorComment>>(url, headers).ConfigureAwait(false);
        // Zero results and several results both count as failure, so a warning is logged and null
        // is returned instead of picking one item.
        if (response.Data.Count != 1)
        {
            Log.Warning("" + userId + "" + headerValue);
            return null;
        }
        return response.Data.First();
    }

    private async Task<bool> IsFollowingAsync(string fromId, string toId)
    {
        // An id never counts as following itself, so no request is sent.
        if (fromId == toId)
            return false;

        string url = "" + fromId + "" + toId;
        return await PostAsync(url, null).ConfigureAwait(false);
    }
}
