/*
 * Turns parsed chat messages into client state changes and typed events. DispatchCommand reads a
 * command attribute from each ViewerProfile and routes it to one handler, and the first matching
 * command wins. The handlers read tag values from message.Attributes, copy the common profile
 * fields into event args, and raise an event or update shared flags, badges and send timing.
 * QueueThrottledSend shares its timestamp with LastPongTime through LastSentAt.
 */
using System;
using System.Threading.Tasks;

public partial class AnonymousChatClient : IrcClientBase2
{
    private void RaiseMessageReceived(ViewerProfile message)
    {
        // TryGetValue leaves userId at its default when the key is absent, so the event still
        // fires with no user id.
        message.Attributes.TryGetValue(Module.s<string>(1961231585), out var userId);

        var amount = ParseInt(GetTagValue(message.Attributes, Module.s<string>(-1106732768)));
        var currency = message.Attributes[Module.q<string>(1701850682)];
        var exponent = ParseInt(GetTagValue(message.Attributes, Module.s<string>(1452201392)));
        // Value divides the whole amount by PowerOf(10.0, exponent), so amount 500 with exponent 2
        // gives 500 over PowerOf(10.0, 2).
        var value = amount / PowerOf(10.0, exponent);
        var level = ReplaceText(message.Attributes[Module.r<string>(1824484782)], Module.r<string>(320037853), Module.r<string>(-1254514961));

        var args = new MessageEventArgs3
        {
            UserId = userId,
            Timezone = message.Timezone,
            Color = message.Color,
            BadgeText = message.BadgeText,
            Role = message.Role,
            IsPrivileged = message.IsModerator || message.IsSubscriber || message.IsVip,
            Language = message.Language,
            Amount = amount,
            Currency = currency,
            Exponent = exponent,
            Value = value,
            Level = level,
            ChatMessages = message.ChatMessages,
            Text = message.Text
        };

        // The event is raised only when something has subscribed, so with no handlers the parsed
        // args are dropped.
        if (MessageReceived3 != null) MessageReceived3(this, args);
    }

    private void RaiseStatusChanged(ViewerProfile message)
    {
        message.Attributes.TryGetValue(Module.s<string>(1961231585), out var userId);

        var amount = ParseInt(message.Attributes[Module.o<string>(1917018859)]);
        var currency = message.Attributes[Module.p<string>(171478091)];
        var itemId = message.Attributes[Module.p<string>(790666021)];
        // The amount and exponent are read with the indexer here, whereas RaiseMessageReceived
        // goes through GetTagValue.
        var exponent = ParseInt(message.Attributes[Module.s<string>(1452201392)]);
        var value = amount / PowerOf(10.0, exponent);

        var args = new StatusEventArgs
        {
            UserId = userId,
            Timezone = message.Timezone,
            Color = message.Color,
            BadgeText = message.BadgeText,
            Role = message.Role,
            IsPrivileged = message.IsModerator || message.IsSubscriber || message.IsVip,
            Language = message.Language,
            ItemId = itemId,
            Amount = amount,
            Currency = currency,
            Exponent = exponent,
            Value = value,
            Sessions = message.Sessions,
            ChatMessages = message.ChatMessages,
            SystemMessage = message.SystemMessage ?? string.Empty,
            Text = message.Text
        };

        if (StatusChanged != null) StatusChanged(this, args);
    }

    private void DispatchCommand(ViewerProfile message)
    {
        // Messages without this attribute are not routed at all.
        if (!message.Attributes.ContainsKey(Module.p<string>(1409853951))) return;

        var command = message.Attributes[Module.o<string>(1649508964)];

        if (TextEquals(command, Module.o<string>(1827848894)))
            RaiseViewerUpdated(message);

        else if (TextEquals(command, Module.r<string>(-256920899)))
            RaiseViewerJoined(message);

        else if (TextEquals(command, Module.r<string>(2034802437)))
            RegisterSession(message);

        else if (TextEquals(command, Module.s<string>(-263577282)))
            RaiseViewerLeft(message);

        else if (TextEquals(command, Module.q<string>(240041304)))
            RaiseStatusChanged(message);

        else if (TextEquals(command, Module.o<string>(1685176950)))
            SyncEntries(message);

        else if (TextEquals(command, Module.s<string>(-1521875909)))
            RaiseMessageReceived(message);

        else if (!TextEquals(command, Module.q<string>(1775374230))
                 && !TextEquals(command, Module.r<string>(-1176353240))
                 && !TextEquals(command, Module.p<string>(751317807)))
            WriteConsoleLine(command);
    }

