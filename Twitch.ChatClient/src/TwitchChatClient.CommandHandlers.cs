/*
 * Handles chat events delivered as ChatViewer objects whose Metadata holds the event's tags.
 * ProcessCommand reads one tag and routes the viewer to a handler; DispatchMessage, for example,
 * builds a ChatMessage from tags and viewer fields and raises it. Other handlers log notices by
 * prefix, copy tag values into client properties or the emoteSets store, mark the client as
 * listening, or raise state-change events, and events invoked directly here are skipped when no
 * handler is attached. ThrottleRequest queues outgoing entries and schedules a BadgeSyncer whose
 * delay shrinks by the time since the previous call.
 */
#nullable enable
using System;
using System.Runtime.CompilerServices;

public partial class TwitchChatClient : TwitchChatClientBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DispatchMessage(ChatViewer viewer)
    {
        // The message id is optional and stays null when its tag is absent, while the next four
        // tags are read with the indexer and so must be present.
        string messageId;
        viewer.Metadata.TryGetValue(Module.p<string>(-1897870144), out messageId);

        var amount = ParseInt(viewer.Metadata[Module.s<string>(1066347537)]);
        var currency = viewer.Metadata[Module.r<string>(-542586229)];
        var emote = viewer.Metadata[Module.q<string>(2006061344)];
        var exponent = ParseInt(viewer.Metadata[Module.q<string>(-944642340)]);
        // The displayed value is the base amount scaled down by a power of ten, so an amount of
        // 500 with an exponent of 2 gives 5.
        var value = amount / Power(10d, exponent);

        // Parsing above runs before this check, so it happens even when nobody listens.
        if (_chatMessageReceived == null)
            return;

        var message = new ChatMessage
        {
            MessageId = messageId,
            UserId = viewer.UserId,
            UserName = viewer.Bio,
            DisplayName = viewer.Locale,
            Role = viewer.Role,
            IsSubscriber = viewer.IsPartner || viewer.IsVip || viewer.IsStaff,
            Color = viewer.UserColor,
            Emote = emote,
            BaseAmount = amount,
            CurrencyCode = currency,
            CurrencyExponent = exponent,
            CurrencyValue = value,
            Emotes = viewer.Emotes,
            Badges = viewer.Badges,
            Message = viewer.ColorHex ?? string.Empty,
            MonthsSubscribed = viewer.Points
        };

        _chatMessageReceived.Invoke(this, message);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ProcessCommand(ChatViewer viewer)
    {
        // Events without this tag are ignored; the same key is then read again by indexer.
        if (!viewer.Metadata.ContainsKey(Module.s<string>(-1017178722)))
            return;

        var command = viewer.Metadata[Module.s<string>(-1017178722)];

        // Comparisons run in order and the first match wins; the three values tested last are
        // deliberately dropped, and any other unrecognised value is passed to PrintLine.
        if (EqualsText(command, Module.p<string>(-1415432509)))
            RaiseRejected(viewer);
        else if (EqualsText(command, Module.q<string>(-1596501657)))
            RaiseRequested(viewer);
        else if (EqualsText(command, Module.s<string>(100913389)))
            RegisterEntry(viewer);
        else if (EqualsText(command, Module.r<string>(458960187)))
            RaiseResponded(viewer);
        else if (EqualsText(command, Module.q<string>(-727737506)))
            DispatchMessage(viewer);
        else if (EqualsText(command, Module.q<string>(1987007364)))
            LinkEntry(viewer);
        else if (EqualsText(command, Module.r<string>(1664776850)))
            RaiseCompleted(viewer);
        else if (!EqualsText(command, Module.s<string>(1652236204))
                 && !EqualsText(command, Module.o<string>(-2133365075))
                 && !EqualsText(command, Module.o<string>(1624100823)))
            PrintLine(command);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReportFault(ChatViewer viewer)
    {
        string notice;
        if (!viewer.Metadata.TryGetValue(Module.s<string>(-1017178722), out notice))
            return;

        // Only the first matching prefix is logged, and a notice matching none of them produces no
        // output; each line combines fixed text, Username, the notice and viewer.ColorHex.
        if (StartsWithText(notice, Module.o<string>(971420554)))
            LogError(ConcatStrings(new string[] { Module.o<string>(-1495816470), Username, Module.q<string>(1459072611), notice, Module.r<string>(657917455), viewer.ColorHex }));
        else if (StartsWithText(notice, Module.o<string>(856241683)))
            LogError(ConcatStrings(new string[] { Module.q<string>(717814857), Username, Module.p<string>(-1735399846), notice, Module.s<string>(1780150982), viewer.ColorHex }));
        else if (StartsWithText(notice, Module.p<string>(825996603)))
            LogError(ConcatStrings(new string[] { Module.s<string>(-538660501), Username, Module.q<string>(-1147219842), notice, Module.s<string>(1780150982), viewer.ColorHex }));
        else if (StartsWithText(notice, Module.q<string>(987154983)))
            LogError(ConcatStrings(new string[] { Module.q<string>(717814857), Username, Module.o<string>(-218761113), notice, Module.o<string>(625883941), viewer.ColorHex }));
        else if (StartsWithText(notice, Module.p<string>(-1147964185)))
            LogError(ConcatStrings(new string[] { Module.o<string>(-1495816470), Username, Module.q<string>(-1147219842), notice, Module.q<string>(2065660302), viewer.ColorHex }));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ParseHeaders(ChatViewer viewer)
    {
        string restricted, enabled, count, limit;

        // Each property changes only when its tag is present, so missing tags keep the previous
        // values.
        if (viewer.Metadata.TryGetValue(Module.o<string>(-141975199), out restricted))
            IsRestricted = EqualsText(restricted, Module.q<string>(-1236618279));

        if (viewer.Metadata.TryGetValue(Module.r<string>(589345007), out enabled))
            IsEnabled = EqualsText(enabled, Module.p<string>(1301803226));

        int itemCount;
        // A count that fails int.TryParse leaves ItemCount unchanged instead of throwing.
        if (viewer.Metadata.TryGetValue(Module.o<string>(-449118855), out count) && int.TryParse(count, out itemCount))
            ItemCount = itemCount;

        int limitValue;
        if (viewer.Metadata.TryGetValue(Module.o<string>(-833048425), out limit) && int.TryParse(limit, out limitValue))
            Limit = limitValue;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Shutdown(ChatViewer viewer)
    {
        // Sets the listening flag before logging and raising the connected notification, so
        // handlers of that notification see it already set.
        IsListening = true;
        LogDebug(TwitchChatClientBase.Logger, JoinThreeStrings(Module.p<string>(983493642), Username, Module.q<string>(-1911113409)));
        RaiseConnected();
    }

    private DateTime LastActivity
    {
        get
        {
            return lastActivity;
        }

        set
        {
            lastActivity = value;
        }
    }

    private void ThrottleRequest(ChatEntry message)
    {
        var syncer = new BadgeSyncer();
        syncer.Owner = this;

        // The earlier cancellation source is handed to CancelSource2 and replaced, so each
        // scheduled syncer holds the token of the newest source.
        CancelSource2(cancelSource);
        cancelSource = CreateCancellationSource();
        syncer.Token = cancelSource.Token;

        // Base wait of 50 ms between sends.
        syncer.Delay = 50;

        var now = DateTime.UtcNow;
        var diff = now.Subtract(LastActivity);

        // When the previous call was less than 50 ms ago, only the remainder is waited: 20 ms
        // since the last call gives a delay of 30; a gap of 50 ms or more leaves the full 50.
        if (diff.TotalMilliseconds < syncer.Delay)
            syncer.Delay -= (int)diff.TotalMilliseconds;

        // The entry is queued before the syncer starts, so the sync task can find it.
        outgoingQueue.Add(message);

        RunTask(syncer.SyncAsync);

        // Recorded after scheduling, so the next call measures from this one.
        LastActivity = now;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void MergeHeaders(ChatViewer viewer)
    {
        // Only events whose user id matches the client's own user are merged.
        if (IsNotEqualText(viewer.UserId, GetUserId(User)))
            return;

        // This key is removed from the event's own metadata before copying, so later readers of viewer
        // no longer see it.
        viewer.Metadata.Remove(Module.o<string>(-1063406167));

        // Existing keys are overwritten and keys absent from this event are kept, so emoteSets
        // accumulates values across events.
        foreach (var keyValue in viewer.Metadata)
            emoteSets[keyValue.Key] = keyValue.Value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyStateChanged(ChatViewer viewer)
    {
        // Without a user id tag, only the argument-free event is raised.
        if (!viewer.Metadata.ContainsKey(Module.s<string>(1425348686)))
        {
            if (_plainEventRaised == null)
                return;

            _plainEventRaised.Invoke(this, EventArgs.Empty);
            return;
        }

        var userId = viewer.Metadata[Module.s<string>(1425348686)];

        // The presence of this tag selects the delay variant; its duration is parsed from a
        // different tag.
        if (viewer.Metadata.ContainsKey(Module.p<string>(506029266)))
        {
            if (_delayInfoReceived == null)
                return;

            var duration = ParseInt(viewer.Metadata[Module.s<string>(129855427)]);
            var userName = viewer.ColorHex;
            var info = new DelayInfo
            {
                UserId = userId,
                UserName = userName,
                Duration = duration
            };
            _delayInfoReceived.Invoke(this, info);
            return;
        }

        // Neither optional tag present: raise a plain alert with the user id and viewer.ColorHex.
        if (_plainAlertReceived == null)
            return;

        var alert = new PlainAlert
        {
            UserId = userId,
            UserName = viewer.ColorHex
        };
        _plainAlertReceived.Invoke(this, alert);
    }
}
