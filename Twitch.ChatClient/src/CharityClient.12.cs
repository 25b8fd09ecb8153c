/*
 * After a login event, sends a fixed series of lines over the socket, choosing the series by
 * whether a channel name is set, then unsubscribes itself so it runs once. The other two methods
 * forward a post and a shield mode change to ConnectionOptions.
 */
using System;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class CharityClient : IrcClientBase
{
    private async void RunMessageLoop(object sender, EventArgs e)
    {
        if (!IsSocketConnected)
        {
            return;
        }

        Logger.Debug(Module.o<string>(-1979404613) + UserName + Module.p<string>(731802146));
        await SendLineAsync(Module.r<string>(549452302));
        // With no channel name, two lines built from loginName are sent; otherwise three.
        if (string.IsNullOrEmpty(channelName))
        {
            await SendLineAsync(Module.r<string>(217354851) + loginName);
            await SendLineAsync(Module.o<string>(-691303421) + loginName + Module.o<string>(1417202594) + loginName);
        }
        else
        {
            await SendLineAsync(Module.q<string>(1074508912) + channelName);
            await SendLineAsync(Module.p<string>(653380660) + loginName);
            await SendLineAsync(Module.p<string>(1356138295) + loginName + Module.p<string>(1496689822) + loginName);
        }

        // Reached only when the socket was connected, so the early return leaves the handler
        // attached for the next LoggedIn.
        LoggedIn -= RunMessageLoop;
    }

    public async Task<bool> TryPostAsync(string target, string payload)
    {
        return await ConnectionOptions.PostAsync(target, payload).ConfigureAwait(false);
    }

    public async Task<ShieldModeStatus> SetShieldModeAsync(string channelName, bool enabled)
    {
        // The moderator id comes from ConnectedUser.
        TwitchUser user = ConnectedUser;
        return await ConnectionOptions.UpdateShieldModeAsync(channelName, user.Id, enabled);
    }
}
