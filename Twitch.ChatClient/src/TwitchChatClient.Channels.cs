using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models.Api;

public partial class TwitchChatClient : TwitchChatClientBase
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

        Logger.Debug("[Irc] " + Username + " joining -> " + channel);
        await SendLoggedAsync("JOIN #" + channel);
    }

    /// <summary>
    ///     Leave a chat channel if it is joined
    /// </summary>
    public async Task PartChannelAsync(string channel)
    {
        channel = channel.ToLower();
        if (!IsInChannel(channel))
            return;

        Logger.Debug("[Irc] " + Username + " leaving -> " + channel);
        await SendLoggedAsync("PART #" + channel);
    }

    private async void NoOp()
    {
    }

    /// <summary>
    ///     Handle message processing for user state messages
    /// </summary>
    public async void HandleUserState(ChatViewer message)
    {
        if (_reconnected != null)
            _reconnected(this, new PlainNotice { UserId = message.UserId, Channel = message.Description });

        // The event above fires for every user state, but emotes and tags are only loaded for the
        // signed-in user.
        if (message.UserId != User.Id)
            return;

        if (message.Metadata.TryGetValue("emote-sets", out string emotesets))
        {
            // Collect api information for emote set ids
            var emotesetIds = emotesets.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            List<TwitchApiEmote> emoteData;
            try
            {
                emoteData = await SessionState.GetEmoteSetAsync(emotesetIds).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[Irc] " + Username + " failed to load emotes");
                return;
            }

            if (IsVerbose)
                Log.Verbose(string.Format("[Irc] {0} loaded emotes for [{1}] -> {2}", Username, channelName, emoteData.Count));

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
                Log.Error(string.Format("[Irc] {0} -> [{1}{2}] duplicated: {3}", Username, duplicateEmotes.Count, duplicateEmotes.Count > 1 ? " emotes" : string.Empty, string.Join(", ", duplicateEmotes)));

            // emote-sets is removed before the copy below, so emoteSets keeps only the remaining
            // state tags.
            message.Metadata.Remove("emote-sets");
        }

        // The map is rebuilt from this message alone, so tags missing from it do not linger from
        // earlier states.
        emoteSets.Clear();
        foreach (var tag in message.Metadata)
            emoteSets[tag.Key] = tag.Value;
    }
}
