using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models.Api;

public partial class CharityClient : IrcClientBase
{
    /// <summary>
    ///     Join a chat channel unless it is already joined
    /// </summary>
    public async Task JoinChannelAsync(string channel)
    {
        // Lower-casing first makes the joined-channel check and the JOIN target case-insensitive,
        // so "Foo" and "foo" count as one channel.
        channel = channel.ToLower();
        if (IsInChannel(channel))
            return;

        Logger.Debug("[Irc] " + UserName + " joining -> " + channel);
        await SendCommandAsync("JOIN #" + channel);
    }

    /// <summary>
    ///     Leave a chat channel if it is joined
    /// </summary>
    public async Task PartChannelAsync(string channel)
    {
        channel = channel.ToLower();
        if (!IsInChannel(channel))
            return;

        Logger.Debug("[Irc] " + UserName + " leaving -> " + channel);
        await SendCommandAsync("PART #" + channel);
    }

    private async void NoOp()
    {
    }

    /// <summary>
    ///     Handle message processing for user state messages
    /// </summary>
    public async void HandleUserState(IrcMessage message)
    {
        if (UserStateReceived != null)
            UserStateReceived(this, new EmoteQuery { UserId = message.UserId, Channel = message.Channel });

        // The event above fires for every user state, but emotes and tags are only loaded for the
        // signed-in user.
        if (message.UserId != ConnectedUser.Id)
            return;

        if (message.Tags.TryGetValue("emote-sets", out string emotesets))
        {
            // Collect api information for emote set ids
            var emotesetIds = emotesets.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var emoteData = await ConnectionOptions.GetEmoteSetAsync(emotesetIds).ConfigureAwait(false);

            if (UseBadges)
                Log.Verbose(string.Format("[Irc] {0} loaded emotes for [{1}] -> {2}", UserName, ChannelName, emoteData.Count));

            // Merge the response back into our lookup
            emoteUrls.Clear();
            // Only the first id for a repeated name is kept in emoteUrls; later ones are just
            // collected here for the error log.
            var duplicateEmotes = new HashSet<string>();
            foreach (var emote in emoteData)
            {
                // emoteUrls is cleared above, so this only catches names repeated within this one
                // response.
                if (emoteUrls.ContainsKey(emote.Name))
                    duplicateEmotes.Add(emote.Name);
                else
                    emoteUrls.Add(emote.Name, emote.Id);
            }

            if (duplicateEmotes.Count > 0)
                Log.Error(string.Format("[Irc] {0} -> [{1}{2}] duplicated: {3}", UserName, duplicateEmotes.Count, duplicateEmotes.Count > 1 ? " emotes" : string.Empty, string.Join(", ", duplicateEmotes)));

            // emote-sets is removed before the copy below, so badgeMap keeps only the remaining
            // state tags.
            message.Tags.Remove("emote-sets");
        }

        // The map is rebuilt from this message alone, so tags missing from it do not linger from
        // earlier states.
        badgeMap.Clear();
        foreach (var tag in message.Tags)
            badgeMap[tag.Key] = tag.Value;
    }
}
