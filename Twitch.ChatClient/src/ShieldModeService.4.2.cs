/*
 * Turns parsed IRC messages into typed chat events for the handlers attached to this client. Most
 * handlers build event arguments from the message's tags and raise their event at once, and many
 * return early when nothing is subscribed. CreateChannel and JoinChannel instead gather user
 * states and a notice into a ChannelSession found in channelSessions by a tag value. The session
 * later calls back OnSessionCompleted or OnSessionExpired, which raise the gathered events, close
 * the session and remove its entry. Viewer updates are queued in pendingViewers and handed to a
 * delayed request whose timing depends on LastFlushTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public partial class ShieldModeService : ChatClientBase
{
    /// <summary>
    /// Reads and writes the lastConnectAttempt field, so the flush throttle in FlushPendingViewers
    /// shares that timestamp with anything else that uses the field.
    /// </summary>
    private DateTime LastFlushTime
    {
        get { return lastConnectAttempt; }
        set { lastConnectAttempt = value; }
    }

    private void OnMessageReceived(IrcMessage message)
    {
        if (MessageReceived == null)
        {
            return;
        }

        int amount = ParseInt(GetDictionaryValue(message.Tags, Module.r<string>(-1040191714)));
        string id = message.Tags[Module.o<string>(1357760415)];

        var args = new ChatMessageEventArgs
        {
            Channel = message.Channel,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Amount = amount,
            Id = id,
            Text = message.Text
        };

        MessageReceived(this, args);
    }

    private void ProcessViewerUpdate(IrcMessage message)
    {
        // When the update is about this client's own user name, the channel is recorded as joined
        // before the subscriber check, so tracking still happens when nobody listens to
        // ViewersUpdated.
        if (EqualsWithComparison(message.UserName, UserName, StringComparison.OrdinalIgnoreCase))
        {
            if (!IsChannelJoined(message.ChannelName))
            {
                JoinedChannels.Add(message.ChannelName);
            }
        }

        if (ViewersUpdated == null)
        {
            return;
        }

        // Only the client's own user gets Broadcaster; every other user is marked Viewer.
        ViewerRole role = ViewerRole.Viewer;
        if (StringEquals(UserName, message.UserName))
        {
            role = ViewerRole.Broadcaster;
        }

        TwitchUser user = CreateUser();
        SetUserName(user, message.UserName);
        SetViewerRole(user, role);

        var subscription = new Subscription
        {
            User = user,
            Channel = message.ChannelName
        };

        FlushPendingViewers(subscription);
    }

    /// <summary>
    /// Each call cancels the previous cancellation source and replaces it with a new one, queues
    /// the subscription, and schedules the delayed request.
    /// </summary>
    private void FlushPendingViewers(Subscription subscription)
    {
        var request = new DelayedRequest();
        request.Parent = this;

        CancelSource(connectCancellation);
        connectCancellation = CreateCancellationSource();
        // The 50 ms wait is shortened by the time since the last flush. Example: a flush 20 ms ago
        // leaves 50 - 20 = 30 ms, while 50 ms or more leaves the full 50 ms.
        request.DelayMs = 50;
        DateTime now = GetCurrentTime();

        TimeSpan elapsed = now.Subtract(LastFlushTime);
        if (elapsed.TotalMilliseconds < request.DelayMs)
        {
            request.DelayMs -= (int)elapsed.TotalMilliseconds;
        }

        pendingViewers.Add(subscription);
        RunTask(request.RunDelayAsync);
        // The timestamp is stored after the request is scheduled, so the next call measures its
        // gap from this call.
        LastFlushTime = now;
    }

    private void OnSessionCompleted(ChannelSession session)
    {
        // The notice is flushed before it is raised, and it is raised ahead of any user states.
        if (session.Notice != null)
        {
            session.FlushNotice();
            NoticeReceived?.Invoke(this, session.Notice);
        }

        // Copies the states into an array first, so the loop iterates over a snapshot of the
        // collection as it stood when the copy was made.
        UserStateEventArgs[] states = session.UserStates.ToArray();
        for (int i = 0; i < states.Length; i++)
        {
            UserStateEventArgs state = states[i];
            if (state != null)
            {
                // Each stored state is marked active and takes the session's state value before it
                // is raised; null entries are skipped.
                state.IsActive = true;
                state.State = session.State;
                UserStateChanged?.Invoke(this, state);
            }
        }

        // Closing and then removing the entry means a later message with the same key starts a new
        // session.
        session.Close();
        channelSessions.Remove(session.Key);
    }

    private void OnSessionExpired(ChannelSession session)
    {
        // On expiry only the first stored state is reported, marked inactive with state 1; any
        // further states are dropped along with the session.
        UserStateEventArgs state = session.UserStates.FirstOrDefault();
        if (state != null)
        {
            state.IsActive = false;
            state.State = 1;
            UserStateChanged?.Invoke(this, state);
        }

        session.Close();
        channelSessions.Remove(session.Key);
    }

    private void CreateChannel(IrcMessage message)
    {
        string badges = message.Tags[Module.p<string>(-16916860)];
        string userId = message.Tags[Module.o<string>(-1984915632)];
        string login = message.Tags[Module.p<string>(32027796)];
        string tier = message.Tags[Module.r<string>(1476623670)];
        int count = ParseInt(GetDictionaryValue(message.Tags, Module.r<string>(-1580466364)));
        int streakCount = ParseInt(GetDictionaryValue(message.Tags, Module.s<string>(-45123381)));
        int totalCount = ParseInt(GetDictionaryValue(message.Tags, Module.o<string>(965944108)));
        string key = message.Tags[Module.q<string>(-1950807988)];
        // A message counts as the client's own channel when its channel string is identical to
        // BadgeTagName.
        bool isOwnChannel = AreStringsIdentical(message.Channel, BadgeTagName);
        bool isActive = false;
        int state = 1;

        ChannelSession session;
        // Messages that carry the same key share one session, so their user states are later
        // reported together when that session completes.
        if (!channelSessions.TryGetValue(key, out session))
        {
            session = new ChannelSession(key, OnSessionCompleted, OnSessionExpired);
            channelSessions[key] = session;
        }

        // The state starts inactive with state 1; OnSessionCompleted overwrites both values when
        // it raises the state.
        var args = new UserStateEventArgs
        {
            Channel = message.Channel,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Tier = ToSubscriptionTier(tier),
            IsOwnChannel = isOwnChannel,
            Count = count,
            TotalCount = totalCount,
            StreakCount = streakCount,
            IsActive = isActive,
            State = state,
            UserId = userId,
            Login = login,
            Badges = badges,
            Id = message.Id
        };
        session.AddUserState(args);
    }

    private void JoinChannel(IrcMessage message)
    {
        bool isOwnChannel = AreStringsIdentical(message.Channel, BadgeTagName);
        string key = message.Tags[Module.r<string>(-113512637)];
        int amount = ParseInt(GetDictionaryValue(message.Tags, Module.o<string>(1992907999)));
        int count = ParseInt(GetDictionaryValue(message.Tags, Module.r<string>(-1580466364)));
        string tier = message.Tags[Module.s<string>(-1696994224)];

        ChannelSession session;
        // Uses the same lookup-or-create step as CreateChannel, so a notice and the user states
        // with a matching key end up in the same session.
        if (!channelSessions.TryGetValue(key, out session))
        {
            session = new ChannelSession(key, OnSessionCompleted, OnSessionExpired);
            channelSessions[key] = session;
        }

        var notice = new NoticeEventArgs2
        {
            Channel = message.Channel,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            IsOwnChannel = isOwnChannel,
            Amount = amount,
            Count = count,
            Tier = ToSubscriptionTier(tier)
        };
        // The notice is only stored here; OnSessionCompleted raises it when the session completes.
        session.SetNotice(notice);
    }

    private void OnSubscriptionReceived(IrcMessage message)
    {
        if (SubscriptionReceived == null)
        {
            return;
        }

        int amount = ParseInt(GetDictionaryValue(message.Tags, Module.s<string>(253752213)));
        bool isFlagged = AreStringsIdentical(message.Tags[Module.p<string>(-626697988)], Module.q<string>(1441547759));
        // The count is 0 when the checked tag is absent; otherwise it is parsed from the tag
        // value.
        int count = message.Tags.ContainsKey(Module.q<string>(-591849039))
            ? ParseInt(message.Tags[Module.o<string>(1637997886)])
            : 0;
        string tier = message.Tags[Module.p<string>(279049965)];

        var args = new SubscriptionEventArgs
        {
            Channel = message.Channel,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Role = message.Role,
            Tier = ToSubscriptionTier(tier),
            Amount = amount,
            IsFlagged = isFlagged,
            Count = count,
            IsModerator = message.IsModerator,
            IsSubscriber = message.IsSubscriber,
            Id = message.Id,
            Color = message.Color ?? string.Empty
        };

        SubscriptionReceived(this, args);
    }

    private void OnRoomStateUpdated(IrcMessage message)
    {
        if (RoomStateChanged == null)
        {
            return;
        }

        string tier;
        // No event is raised when the tier tag is missing.
        if (!message.Tags.TryGetValue(Module.o<string>(1077522944), out tier))
        {
            return;
        }

        var args = new RoomStateEventArgs
        {
            Channel = message.Channel,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Role = message.Role,
            Tier = ToSubscriptionTier(tier),
            IsModerator = message.IsModerator,
            IsSubscriber = message.IsSubscriber,
            Id = message.Id,
            Color = message.Color ?? string.Empty
        };

        RoomStateChanged(this, args);
    }

    private void OnClearChatReceived(IrcMessage message)
    {
        string duration;
        // A missing duration tag falls back to a default string, so Duration is always set.
        if (!message.Tags.TryGetValue(Module.q<string>(-489050380), out duration))
        {
            duration = Module.p<string>(-544357265);
        }

        string targetUserName;
        // The return value is ignored, so TargetUserName is null when the tag is absent.
        message.Tags.TryGetValue(Module.q<string>(917471213), out targetUserName);

        if (ClearChatReceived == null)
        {
            return;
        }

        var args = new ClearChatEventArgs
        {
            TargetUserName = targetUserName,
            Channel = message.Channel,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Role = message.Role,
            IsPrivileged = message.IsBroadcaster || message.IsAdmin,
            IsModerator = message.IsModerator,
            IsSubscriber = message.IsSubscriber,
            Id = message.Id,
            Color = message.Color ?? string.Empty,
            IsVip = message.IsVip,
            Duration = duration
        };

        ClearChatReceived(this, args);
    }
}
