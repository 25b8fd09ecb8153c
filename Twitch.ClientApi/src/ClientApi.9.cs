/*
 * Forwards channel-scoped requests to SendRequestAsync, pairing a channel id with fixed values
 * read from Module and an optional JSON body, and reads a single flag from chat settings. Each
 * helper awaits with ConfigureAwait(false), so continuations do not resume on the caller's
 * context.
 */
using Newtonsoft.Json.Linq;

using System.Threading.Tasks;

/// <summary>
/// Methods for making various REST requests to the Twitch Client API.
/// </summary>
public partial class ClientApi
{
    #region Other

    /// <summary>
    /// A null settings result yields false, so missing settings read as disabled instead of
    /// throwing.
    /// </summary>
    private async Task<bool> GetChatSettingFlagAsync(string channelId, string userId)
    {
        ChatSettings response = await GetChatSettingsAsync(channelId, userId).ConfigureAwait(false);

        if (response != null)
        {
            return response.IsEnabled();
        }

        return false;
    }

    private async Task<T> SendChannelRequestAsync<T>(string channelId, JObject body)
        where T : new()
    {
        return await SendRequestAsync<T>(channelId, Module.o<string>(285976406), body, Module.q<string>(1330505024)).ConfigureAwait(false);
    }

    private async Task<bool> SendChannelFlagRequestAsync(string channelId, JObject body)
    {
        // Shares its fourth argument with SendChannelUpdateAsync and GetChannelResourceAsync, but
        // uses a different second argument and always returns bool.
        return await SendRequestAsync<bool>(channelId, Module.s<string>(423260398), body, Module.r<string>(-2083650853)).ConfigureAwait(false);
    }

    private async Task<T> SendChannelUpdateAsync<T>(string channelId, JObject body)
        where T : new()
    {
        return await SendRequestAsync<T>(channelId, Module.o<string>(312984579), body, Module.r<string>(-2083650853)).ConfigureAwait(false);
    }

    private async Task<T> GetChannelResourceAsync<T>(string channelId)
        where T : new()
    {
        // Passes a null body, unlike the other helpers, which forward the caller's JObject.
        return await SendRequestAsync<T>(channelId, Module.q<string>(-709309044), null, Module.r<string>(-2083650853)).ConfigureAwait(false);
    }

    #endregion
}
