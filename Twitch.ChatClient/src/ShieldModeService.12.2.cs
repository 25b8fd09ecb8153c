/*
 * Checks whether a login is authorized: false when disconnected or when the login equals the
 * owner's id, otherwise Context decides.
 */
using System;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class ShieldModeService : ChatClientBase
{
    private async Task<bool> IsAuthorizedAsync(string login, string accessToken)
    {
        if (!IsConnected)
            return false;

        if (login == _owner.Id)
            return false;

        // Reached only while connected with a login other than the owner's id; the continuation
        // does not return to the captured context.
        return await Context.CheckAccessAsync(_owner.Id, login, accessToken).ConfigureAwait(false);
    }
}
