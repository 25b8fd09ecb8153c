/*
 * Handles viewer updates and chat commands for one channel's client. UpdateEmotes notifies
 * listeners. Only for the channel's own user, it then rebuilds the emote cache, which maps names
 * to ids, from a comma-separated metadata entry and copies the remaining metadata into emoteUrls.
 * Execute either leaves a channel or queues the viewer's message through the throttle. The other
 * two methods forward key checks to Credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Serilog;

public partial class ShieldModeService : ChatServiceBase
{
    public async void UpdateEmotes(ChatViewer viewer)
    {
        // The event fires before the channel-user check, so every viewer raises it.
        ViewerUpdated?.Invoke(this, new ViewerEventArgs { Title = viewer.Title, Bio = viewer.Bio });

        if (viewer.Title != ChannelUser.Id)
        {
            return;
        }

        if (viewer.Metadata.TryGetValue("emotes", out var emoteList))
        {
            // Empty entries are dropped, so "a,,b" yields two ids.
            var emoteIds = emoteList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var emotes = await Credentials.GetEmotesAsync(emoteIds).ConfigureAwait(false);

            if (MessagesEnabled)
            {
                Log.Verbose(string.Format("[ChatClient] {0} ({1}): {2} emotes loaded",
                    ClientName,
                    ChannelName,
                    emotes.Count));
            }

            emoteCache.Clear();
            var emoteIdsNotFound = new HashSet<string>();

            foreach (var emote in emotes)
            {
                // The first emote with a given name is cached, and later ones with that name are
                // collected for the error log.
                if (!emoteCache.ContainsKey(emote.Name))
                {
                    emoteCache.Add(emote.Name, emote.Id);
                }
                else
                {
                    emoteIdsNotFound.Add(emote.Name);
                }
            }

            if (emoteIdsNotFound.Count > 0)
            {
                Log.Error(string.Format("[ChatClient] {0}: {1} emote{2} could not be found: {3}",
                    ClientName,
                    emoteIdsNotFound.Count,
                    emoteIdsNotFound.Count > 1 ? "s" : string.Empty,
                    string.Join(",", emoteIdsNotFound)));
            }

            // Removing the list keeps it out of emoteUrls, which is cleared and refilled from all
            // remaining metadata.
            viewer.Metadata.Remove("emotes");
        }

        emoteUrls.Clear();

        foreach (var keyValuePair in viewer.Metadata)
        {
            emoteUrls[keyValuePair.Key] = keyValuePair.Value;
        }
    }

    public async void Execute(ChatViewer viewer)
    {
        // The channel is the first space-separated word of the description, so "foo bar" gives
        // "foo".
        var channel = viewer.Description.Split(' ')[0];

        if (string.Equals(viewer.Bio, ChannelName, StringComparison.OrdinalIgnoreCase))
        {
            await LeaveChannelAsync(channel);
            return;
        }

        // Messages are queued only when MessageQueued has a subscriber.
        if (MessageQueued != null)
        {
            var pendingItem = new PendingItem
            {
                User = new TwitchUser { Name = viewer.Bio },
                Message = viewer.Description
            };

            ThrottleEnqueue(pendingItem);
        }
    }

    public async Task<bool> HasPairAsync(string firstKey, string secondKey)
    {
        return await Credentials.CheckPairAsync(firstKey, secondKey).ConfigureAwait(false);
    }

    public async Task<bool> KeyExistsAsync(string firstKey, string secondKey)
    {
        return await Credentials.CheckKeyExistsAsync(firstKey, secondKey).ConfigureAwait(false);
    }
}
