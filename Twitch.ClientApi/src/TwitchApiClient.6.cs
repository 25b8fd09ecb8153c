/*
 * Posts a JSON body naming the user to a per-channel subscription-check endpoint and returns the
 * single result, or null when the response holds anything other than exactly one item.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System.Linq;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    private static readonly JsonSerializer Serializer = new JsonSerializer();

    public async Task<ModeratorComment> CheckSubscriptionStatus(string channelId, string userId)
    {
        var body = new JObject();
        body.Add("subject", userId);
        
        var res = await SendPostRequest<ApiResponse3<ModeratorComment>>("/me/check_user_subscription_by_channel/" + channelId, body).ConfigureAwait(false);
        
        // Zero items and two or more items both take this branch, so callers get null in either
        // case and must check for it.
        if (res.ResponseValue.Count != 1) {
            Log.Warning("Empty user subscription by channel from twitch api for user " + userId);
            return null;
        } else {
            return res.ResponseValue.First();
        }
    }
}
