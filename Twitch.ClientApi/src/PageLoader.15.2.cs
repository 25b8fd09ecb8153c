/*
 * Builds a role-tagged viewer list for a channel from its cached chatter groups. Every distinct
 * login is resolved to a user record in batches of 100, users whose lowercased display name
 * matches a Streamer_Nongame member are dropped, and each remaining user gets a role from the
 * group listing them. Returns null without chatter data and an empty list when the count is zero
 * or less.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.stars;
using Twitch.Common.Enums;
using Serilog;

public partial class PageLoader
{
    public async Task<List<BatchResponse>> GetViewersAsync(string CacheKey)
    {
        var cache = await GetChattersAsync(CacheKey).ConfigureAwait(false);
        if (cache == null)
        {
            Log.Debug(Module.LookupBase<string>(59990327) + CacheKey + Module.LookupBase<string>(-433670337));
            return null;
        }

        Log.Debug(":{UserName}:COUNT({Count})", CacheKey, cache.ChatterCount);

        var result = new List<BatchResponse>();

        if (cache.ChatterCount <= 0)
        {
            return result;
        }

        // Distinct keeps a login listed in several groups from being requested twice.
        var names = cache.Chatters.Values.SelectMany(x => x).Distinct();

        var items = new List<BatchResponse>();

        foreach (IEnumerable<string> batch in PageBatcher.Batch(names, 100))
        {
            var users = await UsersByLoginAsync(batch).ConfigureAwait(false);
            // A null batch result is skipped, so those logins are missing from the output instead
            // of failing the call.
            if (users != null)
            {
                items.AddRange(users);
            }
        }

        items = items.Distinct().Where(x => !Enum.IsDefined(typeof(Streamer_Nongame), x.DisplayName.ToLowerInvariant())).ToList();

        var viewers = items.ToDictionary(x => x.Login, y => y);

        foreach (var viewer in viewers.Values)
        {
            // Picks the first group containing the login; a login in no group gives null and falls
            // through to Viewer.
            var category = cache.Chatters.Where(x => x.Value.Contains(viewer.Login)).Select(x => x.Key).FirstOrDefault();
            var group = category?.ToLowerInvariant();

            if (group == Module.LookupPrefix<string>(333446908))
            {
                viewer.SetRole(ViewerRole.Broadcaster);
            }
            else if (group == "moderators")
            {
                viewer.SetRole(ViewerRole.Moderator);
            }
            else if (group == Module.LookupPrefix<string>(-1243576124))
            {
                viewer.SetRole(ViewerRole.Vip);
            }
            else
            {
                viewer.SetRole(ViewerRole.Viewer);
            }
        }

        result.AddRange(viewers.Values);
        return result;
    }
}
