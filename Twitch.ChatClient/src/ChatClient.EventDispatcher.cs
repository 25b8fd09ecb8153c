/*
 * Dispatches each incoming ChatViewer to a handler chosen by its ChannelName, then may log how
 * long the message took. Most handlers copy viewer fields into event arguments and raise an event,
 * and they return early when nobody is subscribed. TrackViewer keeps the shared joinedChannels
 * list up to date even when there are no subscribers, then queues a pending user for the viewers
 * update. Values not listed in the switch skip straight to the timing step.
 */
using System;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public partial class ShieldModeService : ChatConnectionBase
{
    /// <summary>
    /// Reads and writes the lastReceived field; the viewer.LastSeen checked in HandleMessage is the
    /// viewer's own value, not this property.
    /// </summary>
    private DateTime LastSeen
    {
        get { return lastReceived; }
        set { lastReceived = value; }
    }

    protected override void HandleMessage(ChatViewer viewer)
    {
        switch (viewer.ChannelName)
        {
            case "<unreadable-01>":
                LookUpValue(viewer);
                break;
            case "<unreadable-02>":
                RaiseMessageReceived(viewer);
                break;
            case "<unreadable-03>":
                ExecuteAsync(viewer);
                break;
            case "<unreadable-04>":
                ProcessAsync(viewer);
                break;
            case "<unreadable-05>":
                Disconnect();
                break;
            case "<unreadable-06>":
                CopyStoredSettings(viewer);
                break;
            case "<unreadable-07>":
                ParseStoredValues(viewer);
                break;
            case "<unreadable-08>":
                RaiseUserStateChanged(viewer);
                break;
            case "<unreadable-09>":
                TrackViewer(viewer);
                break;
            case "<unreadable-10>":
                RaiseChangeEvents(viewer);
                break;
            case "<unreadable-11>":
                RaisePageRemoved(viewer);
                break;
            case "<unreadable-12>":
                RaiseNoticeReceived(viewer);
                break;
            case "<unreadable-13>":
                ProcessQueueAsync(viewer);
                break;
            case "<unreadable-14>":
                ProcessViewer(viewer);
                break;
            case "<unreadable-15>":
                ProcessCommands(viewer);
                break;
            // This value matches but runs no handler, so only the timing log below applies to it.
            case "<unreadable-16>":
                break;
        }

        // The log is written only when the viewer's LastSeen is set, MessagesEnabled is true and
        // the metadata lookup below succeeds. Elapsed time is measured from CreatedAt, so a
        // message created 250 ms before GetCurrentTime() passes 250 to FormatMessage.
        if (viewer.LastSeen != default(DateTime) && MessagesEnabled)
        {
            TimeSpan elapsed = GetCurrentTime() - viewer.CreatedAt;
            string duration = FormatMessage("<unreadable>", elapsed.TotalMilliseconds);
            if (viewer.Metadata.TryGetValue("<unreadable>", out string value))
            {
                LogVerboseMessage(Log, ConcatStrings(new string[] { "<unreadable>", ServiceName, "<unreadable>", value, duration, "<unreadable>" }));
            }
        }
    }

    private void RaiseUserStateChanged(ChatViewer viewer)
    {
        if (UserStateChanged == null)
        {
            return;
        }

        // TryGetValue leaves messageId null when the key is absent, and the message is still
        // raised.
        viewer.Metadata.TryGetValue("<unreadable>", out string messageId);
        // IsSubscriber is true if the viewer is either a partner or a founder. IsAnonymous is true
        // when the viewer's Title matches BotLogin.
        var message = new ChatMessage
        {
            IsInternal = viewer.IsSubscriber,
            MessageId = messageId,
            UserId = viewer.Title,
            Username = viewer.Bio,
            Role = viewer.Role,
            IsSubscriber = viewer.IsPartner || viewer.IsFounder,
            DisplayName = viewer.Locale,
            Color = viewer.Color,
            Channel = viewer.Description,
            ColorHex = viewer.ColorHex,
            IsHighlighted = viewer.IsBanned,
            IsLive = viewer.IsLive,
            IsCustomReward = viewer.IsMuted,
            IsAnonymous = StringsAreEqual(viewer.Title, BotLogin),
            IsReply = viewer.IsVerified,
            Status = viewer.Status,
            Bits = viewer.Bits,
            IsFirstMessage = viewer.IsHidden,
            Emotes = viewer.Emotes,
            CheerEmotes = viewer.CheerEmotes,
            Badges = viewer.Badges,
            MonthsSubscribed = viewer.Points
        };
        var args = new UserStateEventArgs(message);
        UserStateChanged.Invoke(this, args);
    }

    private void RaiseMessageReceived(ChatViewer viewer)
    {
        if (MessageReceived == null)
        {
            return;
        }

        viewer.Metadata.TryGetValue("<unreadable>", out string messageId);
        var body = new MessageBody
        {
            MessageId = messageId,
            UserId = viewer.Title,
            Username = viewer.Bio,
            DisplayName = viewer.Locale,
            ColorHex = viewer.ColorHex,
            Emotes = viewer.Emotes,
            Badges = viewer.Badges
        };
        var args = new MessageEventArgs2(body);
        MessageReceived.Invoke(this, args);
    }

    private void RaiseNoticeReceived(ChatViewer viewer)
    {
        if (NoticeReceived == null)
        {
            return;
        }

        // Both values use the indexer rather than TryGetValue, so a missing key is not turned into
        // null here. The count comes from ParseInt.
        int count = ParseInt(viewer.Metadata["<unreadable>"]);
        string message = viewer.Metadata["<unreadable>"];
        var args = new NoticeEventArgs
        {
            UserId = viewer.Title,
            Username = viewer.Bio,
            DisplayName = viewer.Locale,
            Count = count,
            Message = message
        };
        NoticeReceived.Invoke(this, args);
    }

    private void TrackViewer(ChatViewer viewer)
    {
        // The join check passes StringComparison.OrdinalIgnoreCase explicitly, but the role check
        // below goes through StringsEqualOrdinal.
        if (StringsEqualWithComparison(viewer.Bio, ChannelOwnerLogin, StringComparison.OrdinalIgnoreCase))
        {
            // IsChannelJoined guards the Add, so a channel appears in joinedChannels at most once.
            if (!IsChannelJoined(viewer.Description))
            {
                joinedChannels.Add(viewer.Description);
            }
        }

        // The join tracking above runs before this check, so channels are recorded even when
        // nobody handles ViewersUpdated.
        if (ViewersUpdated == null)
        {
            return;
        }

        ViewerRole role = ViewerRole.Chatter;
        if (StringsEqualOrdinal(ChannelOwnerLogin, viewer.Bio))
        {
            role = ViewerRole.Broadcaster;
        }

        TwitchUser user = CreateTwitchUser();
        SetUserName(user, viewer.Bio);
        SetUserRole(user, role);
        var item = new PendingItem
        {
            User = user,
            Channel = viewer.Description
        };
        // The user is queued for later processing and no event is raised directly here.
        EnqueuePending(item);
    }
}
