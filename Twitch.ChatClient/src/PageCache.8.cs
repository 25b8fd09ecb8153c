/*
 * Handles channel events for the page cache. QueryViewers raises PageRequested, then, for the
 * current channel only, loads pages for the comma-separated ids in one tag. It rebuilds tokenMap
 * from those pages, logs any duplicate keys, and copies the remaining tags into settingsMap.
 * HandlePart disconnects when this client's own nickname parts, and otherwise schedules a
 * user-left event. UserHasAttribute defers to Options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;

public partial class PageCache : IrcClientBase
{
    #region Private Methods

    private async void QueryViewers(CacheOptions options)
    {
        PageRequested?.Invoke(this, new PageRequest { Channel = options.Channel, User = options.User });

        // Events for other channels still raise PageRequested above but leave both maps untouched.
        if (options.Channel != CurrentChannel.GetName())
            return;

        if (options.Tags.TryGetValue(Module.p<string>(1537112834), out string userIds))
        {
            // RemoveEmptyEntries drops blanks, so "12,,34," yields the two ids "12" and "34".
            var ids = userIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var users = await Options.LoadPagesAsync(ids).ConfigureAwait(false);

            if (IsSendingAllowed)
                Log.Verbose(string.Format(Module.p<string>(836048143), Username, Nickname, users.Count));

            tokenMap.Clear();

            var duplicateUsers = new HashSet<string>();

            foreach (var user in users)
            {
                // The first page with a given key wins; later ones are only collected for the
                // error log.
                if (tokenMap.ContainsKey(user.GetKey()))
                {
                    duplicateUsers.Add(user.GetKey());
                    continue;
                }

                tokenMap.Add(user.GetKey(), user.GetValue());
            }

            if (duplicateUsers.Count > 0)
            {
                Log.Error(string.Format(Module.r<string>(-1582539096), Username, duplicateUsers.Count, duplicateUsers.Count > 1 ? Module.o<string>(2098860019) : string.Empty, string.Join(Module.s<string>(1739121303), duplicateUsers)));
            }

            options.Tags.Remove(Module.o<string>(449887293));
        }

        // Runs whether or not the id tag was present. For the current channel, settingsMap then
        // holds exactly the tags left in options.
        settingsMap.Clear();

        foreach (var setting in options.Tags)
            settingsMap[setting.Key] = setting.Value;
    }

    private async void HandlePart(CacheOptions options)
    {
        string channel = options.Parameters.Split(' ')[0];

        // A part by this client, matched case-insensitively, disconnects from the channel. Other
        // users' parts become events only when UserLeft has subscribers.
        if (string.Equals(options.User, Nickname, StringComparison.OrdinalIgnoreCase))
        {
            await DisconnectAsync(channel);
        }
        else if (UserLeft != null)
        {
            var user = new Envelope();
            user.SetName(options.User);

            ScheduleItem(new UserChannelEventArgs { User = user, Channel = options.Parameters });
        }
    }

    #endregion Private Methods

    public async Task<bool> UserHasAttribute(string user, string attribute)
    {
        return await Options.CheckExistsAsync(user, attribute).ConfigureAwait(false);
    }
}
