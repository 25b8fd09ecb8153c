/*
 * Thin async wrappers over the client's shared calls: one turns a shield-mode status into a
 * boolean, and the others forward an endpoint and an optional JSON payload to SendRequest.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Receive shield mode.
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="userLogin"></param>
    /// <returns></returns>
    public async Task<bool> IsShieldModeActivate(string channelName, string userLogin)
    {
        var status = await GetShieldModeStatus(channelName, userLogin).ConfigureAwait(false);
        // A null status counts as inactive, so callers get false instead of a null reference.
        return status != null && status.IsActive;
    }

    public async Task<T> SendJsonRequest<T>(string endpoint, JObject payload)
    {
        return await SendRequest<T>(endpoint, "", payload, "").ConfigureAwait(false);
    }

    public async Task<bool> SendBoolRequest(string endpoint, JObject payload)
    {
        return await SendRequest<bool>(endpoint, "", payload, "").ConfigureAwait(false);
    }

    public async Task<T> FetchJson<T>(string endpoint, JObject payload)
    {
        return await SendRequest<T>(endpoint, "", payload, "").ConfigureAwait(false);
    }

    public async Task<T> Fetch<T>(string endpoint)
    {
        // Same forwarding as the methods above, but without a payload.
        return await SendRequest<T>(endpoint, "", null, "").ConfigureAwait(false);
    }
}
