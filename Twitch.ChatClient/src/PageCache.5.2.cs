/*
 * Turns parsed chat messages (CacheOptions) into client state and events: RouteMessage reads a
 * type tag and sends each message to one handler, such as RaiseStateChanged, which builds
 * StateChangedEventArgs from tag values and message fields. Other handlers copy tags into
 * settingsMap, update the flag and limit properties, or raise Refreshed, ItemUpdated or KeyUpdated
 * depending on which tags are present. ScheduleItem adds items to incomingQueue and starts a
 * background refresh, using lastSendTime to space refreshes about 50 ms apart.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

public partial class PageCache : IrcClientBase {

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseStateChanged(CacheOptions message) {
        // The message id is optional and stays null when its tag is absent, while the other four
        // tag values are read by indexer with no presence check.
        message.Tags.TryGetValue(Module.q<string>(1138610715), out var messageId);
        var amount = el(message.Tags[Module.q<string>(301242211)]);
        var currency = message.Tags[Module.o<string>(-125053558)];
        var level = message.Tags[Module.o<string>(324244384)];
        var exponent = el(message.Tags[Module.s<string>(1462444058)]);
        var value = amount / eu(10d, exponent);
        // All tag values are read and converted before this check, so that work happens even when
        // nobody subscribes.
        if (StateChanged == null) {
            return;
        }
        var args = new StateChangedEventArgs {
            MessageId = messageId,
            Channel = message.Channel,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            UserId = message.UserId,
            IsPrivileged = message.IsModerator || message.IsBroadcaster || message.IsVip,
            IsSubscriber = message.IsSubscriber,
            Level = level,
            Amount = amount,
            Currency = currency,
            Exponent = exponent,
            Value = value,
            Badges = message.Badges,
            Emotes = message.Emotes,
            Text = message.Text ?? string.Empty,
            Timestamp = message.Timestamp
        };
        StateChanged.Invoke(this, args);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RouteMessage(CacheOptions message) {
        if (!message.Tags.ContainsKey(Module.p<string>(1965961729))) {
            return;
        }
        // The type tag is compared against each known value in turn, and the first match picks the
        // handler.
        var messageType = message.Tags[Module.r<string>(2052314367)];

        if (messageType == Module.s<string>(438995250)) {
            HandleCountUpdate(message);
        } else if (messageType == Module.o<string>(700012907)) {
            HandleRoomState(message);
        } else if (messageType == Module.q<string>(-1840234505)) {
            HandleViewerLeave(message);
        } else if (messageType == Module.o<string>(-1272614852)) {
            HandleChatMessage(message);
        } else if (messageType == Module.r<string>(1676637863)) {
            RaiseStateChanged(message);
        } else if (messageType == Module.o<string>(1499022627)) {
            HandleLatency(message);
        } else if (messageType == Module.s<string>(1823934725)) {
            HandleNotice(message);
        } else if (messageType == Module.q<string>(1764083874)
                   || messageType == Module.r<string>(318839094)
                   || messageType == Module.p<string>(271091350)) {
            // These three message types are accepted but deliberately produce no action.
            return;
        } else {
            // Any type not listed above is handed to ew.
            ew(messageType);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PeekPageKey(CacheOptions message) {
        message.Tags.TryGetValue(Module.q<string>(842618322), out var value);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ApplyRequestValues(CacheOptions message) {
        if (message.Tags.TryGetValue(Module.o<string>(-1347304475), out var firstValue)) {
            // Each of the four tags is optional, and a property changes only when its tag is
            // present.
            PrimaryFlag = en(firstValue, Module.p<string>(577420186));
        }
        if (message.Tags.TryGetValue(Module.s<string>(2104232467), out var secondValue)) {
            SecondaryFlag = en(secondValue, Module.s<string>(-1825623665));
        }
        if (message.Tags.TryGetValue(Module.p<string>(-1975090606), out var thirdValue)
            && int.TryParse(thirdValue, out var primaryLimit)) {
            PrimaryLimit = primaryLimit;
        }
        if (message.Tags.TryGetValue(Module.p<string>(26051232), out var fourthValue)
            && int.TryParse(fourthValue, out var secondaryLimit)) {
            SecondaryLimit = secondaryLimit;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void StartDispatch(CacheOptions message) {
        // IsStopping is set before OnConnected runs, so code called from it already sees the new
        // value.
        IsStopping = true;
        ey(IrcClientBase.Log, ex(Module.o<string>(-550615163), Username, Module.o<string>(275611506)));
        OnConnected();
    }

    private DateTime LastUpdate {
        get => lastSendTime;
        set => lastSendTime = value;
    }

    private void ScheduleItem(UserChannelEventArgs item) {
        var state = new DelayState();
        state.Host = this;

        // Any earlier token source is cancelled and a new one created, so each call starts a fresh
        // cancellation scope.
        cancellationSource2?.Cancel();
        cancellationSource2 = new CancellationTokenSource();

        state.IntervalMs = 50;
        var now = DateTime.UtcNow;
        // The wait is shortened by the time since the last update: 20 ms after the last update
        // gives 50 - 20 = 30 ms, while 60 ms after keeps 50 ms.
        if (now.Subtract(LastUpdate).TotalMilliseconds < state.IntervalMs) {
            state.IntervalMs -= (int)now.Subtract(LastUpdate).TotalMilliseconds;
        }

        // The item is queued before the refresh task starts.
        incomingQueue.Add(item);
        Task.Run(state.RefreshAsync);
        LastUpdate = now;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void MergeValues(CacheOptions message) {
        // When ez returns true for the channel and eb(ChannelName), the message is ignored.
        if (ez(message.Channel, eb(ChannelName))) {
            return;
        }
        // This tag is removed from the message itself before copying, so it never reaches
        // settingsMap; later entries overwrite existing keys.
        message.Tags.Remove(Module.r<string>(-933923098));
        foreach (var pair in message.Tags) {
            settingsMap[pair.Key] = pair.Value;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseItemEvents(CacheOptions message) {
        // A message without this tag counts as a general refresh rather than an item or key event.
        if (!message.Tags.ContainsKey(Module.p<string>(1829796454))) {
            if (Refreshed != null) {
                Refreshed.Invoke(this, EventArgs.Empty);
            }
            return;
        }
        var channel = message.Tags[Module.p<string>(1829796454)];
        if (message.Tags.ContainsKey(Module.p<string>(1121909155))) {
            if (ItemUpdated == null) {
                return;
            }
            // The duration comes from a different tag than the one tested above, and the user name
            // comes from the message text.
            var duration = el(message.Tags[Module.r<string>(-770619315)]);
            var timedOutName = message.Text;
            var itemArgs = new ItemUpdatedEventArgs {
                Channel = channel,
                UserName = timedOutName,
                Duration = duration
            };
            ItemUpdated.Invoke(this, itemArgs);
        } else {
            if (KeyUpdated == null) {
                return;
            }
            var userName = message.Text;
            var keyArgs = new KeyEventArgs {
                Channel = channel,
                UserName = userName
            };
            KeyUpdated.Invoke(this, keyArgs);
        }
    }
}
