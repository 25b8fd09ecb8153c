/*
 * Joins and leaves chat channels by lowercased login, and skips the send when the joined state
 * already matches the request. It also processes user-state messages. For the current user, a
 * comma-separated tag value is resolved into emotes that refill the emoteCodes name-to-id map. The
 * message's remaining tags then replace the contents of badgeIds. UserStateReceived is raised for
 * every user-state message before the current-user check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class ShieldModeService : ChatClientBase
{
    protected async Task JoinChannel(string strLogin)
    {
            // Lowercasing first makes the joined check and the sent command case-insensitive, so
            // "Streamer" and "streamer" resolve to the same channel and a second call returns
            // early.
            strLogin = strLogin.ToLower();
            if (this.IsChannelJoined(strLogin))
            {
            	return;
            }
            Log.Debug("828c8cf3006ff5b9c557d1c34576ca8f94d940619a3cc0a12e00a85fee96a853" + this.ClientName + "3daf88fb0bed6c573383c1f466ab4f33ee9431794e208d900d67282765c4d303" + strLogin);
            await this.SendRawAsync("1d7fa8861a0a2d2d11fd6a8c7f8bc2a8d07ae6429b148bc475b506d0d4fb9d26" + strLogin);
    }

    protected async Task LeaveChannel(string strLogin)
    {
            // Mirrors JoinChannel: nothing is sent for a channel that IsChannelJoined does not
            // report, so repeated leaves do nothing.
            strLogin = strLogin.ToLower();
            if (!this.IsChannelJoined(strLogin))
            {
            	return;
            }
            Log.Debug("5e4913b9393627ba6dd35eabcc0fe910508e068efb6b6f721c40f8b251f2a899" + this.ClientName + "12c36aca83599efcc7e32b7e833ff29260e6c6c9814e9151cd2a38cd3638e347" + strLogin);
            await this.SendRawAsync("f6d9e8ecdfe220ced840e612670fb49a76d11fc2a6fdf7de980d52fda9dfd93f" + strLogin);
    }

    protected async void HandleUserState(IrcMessage message)
    {
            // Raised for any sender, not only the current user, and the record carries just the
            // sender's id and channel.
            if (this.UserStateReceived != null)
            {
            	this.UserStateReceived(this, new EmoteRecord
                {
                    UserId = message.UserId,
                    Channel = message.Channel
                });
            }
            if (message.UserId != this.CurrentUser.Id)
            {
            	return;
            }
            string text = "";
            if (message.Tags.TryGetValue("2b12dd698817175f7fc9c8f63a9e60388afafb5972cc6c6bb0c380e6db03e16d", out text))
            {
            	// RemoveEmptyEntries drops blanks, so a value of "1,,2" yields the two ids "1" and
            	// "2".
            	List<string> emoteSetIds = text.Split(new char[]
                {
                    ','
                }, StringSplitOptions.RemoveEmptyEntries).ToList();
            	List<TwitchApiEmote> apiEmotes;
            	try
            	{
            		apiEmotes = await this.Context.GetEmotesAsync(emoteSetIds).ConfigureAwait(false);
            	}
            	catch (Exception ex)
            	{
            		Serilog.Log.Error(ex, "Failed to load emotes for {ClientName}", this.ClientName);
            		// Returning here skips the rest of the method, so emoteCodes and badgeIds keep
            		// the values from the previous user-state message.
            		return;
            	}
            	if (this.BadgesEnabled)
            	{
            		Serilog.Log.Verbose(string.Format("34c47cbe353a25027893f27971f266f0cdd47ebf6659df7d569d5c170994955b 24cc97d88e67410aa8c6b37650e9c43ebf0f0c45f4f9c6a8fec73bad8efa0e88 5adb821e52fd84b6a1ad0ada74394fe6131c0ada148f987c283617c794a4b12a 9164ed331ac388e80fa28d5b4819d3553b358424dced7e516f554b5bf64fa1b7 555e66d59ded306e2eba20f821cdd280a9b4e29d3934117d88d8de56c6ee8785", this.ClientName, this.DisplayName, apiEmotes.Count));
            	}
            	// The map is rebuilt from scratch, and when two emotes share a name only the first
            	// one's id is kept (ids 10 then 11 for one name keep 10).
            	this.emoteCodes.Clear();
            	HashSet<string> hashSet = new HashSet<string>();
            	foreach (TwitchApiEmote apiEmote in apiEmotes)
            	{
            		if (!this.emoteCodes.ContainsKey(apiEmote.Name))
            		{
            			this.emoteCodes.Add(apiEmote.Name, apiEmote.Id);
            			hashSet.Add(apiEmote.Name);
            		}
            	}
            	if (hashSet.Count > 0)
            	{
            		Serilog.Log.Error(string.Format("effce2ecd2f43f30ce1042f72b5f3eed15dd66b46e9bc7412a9da02c27db3778 73da22f09b2893a24a3a4db91a3f5c9a820a32124a3d72058af09484e9ff05e8 4c092412fea7f67577e168b9d1d22eee7f0ce56d8f59edbc88a7ac496aaf4292", new object[]
                    {
                        this.ClientName,
                        hashSet.Count,
                        (hashSet.Count > 1) ? "488a598658175e7e61b89eb4d17bb154db2239fb267e91758b09d1aae6c9b29e" : string.Empty,
                        string.Join("a91cffa37a2ee200b1e6c8221a348c8fd6320fd67f5db31083f2dda8222e08c5", hashSet)
                    }));
            	}
            	// Removing this tag before the loop below keeps it out of badgeIds.
            	message.Tags.Remove("c15777bc42333dcd4a93ecb8f03525ca9a58b9c3e58dc71b60adea488736579e");
            }
            // Runs even when the emote tag is absent, and each tag is written by key, so badgeIds
            // ends up holding exactly the message's remaining tags.
            this.badgeIds.Clear();
            foreach (KeyValuePair<string, string> keyValuePair in message.Tags)
            {
            	this.badgeIds[keyValuePair.Key] = keyValuePair.Value;
            }
    }
}
