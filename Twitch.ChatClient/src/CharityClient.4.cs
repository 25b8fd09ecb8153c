/*
 * Routes each parsed IRC message to one handler by its command string, then may log a receive
 * latency. Most handlers copy message fields and tags into an event-data object and invoke a
 * subscribed handler, returning early when none is attached. HandleViewerJoin also records the
 * joining user's id in ActiveSubscriptions before it checks for a handler, so that bookkeeping
 * happens even with no subscriber.
 */
using System;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public partial class CharityClient : IrcClientBase
{
    #region Properties

    /// <summary>
    /// Plain wrapper over lastActivityTime with no validation on set.
    /// </summary>
    private DateTime LastActivity
    {
        get { return lastActivityTime; }
        set { lastActivityTime = value; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    ///     Parse a received IRC message.
    /// </summary>
    /// <param name="message">The IRC message.</param>
    protected override void HandleParsedMessage(IrcMessage message)
    {
        // A command with no matching case, and "command-10", does nothing in the switch, but still
        // reaches the latency check below.
        switch (message.Command)
        {
            case "command-01":
                CloseSocket();
                break;
            case "command-02":
                HandleSystemMessage(message);
                break;
            case "command-03":
                RaiseUserState(message);
                break;
            case "command-04":
                ReportFailure(message);
                break;
            case "command-05":
                RaiseEvents(message);
                break;
            case "command-06":
                RunDelayedAsync(message);
                break;
            case "command-07":
                HandleViewerJoin(message);
                break;
            case "command-08":
                HandleStateMessage(message);
                break;
            case "command-09":
                StartPolling(message);
                break;
            case "command-10":
                break;
            case "command-11":
                RaiseChatMessage(message);
                break;
            case "command-12":
                RaiseNotification(message);
                break;
            case "command-13":
                RaiseChannelNotice(message);
                break;
            case "command-14":
                DispatchCommand(message);
                break;
            case "command-15":
                CopyHeaders(message);
                break;
            case "command-16":
                MarkStopped(message);
                break;
        }

        // Runs after dispatch for every command, only when Timestamp is set and UseBadges is true.
        // For example, a message with ReceivedAt 250 ms before now gives a latency of "250". A
        // line is logged only if tag "tag-01" is present.
        if (message.Timestamp != default(DateTime) && UseBadges)
        {
            var now = DateTime.Now;
            var elapsed = now - message.ReceivedAt;
            var latency = string.Format("{0}", elapsed.TotalMilliseconds);
            if (message.Tags.TryGetValue("tag-01", out var tagValue))
                Logger.Debug("text-01" + UserName + "text-02" + tagValue + latency + "text-03");
        }
    }

    private void RaiseUserState(IrcMessage message)
    {
        if (userStateHandler == null)
            return;

        // If "tag-02" is missing, TryGetValue leaves tagValue at its default and the event is
        // still raised.
        message.Tags.TryGetValue("tag-02", out var tagValue);
        var state = new UserStateInfo
        {
            RawLine = message.RawLine,
            TagValue = tagValue,
            Channel = message.Channel,
            UserName = message.UserName,
            Role = message.Role,
            IsModerator = message.IsModerator || message.IsBroadcaster,
            DisplayName = message.DisplayName,
            IsSubscriber = message.IsSubscriber,
            UserId = message.UserId,
            Color = message.Color,
            IsTurbo = message.IsTurbo,
            IsVip = message.IsVip,
            Badges = message.Badges,
            IsDefaultChannel = message.Channel == ApiBaseAddress,
            BadgeInfo = message.BadgeInfo,
            Bits = message.Bits,
            EmoteSets = message.EmoteSets,
            Emotes = message.Emotes,
            RoomId = message.RoomId,
            MessageId = message.MessageId,
            SentAt = message.SentAt,
            IsFirstMessage = message.IsFirstMessage,
            Text = message.Text
        };
        userStateHandler.Invoke(this, new UserStateEventArgs(state));
    }

    private void RaiseChannelNotice(IrcMessage message)
    {
        if (noticeHandler == null)
            return;

        // A missing "tag-03" leaves NoticeId at its default and the notice is still raised.
        message.Tags.TryGetValue("tag-03", out var noticeId);
        var info = new ChannelNoticeInfo
        {
            NoticeId = noticeId,
            Channel = message.Channel,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Color = message.Color,
            RoomId = message.RoomId,
            SentAt = message.SentAt
        };
        noticeHandler.Invoke(this, new MessageEventArgs2(info));
    }

    private void RaiseChatMessage(IrcMessage message)
    {
        if (messageHandler == null)
            return;

        // Unlike the other handlers, this reads "tag-04" and "tag-05" with the indexer, not
        // TryGetValue, so both tags are expected to be present. Convert.ToInt32 throws if the
        // "tag-04" value is not an integer.
        var amount = Convert.ToInt32(message.Tags["tag-04"]);
        var detail = message.Tags["tag-05"];
        var args = new ChatMessageEventArgs
        {
            Channel = message.Channel,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Amount = amount,
            Detail = detail,
            Text = message.Text
        };
        messageHandler.Invoke(this, args);
    }

    private void HandleViewerJoin(IrcMessage message)
    {
        // Case-insensitive match. For example, user "Foo" joining channel "foo" is tracked here.
        if (string.Equals(message.UserName, Channel, StringComparison.OrdinalIgnoreCase))
        {
            // The IsSubscribed check keeps the same user id from being added twice.
            if (!IsSubscribed(message.UserId))
                ActiveSubscriptions.Add(message.UserId);
        }

        if (viewerListHandler == null)
            return;

        var role = ViewerRole.Viewer;
        // This comparison is ordinal and case-sensitive, unlike the one above. So in the
        // "Foo"/"foo" example the id is tracked, but the role stays Viewer.
        if (string.Equals(Channel, message.UserName))
            role = ViewerRole.Broadcaster;

        // DisplayName is filled from the login user name, not from message.DisplayName.
        var item = new CacheItem
        {
            User = new TwitchUser
            {
                DisplayName = message.UserName,
                Role = role
            },
            UserId = message.UserId
        };
        AddViewer(item);
    }

    #endregion
}
