/*
 * Handles parsed chat IRC messages and related API data for one channel. The current user's own
 * message tags are copied into a shared badge map, and a msg-id notice is raised as one of two
 * events depending on whether it carries a login parameter. User state is raised as a third event,
 * and the current charity event is fetched from the API. Two nested helpers wait a delay and then
 * pass subscribers a snapshot of a pending list before clearing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class ShieldModeService : ChatClientBase
{
    public static readonly string BadgeTagName = BadgeConstants.TagName;

    private static readonly List<string> TrackedTagNames = new List<string>()
    {
        TagKeys.Key1,
        TagKeys.Key2,
        TagKeys.Key3,
        TagKeys.Key4,
        TagKeys.Key5,
        TagKeys.Key6,
        TagKeys.Key7,
        TagKeys.Key8,
        TagKeys.Key9,
        TagKeys.Key10
    };

    public async Task<CharityData> GetCharityDataAsync()
    {
        var response = await apiClient.GetCurrentCharityEvent(channelInfo.BroadcasterId);
        // When the API returns no entries, this yields the type's default rather than throwing.
        return response.Data.FirstOrDefault();
    }

    private void CopyTags(IrcMessage ircMessage)
    {
        // Only the logged-in user's messages update badgeIds, and a later message overwrites
        // earlier values stored under the same key.
        if (ircMessage.UserId != currentUser.Id)
            return;
        // This keeps bot-badge out of badgeIds, but it also removes the tag from the message
        // itself.
        ircMessage.Tags.Remove("bot-badge");

        foreach (KeyValuePair<string, string> keyValuePair in ircMessage.Tags)
            badgeIds[keyValuePair.Key] = keyValuePair.Value;
    }

    // Private and internal Handlers
    private void DispatchEvents(IrcMessage ircMessage)
    {
        if (!ircMessage.Tags.ContainsKey("msg-id"))
        {
            // A message without msg-id is reported as a disconnection, not as a notice.
            Disconnected?.Invoke(this, EventArgs.Empty);
            return;
        }

        var message = ircMessage.Tags["msg-id"];

        // The presence of msg-param-login selects MessageReceived2; otherwise NoticeReceived2 is
        // raised.
        if (ircMessage.Tags.ContainsKey("msg-param-login"))
        {
            if (MessageReceived2 == null)
                return;
            // A login value that is not numeric, or is null, gives 0.
            int.TryParse(ircMessage.Tags["msg-param-login"], out var msgId);
            var nChannel = ircMessage.Channel;
            MessageReceived2.Invoke(this, new MessageEventArgs()
            {
                MessageId = message,
                Channel = nChannel,
                Value = msgId
            });
            return;
        }

        if (NoticeReceived2 == null)
            return;

        var reason = ircMessage.Channel;

        NoticeReceived2.Invoke(this, new NoticeEventArgs()
        {
            MessageId = message,
            Channel = reason
        });
    }

    private void RaiseUserEvent(IrcMessage ircMessage)
    {
        if (UserStateChanged2 == null)
            return;

        string nickName;
        if (!ircMessage.Tags.TryGetValue("display-name", out nickName))
            return;
        // Unlike display-name, badges is read without a presence check.
        var badges = ircMessage.Tags["badges"];

        UserStateChanged2.Invoke(this, new UserEventArgs()
        {
            DisplayName = nickName,
            Badges = badges,
            Channel = ircMessage.Channel
        });
    }

    private sealed class ChannelFilter
    {
        public string Username;

        internal bool IsMatch(string name)
        {
            // Only the input is lowercased, so Username must already be lowercase to match.
            return name.ToLower() == Username;
        }
    }

    private sealed class DelayedRequest
    {
        public int DelayMs;
        public ShieldModeService Parent;

        internal async Task RunDelayAsync()
        {
            await Task.Delay(DelayMs, Parent.connectCancellation.Token);
            // Handlers receive a copy, so the Clear below does not empty their list. If the token
            // cancels the delay, the awaited exception skips both the event and the clear.
            var viewers = new List<Subscription>(Parent.pendingViewers);
            Parent.ViewersUpdated?.Invoke(Parent, viewers);
            Parent.pendingViewers.Clear();
        }
    }

    private sealed partial class PollingRequest
    {
        public int DelayMs;
        public ShieldModeService Parent;

        internal async Task RunPollAsync()
        {
            // As in DelayedRequest, but cancellation here follows the ping token.
            await Task.Delay(DelayMs, Parent.pingCancellation.Token);
            var subscriptions = new List<Subscription>(Parent.pendingSubscriptions);
            Parent.SubscriptionsUpdated?.Invoke(Parent, subscriptions);
            Parent.pendingSubscriptions.Clear();
        }
    }
}
