/*
 * Turns parsed chat commands into typed events on the client's handlers. Viewer joins are queued
 * through a short delay. Gift subscriptions are grouped per channel in the `connections` map, one
 * MessageBatcher per channel tag. Each batcher is built with CloseConnection and CompletePending
 * as its two callbacks, and either one raises the queued gifts and then removes the batcher. The
 * other methods read tags from the command context and each raises a single event, but only when
 * its handler is set.
 */
using System;
using System.Linq;
using Twitch.Common.Enums;

/// <summary>
/// Twitch chat client.
/// </summary>
public partial class PageCache : IrcClientBase
{
    /// <summary>
    /// Reads and writes lastReceivedUtc, which EnqueueWithDelay uses as the time the previous
    /// viewer was queued.
    /// </summary>
    private DateTime LastSeen
    {
        get => lastReceivedUtc;
        set => lastReceivedUtc = value;
    }

    /// <summary>
    /// Records the channel as joined when the joining user is this client's own login, then queues
    /// a viewer entry for viewerListHandler.
    /// </summary>
    private void HandleViewerJoin(CommandContext b)
    {
        // The match here ignores case, and the channel is added only if IsJoinedChannel says it is
        // not there yet, so repeated joins add no duplicates.
        if (EqualsWithComparison(b.Username, LoginName,
            StringComparison.OrdinalIgnoreCase))
        {
            if (!IsJoinedChannel(b.ChannelName))
            {
                JoinedChannels.Add(b.ChannelName);
            }
        }

        // Only the channel bookkeeping above runs when no viewer list handler is attached.
        if (viewerListHandler == null)
        {
            return;
        }

        var badge = ViewerRole.
            Viewer;

        // This check is ordinal, so only an exact-case match with LoginName gets the Broadcaster
        // role.
        if (EqualsOrdinal(LoginName, b.Username))
        {
            badge = ViewerRole.
                Broadcaster;
        }

        var viewer = CreateViewer();
        SetViewerName(viewer, b.Username);
        SetViewerRole(viewer, badge);

        var u = new ChannelViewer
        {
            User = viewer,
            Channel = b.ChannelName
        };

        EnqueueWithDelay(u);
    }

    /// <summary>
    /// Adds the viewer to handlers and starts an update on a task, shortening the delay by the time
    /// already passed since the last viewer.
    /// </summary>
    private void EnqueueWithDelay(ChannelViewer b)
    {
        var updateStarter = new ListUpdateStarter();
        updateStarter.owner = this;

        // Cancels the previous source and stores a new one in connectConnection's place, so only
        // the latest cancellation source is kept.
        CancelSource2(connectCancellation);
        connectCancellation = CreateCancellationSource();
        updateStarter.listIndex = 50;

        var startTime = GetClockNow();

        // For example, if the last viewer was queued 20 ms ago, 20 is less than 50, so listIndex
        // becomes 30; at 50 ms or more it stays 50.
        if (startTime.Subtract(LastSeen).TotalMilliseconds < updateStarter.listIndex)
        {
            // Only wait for the remainder of the delay since the last viewer.
            updateStarter.listIndex -= (int)startTime.Subtract(LastSeen).TotalMilliseconds;
        }

        handlers.Add(b);

        RunTask(updateStarter.StartUpdate);

        // The time is stored after the task starts, so the next call measures its gap from this
        // viewer.
        LastSeen = startTime;
    }

    /// <summary>
    /// Raises the whole batch: the batcher's Channel value first, if it has one, and then every
    /// queued message marked as part of a group.
    /// </summary>
    private void CloseConnection(MessageBatcher b)
    {
        // A batcher that has already stopped has been raised before, so nothing is raised twice.
        if (b.IsStopped)
        {
            return;
        }

        if (b.Channel != null)
        {
            b.TransferMessages();

            connectedHandler?.
                        Invoke(this, b.Channel);
        }

        // Loops over a copied array, so the handlers run without enumerating the live message
        // collection.
        foreach (var x in b.Messages.ToArray())
        {
            if (x != null)
            {
                x.FromSubBomb = true;
                // Each message takes the batcher's ChannelIndex as its group count.
                x.SubBombCount = b.ChannelIndex;

                pendingHandler?.
                        Invoke(this, x);
            }
        }

        b.Stop();

        // Removing the batcher by its key means the next gift for that channel creates a fresh
        // one.
        connections.TryRemove(b.Key, out _);
    }

