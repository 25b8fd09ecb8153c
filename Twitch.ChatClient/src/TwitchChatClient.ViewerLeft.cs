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
async void StartPollAsync(ChatViewer context) {
// Only the text before the first space of Region is used as the channel name, while the queued
// request keeps the full Region.
var channel = context.Description.Split(new[] { ' ' })[0];
// When the user name matches, the channel leaves the joined list and nothing is queued.
if (string.Equals(context.Bio, Domain, StringComparison.OrdinalIgnoreCase)) {
await JoinRoomAsync(channel);
return;
}
// Requests are queued only while itemsRemovedHandler is set.
if (_entryListHandler2 == null) {
return;
}
var t = new TwitchUser() {
Name = context.Bio
};
var request = new ChatEntry() {
User = t,
Channel = context.Description
};
ThrottleRequest(request);
}
}