    private void SendDiagnostics(ViewerProfile message)
    {
        // Nothing is logged when the message has no kind attribute.
        if (!message.Attributes.TryGetValue(Module.q<string>(1390819200), out var kind)) return;

        // The prefixes are tested in order, so a kind that starts with more than one of them takes
        // the first matching branch. Each branch logs the username, the kind and the system
        // message, and the branches differ only in their fixed text.
        if (StartsWithText(kind, Module.s<string>(-367591565)))
            LogError(ConcatStrings(new[]
            {
                Module.s<string>(245452911), username, Module.o<string>(775643307), kind, Module.s<string>(-232281598), message.SystemMessage
            }));
        else if (StartsWithText(kind, Module.s<string>(-1209833060)))
            LogError(ConcatStrings(new[]
            {
                Module.o<string>(1723869953), username, Module.r<string>(-966035585), kind, Module.q<string>(1738612456), message.SystemMessage
            }));
        else if (StartsWithText(kind, Module.q<string>(203279530)))
            LogError(ConcatStrings(new[]
            {
                Module.s<string>(245452911), username, Module.o<string>(650805356), kind, Module.s<string>(-232281598), message.SystemMessage
            }));
        else
            LogError(ConcatStrings(new[]
            {
                Module.q<string>(-1357459331), username, Module.p<string>(-1505921865), kind, Module.o<string>(936149244), message.SystemMessage
            }));
    }

    private void StopSession(ViewerProfile message)
    {
        // IsActive is set before RaiseConnected, so handlers of that call already see the client
        // as active.
        IsActive = true;
        LogDebug(IrcClientBase2.Log, JoinThreeStrings(Module.s<string>(245452911), username, Module.p<string>(-1745108020)));
        RaiseConnected();
    }

    private void ParseFields(ViewerProfile message)
    {
        // Each flag becomes true only when the attribute text is an ordinal match for its
        // constant; an absent attribute leaves the earlier value in place.
        if (message.Attributes.TryGetValue(Module.p<string>(-1145594197), out var primaryMode))
            PrimaryModeEnabled = EqualsOrdinal(primaryMode, Module.q<string>(-1778776135));

        if (message.Attributes.TryGetValue(Module.q<string>(-455545208), out var secondaryMode))
            SecondaryModeEnabled = EqualsOrdinal(secondaryMode, Module.s<string>(-1387479933));

        // Text that is not an integer leaves the stored value unchanged instead of resetting it.
        if (message.Attributes.TryGetValue(Module.p<string>(1111645475), out var primaryText)
            && int.TryParse(primaryText, out var primaryValue))
            PrimaryModeValue = primaryValue;

        if (message.Attributes.TryGetValue(Module.q<string>(56232434), out var secondaryText)
            && int.TryParse(secondaryText, out var secondaryValue))
            SecondaryModeValue = secondaryValue;
    }

    /// <summary>
    /// Reads and writes go straight to LastPongTime, so any other code using that field shares this
    /// timestamp.
    /// </summary>
    private DateTime LastSentAt
    {
        get => LastPongTime;
        set => LastPongTime = value;
    }

    private void QueueThrottledSend(UserChannelEventArgs message)
    {
        // Any pending delay is cancelled before a new cancellation source is created for this
        // send.
        CancelSource2(ReconnectCancellation);
        ReconnectCancellation = CreateCancellationSource();
        var delay = 50;
        var now = DateTime.UtcNow;

        var elapsed = now.Subtract(LastSentAt);
        // The 50 ms wait is shortened by the time since the last send: 20 ms elapsed leaves a 30
        // ms delay, and 50 ms or more keeps the full 50 ms.
        if (elapsed.TotalMilliseconds < delay)
        {
            delay -= (int) elapsed.TotalMilliseconds;
        }

        _bLSAVOulhLKj0IYNPt8fWmgleml.Add(message);

        RunTask(async () =>
        {
            try
            {
                // Cancellation by a later call ends the delay quietly, because the
                // TaskCanceledException is caught.
                await Task.Delay(delay, ReconnectCancellation.Token);
            }
            catch (TaskCanceledException)
            {
            }
        });

        // The timestamp is the time this call started, not the time the delay ends.
        LastSentAt = now;
    }

    private void MergeHeaders(ViewerProfile message)
    {
        // Only a message whose Timezone matches GetDisplayName(Session) is merged.
        if (NotEqualsText(message.Timezone, GetDisplayName(Session))) return;

        // Removing this key from the message keeps it out of ViewerBadges, and it also changes the
        // message that was passed in.
        message.Attributes.Remove(Module.o<string>(421988464));

        foreach (var pair in message.Attributes)
        {
            // Keys already in ViewerBadges are overwritten, so the latest message wins for each
            // key.
            ViewerBadges[pair.Key] = pair.Value;
        }
    }
}
