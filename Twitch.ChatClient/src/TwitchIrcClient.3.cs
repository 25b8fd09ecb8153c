/*
 * Routes each parsed IRC line to a handler chosen by its command text, which is read from
 * message.Nickname, then may log how long the line took. The command is narrowed by its length and
 * one character before an exact comparison with a resolved string, so at most one handler runs per
 * message. The Raise methods copy ViewerProfile fields into event-argument objects and invoke dh,
 * di or dj only when that field is non-null. HandleJoin records the client's own joins in
 * pendingOperations and passes join notices to QueueJoin. QueueJoin schedules each one with a
 * delay shortened by the time since the previous call, tracked through LastSendTime.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public partial class TwitchIrcClient : IrcClientBase
{
    /// <summary>
    /// A null command skips the dispatch entirely but still reaches the timing log below.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void HandleMessage(ViewerProfile message)
    {
        char ch;
        string elapsedText, tag;
        string command = message.Nickname;
        if (command != null)
        {
            // Switching on length first means each case needs at most one character check before
            // the full comparison. For example, a 4-character command starting with 'J' is
            // compared only with the join string.
            switch (GetTextLength(command))
            {
                case 3:
                    ch = GetCharAt(command, 1);
                    if (ch == '6')
                    {
                        if (IsEqualText(command, Module.ResolveKeyed<string>(1924243370)))
                            StartAsync(message);
                    }
                    else if (ch == '7')
                    {
                        if (IsEqualText(command, Module.ResolveKeyed<string>(1112542080)))
                            Shutdown(message);
                    }
                    break;
                case 4:
                    ch = GetCharAt(command, 0);
                    // Characters above 'J' split into 'P' and 'R'. Any other first character, such
                    // as 'K' or 'A', matches no handler.
                    if (ch > 'J')
                    {
                        if (ch == 'P')
                        {
                            if (IsEqualText(command, Module.Resolve<string>(1097745521)))
                                RunLoop(message);
                        }
                        else if (ch == 'R')
                        {
                            if (IsEqualText(command, Module.ResolveOffset<string>(909172918)))
                                RaiseRaid(message);
                        }
                    }
                    else if (ch == 'J')
                    {
                        if (IsEqualText(command, Module.ResolveKeyed<string>(-1236154709)))
                            HandleJoin(message);
                    }
                    break;
                case 6:
                    if (IsEqualText(command, Module.ResolveOffset<string>(-924431136)))
                        SendFormattedMessage(message);
                    break;
                case 7:
                    ch = GetCharAt(command, 0);
                    if (ch == 'P')
                    {
                        if (IsEqualText(command, Module.Resolve<string>(-1094690272)))
                            RaiseMessageReceived(message);
                    }
                    else if (ch == 'W')
                    {
                        if (IsEqualText(command, Module.ResolveValue<string>(-1070909744)))
                            RaiseWhisper(message);
                    }
                    break;
                case 8:
                    if (IsEqualText(command, Module.ResolveOffset<string>(1971996068)))
                        RaiseProgress(message);
                    break;
                case 9:
                    // For 9-character commands the second character chooses among four candidates.
                    // The 'E' branch calls Disconnect, which takes no message.
                    ch = GetCharAt(command, 1);
                    if (ch > 'L')
                    {
                        if (ch == 'O')
                        {
                            if (IsEqualText(command, Module.ResolveValue<string>(1042741627)))
                                ParseFields(message);
                        }
                        else if (ch == 'S')
                        {
                            if (IsEqualText(command, Module.ResolveKeyed<string>(-865551769)))
                                CopyValues(message);
                        }
                    }
                    else if (ch == 'E')
                    {
                        if (IsEqualText(command, Module.ResolveText<string>(229583615)))
                            Disconnect();
                    }
                    else if (ch == 'L')
                    {
                        if (IsEqualText(command, Module.ResolveValue<string>(878656575)))
                            RaiseEvents(message);
                    }
                    break;
                case 10:
                    if (IsEqualText(command, Module.ResolveKeyed<string>(1435410007)))
                        DispatchMessage(message);
                    break;
                case 15:
                    if (IsEqualText(command, Module.ResolveKeyed<string>(1687782524)))
                        DispatchAsync(message);
                    break;
            }
        }

        // Timing is logged only when UpdatedAt was set and badge tracking is on. The elapsed time
        // is measured from ReceivedAt, not from UpdatedAt.
        if (message.UpdatedAt != default(DateTime) && IsBadgeTrackingEnabled)
        {
            DateTime now = GetCurrentTime();
            TimeSpan elapsed = now - message.ReceivedAt;
            elapsedText = FormatText(Module.ResolveOffset<string>(-1598864427), elapsed.TotalMilliseconds);
            // Nothing is logged when this attribute is absent, even though the elapsed text was
            // already formatted.
            if (message.Attributes.TryGetValue(Module.Resolve<string>(740532905), out tag))
            {
                LogVerbose(IrcClientBase.Logger, ConcatStrings(new string[]
                {
                    Module.ResolveOffset<string>(-874757626),
                    Nickname,
                    Module.ResolveText<string>(-439639020),
                    tag,
                    elapsedText,
                    Module.ResolveOffset<string>(-1887907266)
                }));
            }
        }
    }

    /// <summary>
    /// Returns null for a missing key, because TryGetValue leaves the out value at its default.
    /// </summary>
    private string GetAttribute(Dictionary<string, string> attributes, string key)
    {
        string value;
        attributes.TryGetValue(key, out value);
        return value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseMessageReceived(ViewerProfile message)
    {
        // No event arguments are built when dh is null.
        if (dh == null)
            return;

        string messageId;
        // messageId stays null when the attribute is missing, because the lookup result is not
        // checked.
        message.Attributes.TryGetValue(Module.Resolve<string>(293415999), out messageId);
        // IsSubscriber is true for either a subscriber or a founder. IsAnonymous is true when the
        // user ID field matches ClientName.
        ChatMessage3 chatMessage = new ChatMessage3
        {
            IsInternal = message.IsOnline,
            MessageId = messageId,
            UserId = message.Motto,
            Username = message.Bio,
            Role = message.Role,
            IsSubscriber = message.IsSubscriber || message.IsFounder,
            DisplayName = message.DisplayName,
            Color = message.Website,
            Channel = message.Language,
            Message = message.Color,
            IsHighlighted = message.IsMuted,
            IsMe = message.IsBanned,
            IsCustomReward = message.IsFollower,
            IsAnonymous = IsEqualText(message.Motto, ClientName),
            IsReply = message.IsVerified,
            ParentMessage = message.Title,
            Bits = message.ReputationScore,
            IsFirstMessage = message.IsHidden,
            Emotes = message.Emotes,
            CheerEmotes = message.CheerEmotes,
            Badges = message.Badges,
            MonthsSubscribed = message.Points,
            IsTest = message.IsPinned
        };
        // The sender passed is this client instance, and the arguments wrap the ChatMessage3 built
        // above.
        dh.Invoke(this, new MessageReceivedEventArgs(chatMessage));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseWhisper(ViewerProfile message)
    {
        if (di == null)
            return;

        string messageId;
        // As in RaiseMessageReceived, a missing attribute leaves MessageId null rather than
        // failing.
        message.Attributes.TryGetValue(Module.ResolveOffset<string>(-246998438), out messageId);
        ChatMessage chatMessage = new ChatMessage
        {
            MessageId = messageId,
            UserId = message.Motto,
            Username = message.Bio,
            DisplayName = message.DisplayName,
            Message = message.Color,
            Emotes = message.Emotes,
            Badges = message.Badges
        };
        di.Invoke(this, new WhisperReceivedEventArgs(chatMessage));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseRaid(ViewerProfile message)
    {
        if (dj == null)
            return;

        // A missing viewer-count attribute reaches ParseInt as null through GetAttribute.
        int viewerCount = ParseInt(GetAttribute(message.Attributes, Module.ResolveValue<string>(-1215540491)));
        // Unlike the viewer count, the profile image is read through the indexer. A missing key
        // throws KeyNotFoundException before dj is invoked.
        string profileImage = message.Attributes[Module.ResolveKeyed<string>(-913286782)];
        RaidEventArgs raid = new RaidEventArgs
        {
            UserId = message.Motto,
            Username = message.Bio,
            DisplayName = message.DisplayName,
            ViewerCount = viewerCount,
            ProfileImage = profileImage,
            IsTest = message.IsPinned
        };
        dj.Invoke(this, raid);
    }

    private void HandleJoin(ViewerProfile message)
    {
        // This runs before the dr check, so the client's own joins are recorded even with nothing
        // subscribed. The name match ignores case, and IsQueued keeps a channel from being added
        // twice.
        if (EqualsWithComparison(message.Bio, LoginName, StringComparison.OrdinalIgnoreCase) && !IsQueued(message.Language))
            pendingOperations.Add(message.Language);

        if (dr == null)
            return;

        ViewerRole role = ViewerRole.Viewer;
        // Every joining user is a Viewer unless EqualsText finds that the name equals LoginName.
        if (EqualsText(LoginName, message.Bio))
            role = ViewerRole.Broadcaster;

        TwitchUser user = CreateUser();
        SetUserName(user, message.Bio);
        SetUserRole(user, role);
        UserChannelEventArgs join = new UserChannelEventArgs
        {
            User = user,
            Channel = message.Language
        };
        // The event is not raised here. It is queued and dispatched later by the delayed runner.
        QueueJoin(join);
    }

    /// <summary>
    /// Backs onto lastActivity and holds the time of the most recent QueueJoin call.
    /// </summary>
    private DateTime LastSendTime
    {
        get { return lastActivity; }
        set { lastActivity = value; }
    }

    private void QueueJoin(UserChannelEventArgs join)
    {
        DelayRunner runner = new DelayRunner();
        runner.Owner = this;

        // The previous cancellation source is cancelled and replaced, so each call starts with a
        // fresh source.
        CancelSource2(connectCancellation);
        connectCancellation = CreateCancellationSource();
        // Worked example: a call 20 ms after the previous one gets 50 - 20 = 30 ms of delay. A
        // call 80 ms after it keeps the full 50 ms.
        runner.DelayMs = 50;
        DateTime now = GetCurrentTime();
        TimeSpan elapsed = now.Subtract(LastSendTime);
        if (elapsed.TotalMilliseconds < runner.DelayMs)
            runner.DelayMs -= (int)elapsed.TotalMilliseconds;

        // The arguments are added to pendingSends before the runner starts, so they are already
        // queued when it runs.
        pendingSends.Add(join);
        RunTask(runner.RunAsync);
        // The next call measures its elapsed time from this call's time, not from when the runner
        // finishes.
        LastSendTime = now;
    }
}