    /// <summary>
    /// Raises only the first queued message as a single gift with a count of 1, and then stops and
    /// removes the batcher like CloseConnection does.
    /// </summary>
    private void CompletePending(MessageBatcher b)
    {
        if (b.IsStopped)
        {
            return;
        }

        var x = b.Messages.FirstOrDefault();

        if (x != null)
        {
            x.FromSubBomb = false;
            x.SubBombCount = 1;

            pendingHandler?.
                        Invoke(this, x);
        }

        b.Stop();

        connections.TryRemove(b.Key, out _);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void RegisterConnection(CommandContext b)
    {
        // These tag values are read with the indexer. The numeric ones below go through
        // GetValueOrEmpty before ParseInt.
        var recipientDisplayName = b.Tags[Module.
            p<string>(-1020239098)];

        var recipientUserId = b.Tags[Module.
            s<string>(-1837243184)];

        var recipientUsername = b.Tags[Module.
            q<string>(1133884442)];

        var tier = b.Tags[Module.
            q<string>(-352682585)];

        int months = ParseInt(GetValueOrEmpty(b.Tags, Module.
            r<string>(-1366800968)));

        int monthsGifted = ParseInt(GetValueOrEmpty(b.Tags, Module.
            p<string>(1690267820)));

        int cumulativeMonths = ParseInt(GetValueOrEmpty(b.Tags, Module.
            p<string>(-929198275)));

        var channel = b.Tags[Module.
            r<string>(-117986785)];

        // A gift is anonymous when the sender's user id equals _YcT1u0Xz1waka1YkQ9BeL76auRj.
        var isAnonymous = EqualsText(b.UserId, _YcT1u0Xz1waka1YkQ9BeL76auRj);

        // Reuses the channel's batcher while it is running. A stopped one is replaced with a new
        // batcher, and a missing one is created and added.
        if (connections.
                TryGetValue(channel, out var connection))
        {
            if (connection.IsStopped)
            {
                connection = new MessageBatcher(channel, CloseConnection,
                    CompletePending);

                connections.TryRemove(channel, out _);
                connections.TryAdd(channel, connection);
            }
        }
        else
        {
            connection = new MessageBatcher(channel, CloseConnection,
                CompletePending);

            connections.TryAdd(channel, connection);
        }

        // Every gift enters as a single gift. Its FromSubBomb and SubBombCount are changed only
        // when the batcher raises it.
        var usr = new GiftSubscription
        {
            UserId = b.UserId,
            Username = b.Username,
            DisplayName = b.DisplayName,
            SubTier = LookupChannel(tier),
            IsAnonymous = isAnonymous,
            Months = months,
            CumulativeMonths = cumulativeMonths,
            MonthsGifted = monthsGifted,
            FromSubBomb = false,
            SubBombCount = 1,
            RecipientUserId = recipientUserId,
            RecipientUsername = recipientUsername,
            RecipientDisplayName = recipientDisplayName,
            Badges = b.Badges
        };

        connection.
                    EnqueueMessage(usr);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void UpdateConnection(CommandContext b)
    {
        var isAnonymous = EqualsText(b.UserId, _YcT1u0Xz1waka1YkQ9BeL76auRj);

        string channel = b.Tags[Module.
            r<string>(-117986785)];

        int giftCount = ParseInt(GetValueOrEmpty(b.Tags, Module.
            q<string>(-1852247614)));

        int totalGifts = ParseInt(GetValueOrEmpty(b.Tags, Module.
            p<string>(898037631)));

        string tier = b.Tags[Module.
            p<string>(-807810511)];

        if (connections.
                TryGetValue(channel, out var connection))
        {
            if (connection.IsStopped)
            {
                connection = new MessageBatcher(channel, CloseConnection,
                    CompletePending);

                connections.TryRemove(channel, out _);
                connections.TryAdd(channel, connection);
            }
        }
        else
        {
            connection = new MessageBatcher(channel, CloseConnection,
                CompletePending);

            connections.TryAdd(channel, connection);
        }

        var e = new GiftSummary
        {
            UserId = b.UserId,
            Username = b.Username,
            DisplayName = b.DisplayName,
            IsAnonymous = isAnonymous,
            GiftCount = giftCount,
            TotalGifts = totalGifts,
            SubTier = LookupChannel(tier)
        };

        connection.SetChannel(e);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void RaiseRoleChanged(CommandContext b)
    {
        // Returns before any tag is parsed when no handler is attached.
        if (roleChangedHandler == null)
        {
            return;
        }

        int cumulativeMonths = ParseInt(GetValueOrEmpty(b.Tags, Module.
            q<string>(-18974774)));

        bool shareStreak = EqualsText(b.Tags[Module.
            q<string>(1814298066)], Module.o<string>(-354349218));

        // StreakMonths is 0 when the tag checked by ContainsKey is absent.
        int streakMonths = b.Tags.ContainsKey(Module.p<string>(-747116629))
            ? ParseInt(b.Tags[Module.r<string>(920764108)])
            : 0;

        string tier = b.Tags[Module.
            p<string>(-807810511)];

        var e = new SubStreakInfo
        {
            UserId = b.UserId,
            Username = b.Username,
            DisplayName = b.DisplayName,
            Role = b.Role,
            SubTier = LookupChannel(tier),
            CumulativeMonths = cumulativeMonths,
            ShareStreak = shareStreak,
            StreakMonths = streakMonths,
            Color = b.Color,
            Emotes = b.Emotes,
            Badges = b.Badges,
            Message = b.Message ?? string.Empty
        };

        roleChangedHandler.Invoke(this, e);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void RaiseStatusChanged(CommandContext b)
    {
        if (statusChangedHandler == null)
        {
            return;
        }

        // No event is raised when the tier tag is missing.
        if (!b.Tags.TryGetValue(Module.
                p<string>(-807810511), out var tier))
        {
            return;
        }

        var e = new MessageBase
        {
            UserId = b.UserId,
            Username = b.Username,
            DisplayName = b.DisplayName,
            Role = b.Role,
            SubTier = LookupChannel(tier),
            Color = b.Color,
            Emotes = b.Emotes,
            Badges = b.Badges,
            Message = b.Message ?? string.Empty
        };

        statusChangedHandler.Invoke(this, e);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void RaiseViewerUpdated(CommandContext b)
    {
        // A default message id is used when the tag is absent; the room id stays null if its tag
        // is missing.
        if (!b.Tags.TryGetValue(Module.
                s<string>(-536133611), out var messageId))
        {
            messageId = Module.o<string>(-672638872);
        }

        b.Tags.TryGetValue(Module.
            r<string>(-1670330346), out var roomId);

        if (updatedHandler == null)
        {
            return;
        }

        // IsModerator is also true for the broadcaster, even when the moderator flag is false.
        var e = new ViewerUpdateEventArgs
        {
            RoomId = roomId,
            UserId = b.UserId,
            Username = b.Username,
            DisplayName = b.DisplayName,
            Role = b.Role,
            IsModerator =
                b.IsModerator || b.IsBroadcaster,
            Color = b.Color,
            Emotes = b.Emotes,
            Badges = b.Badges,
            Message = b.Message ?? string.Empty,
            IsSubscriber = b.IsSubscriber,
            MessageId = messageId
        };

        updatedHandler.Invoke(this, e);
    }
}
