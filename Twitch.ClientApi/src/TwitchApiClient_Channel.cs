/*
 * Adds channel operations that build request URLs from their arguments and return the result of a
 * shared send helper. RaidAsync first resolves the source broadcaster to a user and only then
 * starts the raid, so a failed lookup returns null without starting one.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using Twitch.Common.Models;
using Twitch.ClientApi.Models;
using System.Linq;
using Twitch.ClientApi.Models.Json;

public partial class TwitchApiClient
{
    public async Task<RaidResponse> RaidAsync(string fromBroadcasterId, string toBroadcasterId)
    {
        var user = await GetUserAsync(fromBroadcasterId).ConfigureAwait(false);
        if (user == null)
            return null;
        // The raid source is the resolved user's Id as text, not the caller's original string.
        return await StartRaidAsync(toBroadcasterId, user.Id.ToString()).ConfigureAwait(false);
    }
    public async Task<bool> ChannelExistsAsync(string channel, string value)
    {
        string url = string.Concat(new string[] { "", channel, "", channel, "", value });
        return await SendUrlRequestAsync(url).ConfigureAwait(false);
    }
    public async Task<bool> SendChannelPayloadAsync(string channelName, JObject payload)
    {
        // The channel name is inserted into the URL twice.
        string url = "" + channelName + "" + channelName;
        return await SendJsonAsync<bool>(url, payload).ConfigureAwait(false);
    }
    public async Task<bool> SendFormattedRequestAsync(string firstValue, string secondValue, string thirdValue, int firstNumber, int secondNumber)
    {
        string url = string.Format("", firstValue, secondValue, thirdValue, firstNumber, secondNumber);
        return await SendJsonRequestAsync<bool>(url, null).ConfigureAwait(false);
    }
}
