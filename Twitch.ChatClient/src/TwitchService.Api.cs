/*
 * Sends a sequence of messages built from Nickname, Username and Password when a connection event
 * fires, and forwards Shield Mode queries and updates to the Credentials object. OnConnectionLost
 * detaches itself from Ready only after all its sends finish, so it runs once per subscription.
 * CheckShieldModeAsync returns false early before delegating to MatchAsync.
 */
using System;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchService : IrcClientBase
{
    private async void OnConnectionLost(object sender, EventArgs e)
    {
        if (!this.IsConnected)
        {
            return;
        }

        Logger.Debug(Module.ResolveIndexed<string>(-1871880699) + this.Nickname + Module.ResolveKeyed<string>(-1222457257));
        await this.SendMessageAsync(Module.ResolveOffset<string>(-1437846269));

        // Without a password, no password message is sent, and the username messages use different
        // prefixes than in the password branch.
        if (string.IsNullOrEmpty(this.Password))
        {
            await this.SendMessageAsync(Module.ResolveShifted<string>(-175378551) + this.Username);
            await this.SendMessageAsync(Module.ResolveShifted<string>(307029336) + this.Username + Module.ResolveIndexed<string>(-606559505) + this.Username);
        }
        else
        {
            await this.SendMessageAsync(Module.ResolveShifted<string>(-818589067) + this.Password);
            await this.SendMessageAsync(Module.ResolveKeyed<string>(-2136477299) + this.Username);
            await this.SendMessageAsync(Module.ResolveIndexed<string>(1931682468) + this.Username + Module.ResolveIndexed<string>(-606559505) + this.Username);
        }

        // The early return when disconnected skips this line, so the handler stays subscribed and
        // runs again on the next Ready.
        this.Ready -= this.OnConnectionLost;
    }

    public async Task<bool> GetShieldModeStatusAsync(string requestName, string requestValue)
    {
        return await this.Credentials.QueryShieldFlagAsync(requestName, requestValue).ConfigureAwait(false);
    }

    /// <summary>
    /// Activate or deactivate Shield Mode for channel.
    /// </summary>
    /// <param name="channelId">The channel id</param>
    /// <param name="enableShield">Value to control Shield Mode status</param>
    public async Task<ShieldModeStatus> UpdateShieldModeActivationAsync(string channelId, bool enableShield)
    {
        // The current user's Id is passed as the acting user, so CurrentUser must be set before
        // this is called.
        return await this.Credentials.UpdateShieldModeActivationAsync(channelId, this.CurrentUser.Id, enableShield);
    }

    public async Task<bool> CheckShieldModeAsync(string userId, string channelName)
    {
        if (!this.IsConnected)
        {
            return false;
        }

        // Checking the current user against itself returns false without querying Credentials.
        if (IsSameString(userId, GetUserId(this.CurrentUser)))
        {
            return false;
        }

        return await MatchAsync(this.Credentials, GetUserId(this.CurrentUser), userId, channelName).ConfigureAwait(false);
    }
}
