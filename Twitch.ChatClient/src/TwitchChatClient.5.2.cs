/*
 * Sends lowercased channel commands unless the name is already queued, and processes viewer
 * profiles. Each profile first raises ProfileUpdated. When its Motto matches the channel id, its
 * comma-separated emote set ids are resolved through Credentials into the emoteCodes name-to-id
 * map, and its attributes then replace the settings dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;

public partial class TwitchChatClient : IrcClientBase
{
    public async Task SendChannelCommandAsync(string name)
    {
        // Lowercasing first keeps the queue check and the sent line on the same form, so "Foo" and
        // "foo" count as one name.
        name = name.ToLower();
        if (!IsQueued(name))
        {
            Logger.Debug(Module.ResolveKeyed<string>(253105777) + Nickname + Module.o<string>(995382405) + name);
            await HandleServerLineAsync(Module.o<string>(-37338156) + name);
        }
    }

    public async Task SendAlternateChannelCommandAsync(string name)
    {
        name = name.ToLower();
        if (!IsQueued(name))
        {
            Logger.Debug(Module.ResolveKeyed<string>(253105777) + Nickname + Module.s<string>(-144045881) + name);
            await HandleServerLineAsync(Module.Resolve<string>(-1625700108) + name);
        }
    }

    private async void HandleViewerProfile(ViewerProfile profile)
    {
        if (ProfileUpdated != null)
        {
            var payload = new EmptyPayload { Motto = profile.Motto, Bio = profile.Bio };
            ProfileUpdated.Invoke(this, payload);
        }

        // Profiles for other channels stop here, after the event has been raised, and leave emotes
        // and settings untouched.
        if (profile.Motto != Channel.Id)
            return;

        if (profile.Attributes.TryGetValue(Module.s<string>(-170058000), out string emoteSets))
        {
            // Empty entries are dropped, so "1,,2" yields the ids "1" and "2".
            var emoteSetIds = emoteSets.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var emotes = await Credentials.GetEmotesAsync(emoteSetIds).ConfigureAwait(false);

            if (IsBadgeTrackingEnabled)
                Log.Verbose(string.Format(Module.s<string>(-1108861655), Nickname, ChannelName, emotes.Count));

            emoteCodes.Clear();
            var duplicates = new HashSet<string>();
            // The first id seen for a name wins. For example, A=1, B=2, A=3 gives the map {A:1,
            // B:2} and the duplicates {A}.
            foreach (var emote in emotes)
            {
                if (!emoteCodes.ContainsKey(emote.Name))
                    emoteCodes.Add(emote.Name, emote.Id);
                else
                    duplicates.Add(emote.Name);
            }

            if (duplicates.Count > 0)
            {
                Log.Error(string.Format(Module.o<string>(715422550), new object[]
                {
                    Nickname,
                    duplicates.Count,
                    duplicates.Count > 1 ? Module.o<string>(1207677706) : string.Empty,
                    string.Join(Module.s<string>(1510684096), duplicates)
                }));
            }

            profile.Attributes.Remove(Module.o<string>(1661024252));
        }

        // Settings are rebuilt from scratch for every matching profile, so keys the profile lacks
        // are lost.
        settings.Clear();
        foreach (var attribute in profile.Attributes)
            settings[attribute.Key] = attribute.Value;
    }
}
