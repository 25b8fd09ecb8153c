/*
 * On the Ready event, when connected, sends a fixed series of raw lines, picking one of two
 * sequences by whether channelName is empty, then detaches itself from Ready. The other two
 * methods hand follow checks and shield mode updates, the latter with currentUser's Id, straight
 * to Context.
 */
using System;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class ShieldModeService : ChatClientBase
{
    public async void ListenToChat(object? sender, EventArgs e)
    {
        if (!IsConnected)
        {
            // Returning here skips the unsubscribe at the end, so the handler stays attached to
            // Ready.
            return;
        }

        Log.Debug(Module.s<string>(1575558200) + server + Module.s<string>(349382083));

        // Each send is awaited before the next, so the lines go out in the order written.
        await SendRawAsync(Module.p<string>(-1692529609));

        if (!string.IsNullOrEmpty(channelName))
        {
            await SendRawAsync(Module.q<string>(1000103370) + channelName);
            await SendRawAsync(Module.p<string>(775393192) + userName);
            await SendRawAsync(Module.s<string>(-232774474) + userName + Module.o<string>(1169788429) + userName);
        }
        else
        {
            await SendRawAsync(Module.s<string>(1592183873) + userName);
            await SendRawAsync(Module.o<string>(441515106) + userName + Module.p<string>(1318382186) + userName);
        }

        Ready -= new System.EventHandler(ListenToChat);
    }

    public async System.Threading.Tasks.Task<bool> IsFollowerAsync(string login, string channel)
    {
        bool isFollowing = await Context.CheckFollowAsync(login, channel).ConfigureAwait(false);
        return isFollowing;
    }

    public async System.Threading.Tasks.Task<ShieldModeStatus> SetShieldModeAsync(string userId, bool isShielded = false)
    {
        return await Context.UpdateShieldModeStatusAsync(userId, currentUser.Id, isShielded);
    }
}
