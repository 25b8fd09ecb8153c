/*
 * Loads the channel's chat badges into Badges, keyed by id, then merges in the user's subscriber
 * badge versions. Versions are merged only into a badge already loaded with the same id. The
 * nested DelayState and BadgeSyncer wait for a delay, pass a snapshot of one of the owner's queues
 * to a handler, then clear that queue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class IrcClient : TwitchChatClientBase
{
    private async Task GetChatBadges()
    {
        List<TwitchApiBadge> badges = await this.Options.GetChatBadges();
        // Clearing first keeps badge ids from earlier calls out of the rebuilt map.
        this.Badges.Clear();
        foreach (TwitchApiBadge badge in badges)
        {
            this.Badges.Add(badge.Id, badge);
        }

        List<TwitchApiBadge> subBadges = await this.Options.GetSubscriberBadges(this.User.Id);
        foreach (TwitchApiBadge subBadge in subBadges)
        {
            // Subscriber badges with no loaded badge of the same id are skipped.
            if (!this.Badges.TryGetValue(subBadge.Id, out TwitchApiBadge parent))
                continue;
            foreach (TwitchApiBadgeVersion version in subBadge.Versions)
            {
                BadgeVersionMatcher matcher = new BadgeVersionMatcher();
                matcher.ReferenceVersion = version;
                int index = parent.Versions.FindIndex(matcher.IsSameBadgeVersion);
                // A version the matcher pairs with an existing one replaces it in place; otherwise
                // it is appended.
                if (index != -1)
                    parent.Versions[index] = version;
                else
                    parent.Versions.Add(version);
            }
        }
        // The count is distinct badge ids, not versions.
        Serilog.Log.Debug(string.Format("Downloaded {1} badges for {0}.", this.UserName, this.Badges.Count));
    }

    private sealed class BadgeIdMatcher
    {
        public string ExpectedId;

        internal bool MatchesIgnoreCase(string id)
        {
            return id.ToLower() == this.ExpectedId;
        }
    }

    private sealed class DelayState
    {
        public int Delay;

        public IrcClient Owner;

        internal async Task RefreshAsync()
        {
            await Task.Delay(this.Delay, this.Owner.cancellationSource.Token);
            // Once the delay ends, the handler gets everything still queued, and the queue is
            // cleared only after it returns; cancelling the token makes Task.Delay throw, so
            // nothing is handed on.
            var items = this.Owner.messageQueue.ToList();
            this.Owner.itemsAddedHandler?.Invoke(this.Owner, items);
            this.Owner.messageQueue.Clear();
        }
    }

    private sealed class BadgeSyncer
    {
        public int Delay;

        public IrcClient Owner;

        internal async Task SyncAsync()
        {
            await Task.Delay(this.Delay, this.Owner.cancelSource.Token);
            var items = this.Owner.outgoingQueue.ToList();
            this.Owner.itemsRemovedHandler?.Invoke(this.Owner, items);
            this.Owner.outgoingQueue.Clear();
        }
    }
}
