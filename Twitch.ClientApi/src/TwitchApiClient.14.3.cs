/*
 * Builds a channel's chatter list with a role for each chatter, and also fetches cheermotes and
 * login names, all through the shared Send helper. Get_Chatters first fetches the chatters, then
 * the channel's mods and VIPs, and ranks each chatter as self, then mod, then VIP, then viewer.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<TwitchUser>> Get_Chatters(TwitchUser user)
    {
        var url = "" + user.Id + "" + user.Id + "";

        var apiUsers = await Send<ApiUser>(url, -1);

        var mods = await Get_Mods(user.Id).ConfigureAwait(false);
        var vips = await Get_VIPs(user.Id).ConfigureAwait(false);

        var list = new List<TwitchUser>();
        // Stays true unless the broadcaster turns up among the chatters, so the passed user still
        // appears in the result when the chatter list leaves them out.
        var add_self = true;

        if (apiUsers.Count > 0)
        {
            foreach (var apiUser in apiUsers)
            {
                var chatter = new TwitchUser
                {
                    Name = apiUser.Login,
                    Id = apiUser.Id,
                    Display = apiUser.Name
                };

                // Self is checked first, so a broadcaster whose id is also in mods is still tagged
                // SELF rather than MOD.
                if (chatter.Id == user.Id)
                {
                    chatter.Role = ViewerRole.SELF;
                    add_self = false;
                }
                else if (mods.Any(x => x.Id == chatter.Id))
                {
                    chatter.Role = ViewerRole.MOD;
                }
                else if (vips.Any(x => x.Id == chatter.Id))
                {
                    chatter.Role = ViewerRole.VIP;
                }
                else
                {
                    chatter.Role = ViewerRole.VIEWER;
                }

                list.Add(chatter);
            }
        }

        if (add_self)
        {
            // The user is put first as passed in, and its Role is left unchanged rather than set
            // to SELF.
            list.Insert(0, user);
        }

        return list;
    }

    public async Task<List<Cheermote>> Get_Cheermotes()
    {
        var url = "";

        var result = await Send<ApiResponse<Cheermote>>(url).ConfigureAwait(false);

        return result.Data.ToList();
    }

    public async Task<List<string>> Get_UserNames(string login)
    {
        var url = "" + login + "";

        var result = await Send<ApiLoginEntry>(url, -1).ConfigureAwait(false);

        // Only the login of each entry is kept.
        return result.Select(x => x.Login).ToList();
    }
}
