using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchChatClient : TwitchChatClientBase {

/// <summary>
/// async void: an exception thrown after the first await is not observed by the caller and is
/// raised on the synchronization context.
/// </summary>
async void Poll(ViewerProfile context) {
// Only the text before the first space of Region is used as the channel name, while the queued
// request keeps the full Region.
var channel = context.Region.Split(new[] { ' ' })[0];
// When the user name matches, the room is joined and nothing is queued.
if (string.Equals(context._fDacn4N88h4ARG2mNXKtbQeOG4A, _nTWNGDffxM028tiCYvEgxQ71wdH, StringComparison.OrdinalIgnoreCase)) {
await JoinRoomAsync(channel);
return;
}
// Requests are queued only while itemsRemovedHandler is set.
if (itemsRemovedHandler == null) {
return;
}
var t = new TwitchUser() {
Name = context._fDacn4N88h4ARG2mNXKtbQeOG4A
};
var request = new _DtMECOS4RKisTpmnyodFrmdChSg() {
User = t,
Channel = context.Region
};
ThrottleRequest(request);
}

async void RefreshEmotes(ViewerProfile Emotes) {
if (dq != null) {
var notice = new PlainNotice() {
UserId = Emotes.Language,
UserName = Emotes._fDacn4N88h4ARG2mNXKtbQeOG4A
};
dq.Invoke(this, notice);
}
// Emote sets are loaded only when the user id matches the current user.
if (Emotes.Language != _j9m5PjYbxSasSLJbPRnl6UWfaNE.Id) {
return;
}
if (Emotes.Metadata.TryGetValue(Module.r<string>(1515558899), out var emoteList)) {
var emotes = await Options._LHmcY57y8MktBOCg9HF4GjBuUJF(emoteList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList()).ConfigureAwait(false);
if (_jv6SoGnIYhtmOUMULN88tueU6db) {
Log.Verbose(string.Format(Module.p<string>(1945053406), UserName, _nTWNGDffxM028tiCYvEgxQ71wdH, emotes.Count));
}
// emoteIndex is cleared first, so every listed emote counts as new and is logged; a repeated name
// is logged once.
emoteIndex.Clear();
var newEmotes = new HashSet<string>();
foreach (var em in emotes) {
if (emoteIndex.ContainsKey(em.Name)) continue;
newEmotes.Add(em.Name);
emoteIndex.Add(em.Name, em.Id);
}
if (newEmotes.Count > 0) {
Log.Error(string.Format(Module.s<string>(-1875242424), UserName,
newEmotes.Count, newEmotes.Count > 1 ? Module.q<string>(-544213984) : string.Empty, string.Join(Module.r<string>(-734783421), newEmotes)));
}
// The emote list tag is removed before the tags are copied, so emoteSets never holds it.
Emotes.Metadata.Remove(Module.r<string>(1515558899));
}
emoteSets.Clear();
foreach (var pair in Emotes.Metadata) {
emoteSets[pair.Key] = pair.Value;
}
}

async Task<bool> CheckExistsAsync(string channelName, string userName) {
return await Options._sy1yQ6WcvLptjuTPDX2BXIFAp7I(channelName, userName).ConfigureAwait(false);
}
}
