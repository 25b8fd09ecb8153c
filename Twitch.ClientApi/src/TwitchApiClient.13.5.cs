/*
 * Reads cheermote assets and builds a role-tagged user list for a broadcaster's channel.
 * GetModerators runs one GQL query built around the broadcaster's Id, then fetches the channel's
 * moderators and artists, and labels each returned user by checking broadcaster, moderator and
 * artist in that order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<Cheermote>> GetCheermotes()
    {
        var result = await GetAssetJson<ApiResponse<Cheermote>>(Module.r<string>(2033946744)).ConfigureAwait(false);
        return result.Source.ToList();
    }

    public async Task<List<TwitchUser>> GetModerators(TwitchUser broadcaster)
    {
        var query = string.Concat(new[]
        {
            Module.r<string>(235748551),
            broadcaster.Id,
            Module.p<string>(-2064283709),
            broadcaster.Id,
            Module.q<string>(-89898229)
        });
        var viewerResult = await MakeMultiGQLCall<UserFollow>(query, -1);
        var moderatorsResult = await GetChannelModerators(broadcaster.Id).ConfigureAwait(false);
        var artistsResult = await GetChannelArtists(broadcaster.Id).ConfigureAwait(false);

        var users = new List<TwitchUser>();
        // Stays true unless the query results contain the broadcaster's own Id; otherwise the
        // passed-in broadcaster object is inserted at index 0.
        var broadcasterMissing = true;
        foreach (var vUser in viewerResult)
        {
            var user = new TwitchUser { Name = vUser.Login, Id = vUser.Id, Display = vUser.Name };
            // The broadcaster check comes first, so a broadcaster who also appears as moderator or
            // artist is still labelled Broadcaster.
            if (user.Id == broadcaster.Id)
            {
                user.Role = ViewerRole.Broadcaster;
                broadcasterMissing = false;
            }
            else if (moderatorsResult.Any(x => x.Id == user.Id))
                user.Role = ViewerRole.Moderator;
            else if (artistsResult.Any(x => x.Id == user.Id))
                user.Role = ViewerRole.Artist;
            else
                user.Role = ViewerRole.Normal;
            users.Add(user);
        }

        if (broadcasterMissing)
            users.Insert(0, broadcaster);

        return users;

    }
   
}
