/*
 * Routes an incoming ViewerProfile to one handler chosen by its Channel value, then may log how
 * long the profile took from creation to handling. Handlers such as RaiseStatusChanged,
 * RaiseDataReceived and RaiseErrorRaised copy profile fields into event argument objects and
 * invoke their event only when it has subscribers. The dispatch is an if/else chain, so at most
 * one handler runs per profile, and an unmatched Channel runs none. The timing step runs after
 * whichever branch ran, including when none matched.
 */
using System;
using System.Runtime.CompilerServices;

public partial class StoreClient : CacheBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void WriteResponse(ViewerProfile profile)
    {
        string command = profile.Channel;

        // The comparisons run top to bottom and stop at the first match, so their order decides
        // which handler wins. A Channel matching none of them goes straight to the timing block,
        // and ResetConnection is the one branch that does not receive the profile.
        if (StringEquals(command, Module.q<string>(-638135976)))
            RaiseDataReceived(profile);
        else if (StringEquals(command, Module.p<string>(1623937825)))
            ParseEntryValues(profile);
        else if (StringEquals(command, Module.o<string>(-981024441)))
            RaiseStatusChanged(profile);
        else if (StringEquals(command, Module.s<string>(1051522552)))
            StartLoadAsync(profile);
        else if (StringEquals(command, Module.s<string>(1220439114)))
            DispatchAsync(profile);
        else if (StringEquals(command, Module.p<string>(-362660789)))
            CopyEntries(profile);
        else if (StringEquals(command, Module.q<string>(1096527259)))
            ResetConnection();
        else if (StringEquals(command, Module.q<string>(-1463776802)))
            BeginRefresh(profile);
        else if (StringEquals(command, Module.s<string>(460314585)))
            ApplyState(profile);
        else if (StringEquals(command, Module.p<string>(1510461335)))
            RaiseEvents(profile);
        else if (StringEquals(command, Module.o<string>(-539728263)))
            ProcessEntry(profile);
        else if (StringEquals(command, Module.r<string>(983714884)))
            ProcessCommand(profile);
        else if (StringEquals(command, Module.s<string>(798147709)))
            RaiseErrorRaised(profile);
        else if (StringEquals(command, Module.p<string>(-1630321620)))
            ExecuteAsync(profile);
        else if (StringEquals(command, Module.p<string>(1396984845)))
            TouchEntry(profile);

        // Timing is logged only when ExpiresAt differs from default(DateTime) and timingEnabled is
        // set. The elapsed time is measured from CreatedAt, not from ExpiresAt.
        if (profile.ExpiresAt != default(DateTime) && timingEnabled)
        {
            DateTime now = GetCurrentTime();
            TimeSpan elapsed = now - profile.CreatedAt;
            // Elapsed time is passed in milliseconds; for example, a CreatedAt of 10:00:00.000 and
            // a current time of 10:00:00.250 give 250.
            string elapsedText = FormatText(Module.s<string>(-826442367), (object)elapsed.TotalMilliseconds);

            // If this attribute is absent, nothing is logged even when timing is enabled.
            if (profile.Attributes.TryGetValue(Module.o<string>(-791610186), out string value))
            {
                WriteLog(CacheBase.LogLevel, ConcatText(new string[]
                {
                    Module.o<string>(1786758362),
                    logContext,
                    Module.s<string>(323685795),
                    value,
                    elapsedText,
                    Module.o<string>(-1646439134)
                }));
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseStatusChanged(ViewerProfile profile)
    {
        // The early return skips building the message when no handler is attached.
        if (statusChanged is null) return;

        string msgId;
        // When the attribute is missing, TryGetValue leaves msgId null, so the message's MsgId can
        // be null.
        profile.Attributes.TryGetValue(Module.q<string>(-971662308), out msgId);

        // Subscriber is true for either a subscriber or a moderator. IsAnonymous is true only when
        // Category equals DefaultChannel.
        ChatMessage message = new ChatMessage()
        {
            IsEnabled = profile.IsEnabled,
            MsgId = msgId,
            UserId = profile.Category,
            Username = profile.Note,
            Role = profile.Role,
            Subscriber = profile.IsSubscriber || profile.IsModerator,
            DisplayName = profile.DisplayName,
            Color = profile.Color,
            Channel = profile.Description,
            Message = profile.Text,
            IsHighlighted = profile.IsVerified,
            IsMe = profile.IsBanned,
            IsCustomReward = profile.IsPrime,
            IsAnonymous = StringEquals(profile.Category, DefaultChannel),
            IsHidden = profile.IsHidden,
            ReplyTo = profile.Signature,
            Score = profile.Score,
            FirstMessage = profile.IsFollowing,
            Emotes = profile.Badges,
            CheerEmotes = profile.CheerEmotes,
            Badges = profile.Notices,
            MonthsSubscribed = profile.Level
        };

        MessageEventArgs3 args = new MessageEventArgs3(message);
        statusChanged.Invoke(this, args);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseDataReceived(ViewerProfile profile)
    {
        if (dataReceived is null) return;

        string messageId;
        // A missing attribute leaves messageId null rather than failing.
        profile.Attributes.TryGetValue(Module.s<string>(-1723195686), out messageId);

        ChatMessage2 message = new ChatMessage2()
        {
            MessageId = messageId,
            UserId = profile.Category,
            Username = profile.Note,
            DisplayName = profile.DisplayName,
            Message = profile.Text,
            Emotes = profile.Badges,
            Badges = profile.Notices
        };

        MessageEventArgs4 args = new MessageEventArgs4(message);
        dataReceived.Invoke(this, args);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseErrorRaised(ViewerProfile profile)
    {
        if (errorRaised is null) return;

        // Unlike the other handlers, this one reads attributes through the indexer rather than
        // TryGetValue. If either attribute is absent, the lookup throws instead of yielding null.
        int count = ParseNumber(profile.Attributes[Module.q<string>(1109933574)]);
        string text = profile.Attributes[Module.s<string>(-1976570529)];

        ErrorRaisedEventArgs args = new ErrorRaisedEventArgs()
        {
            UserId = profile.Category,
            Username = profile.Note,
            DisplayName = profile.DisplayName,
            Count = count,
            Text = text
        };

        errorRaised.Invoke(this, args);
    }
}
