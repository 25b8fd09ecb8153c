/*
 * Reads a channel's moderators as common user objects and reduces shield-mode status to a plain
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

partial class TwitchApiClient
{
    protected async Task<IEnumerable<TwitchUser>> GetModerators(string broadcaster)
    {
        // The broadcaster value goes into the query string as given.
        List<ChannelUser> mods = await FetchItemsAsync<ChannelUser>($"/moderation/moderators?broadcaster_id={broadcaster}", -1).ConfigureAwait(false);
        List<TwitchUser> users = new List<TwitchUser>();
        foreach (ChannelUser mod in mods)
        {
            // Each API entry becomes a new TwitchUser carrying the Moderator role.
            TwitchUser user = new TwitchUser()
            {
                Id = mod.Id,
                Name = mod.Name,
                Display = mod.Display,
                Role = ViewerRole.Moderator
            };
            users.Add(user);
        }
        return users;
    }

    protected async Task<bool> GetShieldModeStatus(string channel, string channelId)
    {
        ShieldModeStatus status = await FetchShieldModeStatus(channel, channelId).ConfigureAwait(false);
        // A null status counts as inactive, so this returns false instead of throwing.
        return status != null && status.IsActive;
    }
}
