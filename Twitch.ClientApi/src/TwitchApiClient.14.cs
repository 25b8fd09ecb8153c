/*
 * Fetches chat data over HTTP: the chatter logins of a named channel, the chatters of the bot
 * user's own channel tagged with a viewer role, and the cheermote list. Chatter requests go to the
 * TMI endpoint through FetchItemsAsync, and cheermotes come from the API endpoint through WebGet.
 * The role lookup also calls GetChannelMods and GetChannelVip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Serilog;
using Twitch.Common.Models.Api;
using System.Net.Http;

public partial class TwitchApiClient
{
    public async Task<List<string>> GetChatters(string channelName)
    {
        var request = $"{Constants.TMI_URL}/group/user/{channelName}/chatters";
        var model = await FetchItemsAsync<ApiListItem>(request, -1).ConfigureAwait(false);
        return model.Select(b => b.Login).ToList();
    }

    public async Task<List<TwitchUser>> GetViewersWithRoles(TwitchUser botUser)
    {
        var request = $"{Constants.TMI_URL}/group/user/{botUser.Id}/chatters?moderator_id={botUser.Id}";
        // The bot user's Id serves as both the channel and the moderator in this request.
        var chatters = await FetchItemsAsync<UserGroup>(request, -1);

        List<TwitchUser> list = new List<TwitchUser>();
        // Stays true unless the bot shows up among the chatters, so the bot is never listed twice.
        bool insertBot = true;
        if (chatters.Count > 0)
        {
            // The mod and VIP lists are fetched only when there is at least one chatter.
            var mods = await GetChannelMods(botUser.Id).ConfigureAwait(false);
            var vips = await GetChannelVip(botUser.Id).ConfigureAwait(false);
            foreach (UserGroup chatter in chatters)
            {
                TwitchUser twitchUser = new TwitchUser
                {
                    Name = chatter.Login,
                    Id = chatter.Id,
                    Display = chatter.Name
                };
                // Roles are checked in priority order, so someone on both the mod and VIP lists
                // gets Mod.
                if (twitchUser.Id == botUser.Id)
                {
                    twitchUser.Role = ViewerRole.Broadcaster;
                    insertBot = false;
                }
                else if (mods.Any(a => a.Name == twitchUser.Id))
                {
                    twitchUser.Role = ViewerRole.Mod;
                }
                else if (vips.Any(a => a.Name == twitchUser.Id))
                {
                    twitchUser.Role = ViewerRole.Vip;
                }
                else
                {
                    twitchUser.Role = ViewerRole.Viewer;
                }

                list.Add(twitchUser);
            }
        }

        if (insertBot)
        {
            // The bot goes first with whatever Role it already carries; an empty chatter list
            // yields just the bot.
            list.Insert(0, botUser);
        }

        return list;
    }

    public async Task<List<Cheermote>> GetCheermotes()
    {
        var request = $"{Constants.API_URL}/bits/actions";
        var model = await WebGet<ApiResponse3<Cheermote>>(request).ConfigureAwait(false);
        return model.Data.ToList();
    }
}
