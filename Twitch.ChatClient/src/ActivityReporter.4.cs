/*
 * Fills the shared Badges collection with the global badges, then merges each channel badge's
 * versions into the matching global entry. Two helper classes sit beside it: one compares a
 * lowercased id with a stored target, and one waits a set delay, passes a snapshot of the pending
 * messages to the viewers-list handler, then empties the queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using WebSocketSharp;
using Common;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Twitch.Common.Enums;
using Twitch.Common.Extensions;
using Twitch.ClientApi;
using Url = Twitch.Common.Url;
using System.Linq;
using Serilog;
public partial class ActivityReporter : TwitchChatClientBase 
{
    private async Task LoadBadgesAsync()
    {
        List<TwitchApiBadge> globalBadges = await this.Transport.GetGlobalBadgesAsync();
        // Clearing first makes a reload replace the earlier set instead of adding to it.
        this.Badges.Clear();
        foreach (TwitchApiBadge current in globalBadges)
        {
            this.Badges.Add(current.Id, current);
        }
        List<TwitchApiBadge> channelBadges = await this.Transport.GetChannelBadgesAsync(this.Channel.Id);
        foreach (TwitchApiBadge current2 in channelBadges)
        {
            TwitchApiBadge value;
            // Channel badges with no global entry of the same id are skipped, so only known badges
            // get channel versions.
            if (this.Badges.TryGetValue(current2.Id, out value))
            {
                foreach (TwitchApiBadgeVersion current3 in current2.Versions)
                {
                    TwitchApiBadgeVersion version = current3;
                    // A version with the same id replaces the global one in place (channel "1"
                    // overwrites global "1"), and new ids are appended.
                    int num = value.Versions.FindIndex((TwitchApiBadgeVersion existing) => existing.Id == version.Id);
                    if (num != -1)
                    {
                        value.Versions[num] = version;
                    }
                    else
                    {
                        value.Versions.Add(version);
                    }
                }
            }
        }
        Log.Debug(string.Format("{0}Retrieved {1} badges and their version.", this.Username, this.Badges.Count));
    }

    private sealed class BadgeIdMatcher
    {
        public string TargetId;

        internal bool Matches(string id)
        {
            // Only the incoming id is lowercased, so TargetId must already be lowercase for a
            // match.
            return id.ToLower() == this.TargetId;
        }
    }

    private sealed class RefreshScheduler
    {
        public int DelayMilliseconds;
        public ActivityReporter Owner;

        internal async Task RefreshAfterDelayAsync()
        {
            // If the token is cancelled, the delay throws, so the handler is not called and the
            // pending messages are not cleared.
            await Task.Delay(this.DelayMilliseconds, this.Owner.connectCancellation.Token);
            // The handler gets a copy, so the Clear below does not empty the list it was given.
            var pending = new List<ChatRequest>(this.Owner.pendingMessages);
            if (this.Owner.viewersListHandler != null)
            {
                this.Owner.viewersListHandler(this.Owner, pending);
            }
            this.Owner.pendingMessages.Clear();
        }
    }

    private sealed partial class StartupRunner
    {
        public int RunCount;
        public ActivityReporter Owner;
    }
}
