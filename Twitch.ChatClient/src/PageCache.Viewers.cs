/*
 * Turns parsed chat commands, carried as CacheOptions with a tag dictionary, into typed
 * event-argument objects and passes each to its delegate field when that field is set. Viewer
 * tracking does not raise an event directly; it queues an entry and schedules a short delayed
 * background run. HandleCountUpdate stores a count for a group key, and later HandleViewerLeave
 * calls count that value down, so the grouping data is seen only when the count update comes
 * first. The delay timestamp shares storage with lastConnectAttempt.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Twitch.Common.Enums;

public partial class PageCache : IrcClientBase
{
    /// <summary>
    /// Reads and writes lastConnectAttempt, so each tracking call also moves that field.
    /// </summary>
    private DateTime LastSampleTime
    {
        get => lastConnectAttempt;
        set => lastConnectAttempt = value;
    }

    private void TrackViewer(CacheOptions options)
    {
        // The target is added to Handlers only for the client's own login, matched
        // case-insensitively, and only once per target.
        if (StringEquals(options.Login, LoginName, StringComparison.OrdinalIgnoreCase) && !ContainsEntry(options.Target))
            Handlers.Add(options.Target);

        // Returning here still keeps the Handlers addition above.
        if (dj == null)
            return;

        ViewerRole role = ViewerRole.Viewer;
        // The role is Broadcaster only when NamesMatch pairs the login with LoginName; any other
        // login is recorded as Viewer.
        if (NamesMatch(LoginName, options.Login))
            role = ViewerRole.Broadcaster;

        Envelope user = NewEnvelope();
        SetEnvelopeName(user, options.Login);
        SetEnvelopeRole(user, role);

        UserChannelEventArgs entry = new UserChannelEventArgs
        {
            User = user,
            Channel = options.Target
        };

        StartTracking(entry);
    }

    private void StartTracking(UserChannelEventArgs entry)
    {
        DelayedRunner runner = new DelayedRunner();
        runner.Host = this;
        // The existing cancellationSource is passed to CancelSource and a new one is stored before
        // the new run is scheduled.
        CancelSource(cancellationSource);
        cancellationSource = NewCancellationSource();
        runner.DelayMs = 50;

        // Calls that come close together get a shorter delay. If the last sample was 30 ms ago,
        // DelayMs becomes 50 − 30 = 20. If it was 80 ms ago, the delay stays at 50.
        DateTime now = CurrentTime();
        TimeSpan elapsed = now.Subtract(LastSampleTime);
        if (elapsed.TotalMilliseconds < runner.DelayMs)
            runner.DelayMs -= (int)elapsed.TotalMilliseconds;

        // The entry is queued before the background run starts, so the run can pick it up. The
        // timestamp is updated afterwards, so the next call measures from this one.
        outgoingQueue.Add(entry);
        RunBackground(new Func<Task>(runner.ExecuteDelayedAsync));
        LastSampleTime = now;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleViewerLeave(CacheOptions options)
    {
        // These tags are read with the indexer, while the three counts below go through GetTag and
        // ParseNumber.
        string recipientId = options.Tags[Module.o<string>(573209794)];
        string recipientLogin = options.Tags[Module.q<string>(-374839623)];
        string recipientName = options.Tags[Module.s<string>(9240396)];
        string badgeId = options.Tags[Module.q<string>(546625929)];
        int primaryCount = ParseNumber(GetTag(options.Tags, Module.s<string>(2091303729)));
        int extraCount = ParseNumber(GetTag(options.Tags, Module.p<string>(-1301201593)));
        int secondaryCount = ParseNumber(GetTag(options.Tags, Module.s<string>(-483090901)));
        string groupKey = options.Tags[Module.p<string>(1530347603)];
        bool isGrouped = false;
        int groupSize = 1;

        // A key set by HandleCountUpdate marks this event as part of a group. Example: a count of
        // 3 stores 3 in both dictionaries. The next three events each get GroupSize 3 and
        // IsGrouped true, and after the third the countdown reaches 0 and both entries are
        // removed. A fourth event falls back to GroupSize 1 and is not grouped.
        if (retryCounts.ContainsKey(groupKey))
        {
            groupSize = messageCounts[groupKey];
            retryCounts[groupKey]--;
            isGrouped = true;

            if (retryCounts[groupKey] <= 0)
            {
                retryCounts.Remove(groupKey);
                messageCounts.Remove(groupKey);
            }
        }

        // True when the event's channel matches ChannelName according to TextEquals.
        bool isOwnChannel = TextEquals(options.Channel, ChannelName);

        // The tags are parsed and the group countdown moves even when df is null and no event is
        // raised.
        if (df != null)
        {
            ViewerEventArgs args = new ViewerEventArgs
            {
                Channel = options.Channel,
                Login = options.Login,
                Text = options.Text,
                Badge = LookupBadge(badgeId),
                IsOwnChannel = isOwnChannel,
                PrimaryCount = primaryCount,
                SecondaryCount = secondaryCount,
                ExtraCount = extraCount,
                IsGrouped = isGrouped,
                GroupSize = groupSize,
                RecipientLogin = recipientLogin,
                RecipientName = recipientName,
                RecipientId = recipientId,
                Id = options.Id
            };

            df(this, args);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleCountUpdate(CacheOptions options)
    {
        bool isOwnChannel = TextEquals(options.Channel, ChannelName);
        string groupKey = options.Tags[Module.q<string>(226605808)];
        int count = ParseNumber(GetTagValue(options.Tags, Module.o<string>(-1723072998)));
        int total = ParseNumber(GetTagValue(options.Tags, Module.p<string>(1115143924)));
        string badgeId = options.Tags[Module.r<string>(640847526)];

        // Both dictionaries get the same value. retryCounts is the countdown, and messageCounts
        // keeps the original size for GroupSize. A repeated update for the same key restarts the
        // countdown.
        retryCounts[groupKey] = count;
        messageCounts[groupKey] = count;

        if (de != null)
        {
            CounterUpdateArgs args = new CounterUpdateArgs
            {
                Channel = options.Channel,
                Login = options.Login,
                Text = options.Text,
                IsOwnChannel = isOwnChannel,
                Count = count,
                Total = total,
                Badge = LookupBadge(badgeId)
            };

            de(this, args);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleRoomState(CacheOptions options)
    {
        // Returns before any tag parsing, so nothing is read when no handler is set.
        if (dg == null)
            return;

        int count = ParseNumber(ReadTag(options.Tags, Module.s<string>(1084404156)));
        // True only when the tag text equals one fixed value under TextEquals.
        bool isFlagged = TextEquals(options.Tags[Module.o<string>(2072803274)], Module.q<string>(-2037562767));
        // Defaults to 0 when the checked tag is absent.
        int streak = options.Tags.ContainsKey(Module.q<string>(325269939)) ? ParseNumber(options.Tags[Module.o<string>(2097699815)]) : 0;
        string badgeId = options.Tags[Module.s<string>(468473223)];

        var args = new RoomStateEventArgs
        {
            Channel = options.Channel,
            Login = options.Login,
            Text = options.Text,
            UserId = options.UserId,
            Badge = LookupBadge(badgeId),
            Count = count,
            IsFlagged = isFlagged,
            Streak = streak,
            IsBroadcaster = options.IsBroadcaster,
            IsModerator = options.IsModerator,
            Id = options.Id,
            DisplayName = options.DisplayName ?? string.Empty
        };

        dg(this, args);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleChatMessage(CacheOptions options)
    {
        if (dh != null)
        {
            string badgeId;
            // A message without this tag raises no event at all.
            if (!options.Tags.TryGetValue(Module.r<string>(640847526), out badgeId))
                return;

            MessageEventArgs2 args = new MessageEventArgs2
            {
                Channel = options.Channel,
                Login = options.Login,
                Text = options.Text,
                UserId = options.UserId,
                Badge = LookupBadge(badgeId),
                IsBroadcaster = options.IsBroadcaster,
                IsModerator = options.IsModerator,
                Id = options.Id,
                DisplayName = options.DisplayName ?? string.Empty
            };

            dh(this, args);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleNotice(CacheOptions options)
    {
        string kind;
        // When the tag is missing, kind falls back to a fixed default instead of null.
        if (!options.Tags.TryGetValue(Module.o<string>(1522758964), out kind))
            kind = Module.r<string>(-285307100);

        string detail;
        // The return value is ignored, so detail is left at its default when the tag is absent.
        options.Tags.TryGetValue(Module.p<string>(815637696), out detail);

        if (dq != null)
        {
            NoticeEventArgs args = new NoticeEventArgs
            {
                Detail = detail,
                Channel = options.Channel,
                Login = options.Login,
                Text = options.Text,
                UserId = options.UserId,
                IsSupporter = options.IsSubscriber || options.IsVip,
                IsBroadcaster = options.IsBroadcaster,
                IsModerator = options.IsModerator,
                Id = options.Id,
                DisplayName = options.DisplayName ?? string.Empty,
                IsFlagged = options.IsFlagged,
                Kind = kind
            };

            dq(this, args);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleLatency(CacheOptions options)
    {
        // note stays at its default when the tag is missing.
        options.Tags.TryGetValue(Module.o<string>(-500822081), out string note);

        int amount = ParseNumber(options.Tags[Module.s<string>(1364701898)]);
        string currency = options.Tags[Module.r<string>(-502278955)];
        int exponent = ParseNumber(options.Tags[Module.o<string>(-1973198612)]);

        // Scales the integer amount by ten to the power of the exponent. For example, an amount of
        // 500 with an exponent of 2 gives a value of 5.0.
        double value = amount / Power(10.0, exponent);
        // Replaces one fixed substring with another in the raw tag text.
        string level = ReplaceText(options.Tags[Module.o<string>(374037466)], Module.s<string>(1504850769), Module.s<string>(1980632831));

        if (dr != null)
        {
            LatencyEventArgs args = new LatencyEventArgs
            {
                Note = note,
                Channel = options.Channel,
                Login = options.Login,
                Text = options.Text,
                UserId = options.UserId,
                IsSupporter = options.IsSubscriber || options.IsVip || options.IsTurbo,
                IsBroadcaster = options.IsBroadcaster,
                Amount = amount,
                Currency = currency,
                Exponent = exponent,
                Value = value,
                Level = level,
                Id = options.Id,
                IsFlagged = options.IsFlagged
            };

            dr(this, args);
        }
    }
}
