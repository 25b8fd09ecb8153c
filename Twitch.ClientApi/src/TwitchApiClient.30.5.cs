/*
 * Three async helpers each yield a bool from a Twitch API call: one builds a URL from the scheme,
 * endpoint and channel name and sends a GET, one resolves a user by name before checking them
 * against a channel, and one POSTs a JSON object holding the channel name. Only the GET helper
 * catches errors.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{
    public async Task<bool> SendChannelRequestAsync(string scheme, string endpoint, string channelName)
    {
        try
        {
            var url = string.Concat(new[]
            {
                Module.o<string>(-332593644), scheme, Module.p<string>(1459212858), endpoint,
                Module.p<string>(-2033639704), channelName
            });
            return await GetAsync<bool>(url).ConfigureAwait(false);
        }
        catch (RateLimitExceededException)
        {
            Log.Error(Module.q<string>(1213157696) + channelName + Module.s<string>(-860421681));
        }
        catch (TwitchApiError twitchApiError)
        {
            Log.Error(string.Format(Module.q<string>(28488377), channelName, twitchApiError.ErrorCode,
                twitchApiError.Message));
        }

        // Rate-limit and API errors are logged with the channel name and become false; any other
        // exception still propagates.
        return false;
    }

    public async Task<bool> CheckUserAsync(string userName, string channelName, string scope)
    {
        var user = await GetUserByNameAsync(userName).ConfigureAwait(false);
        // An unknown user yields false without any channel lookup.
        if (user == null)
            return false;

        return await CheckUserInChannelAsync(channelName, scope, user.Id).ConfigureAwait(false);
    }

    public async Task<bool> PostChannelAsync(string scheme, string path, string channelName)
    {
        var url = Module.o<string>(-328351437) + scheme + Module.s<string>(1856037539) + path;
        var payload = new JObject();
        payload[Module.s<string>(1229323308)] = channelName;
        return await PostJsonAsync(url, payload).ConfigureAwait(false);
    }
}
