/*
 * Queries shield-mode state for a channel on behalf of the current user, and offers two debug
 * paths. Each path lowercases a channel name, filters it against the ignore list, logs it with the
 * user name and sends a line built from it.
 */
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class ChatClient : TwitchChatClientBase
{
    /// <summary>
    /// Both shield-mode helpers pass CurrentUser.Id, so CurrentUser must be set before either is
    /// called.
    /// </summary>
    async Task<ShieldModeStatus> GetShieldModeStatus(string channelId)
        => await Options.GetShieldModeStatusAsync(channelId, CurrentUser.Id);

    async Task<bool> IsShieldModeActive(string channelId)
        => await Options.IsShieldModeActiveAsync(channelId, CurrentUser.Id);

    async Task LogChannelDebugAsync(string channelName)
    {
        // The lowercased name is the one that is checked, logged and sent.
        channelName = channelName.ToLower();

        // Names on the ignore list are skipped
        if (IsIgnoredUser(channelName))
            return;

        Log.Debug(Module.s<string>(-538660501) + UserName + Module.q<string>(1590160841) + channelName);
        await SendLineAsync(Module.p<string>(1625086069) + channelName);
    }

    /// <summary>
    /// Mirrors LogChannelDebugAsync with the ignore check inverted, so each name is handled by
    /// exactly one of the two.
    /// </summary>
    async Task LogUserDebugAsync(string channelName)
    {
        channelName = channelName.ToLower();

        // Only names on the ignore list are handled
        if (!IsIgnoredUser(channelName))
            return;

        Log.Debug(Module.o<string>(-1495816470) + UserName + Module.o<string>(-1260414840) + channelName);
        await SendLineAsync(Module.p<string>(291059955) + channelName);
    }

    async void Connect()
    {
    }
}
