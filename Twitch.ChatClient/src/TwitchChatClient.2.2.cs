/*
 * Processes incoming messages held as ViewerProfile objects, each read through its Attributes
 * dictionary and keys resolved through Module. DispatchMessage routes on a type attribute to one
 * handler per value. The other methods log prefix-matched types, copy flags and integers into
 * fields, mark the client as receiving before raising the connected event, merge attributes into
 * settings, and raise channel events chosen by which keys are present.
 */
using System;
using System.Collections.Generic;

public partial class TwitchChatClient : IrcClientBase
{
    private void DispatchMessage(ViewerProfile b)
    {
        // Messages without the checked key are dropped before any routing.
        if (!b.Attributes.ContainsKey(Module.s<string>(2091819908)))
            return;

        string type = b.Attributes[Module.ResolveKeyed<string>(198522038)];

        // These three type values are ignored silently and reach neither a handler nor PrintLine.
        if (IsEqualText(type, Module.o<string>(512428888))
            || IsEqualText(type, Module.ResolveKeyed<string>(-1124773012))
            || IsEqualText(type, Module.Resolve<string>(1414213944)))
            return;

        // The first matching value wins, and a type matching none of them is passed to PrintLine.
        if (IsEqualText(type, Module.ResolveKeyed<string>(-1818243879)))
            NotifyResult(b);
        else if (IsEqualText(type, Module.ResolveKeyed<string>(1128453751)))
            RegisterSession(b);
        else if (IsEqualText(type, Module.ResolveKeyed<string>(971551260)))
            NotifyDetails(b);
        else if (IsEqualText(type, Module.Resolve<string>(877192748)))
            SubscribeSession(b);
        else if (IsEqualText(type, Module.ResolveKeyed<string>(-533620897)))
            NotifyStatus(b);
        else if (IsEqualText(type, Module.ResolveKeyed<string>(-1565871362)))
            NotifyFailure(b);
        else if (IsEqualText(type, Module.ResolveKeyed<string>(-1936474302)))
            NotifyRecord(b);
        else
            PrintLine(type);
    }

    private void SendFormattedMessage(ViewerProfile b)
    {
        // A missing type attribute ends the method quietly, with nothing logged.
        if (!b.Attributes.TryGetValue(Module.ResolveKeyed<string>(198522038), out string type))
            return;

        // Prefixes are tested in order and only the first match logs; a type matching no prefix
        // logs nothing.
        if (StartsWithText(type, Module.ResolveOffset<string>(821823526)))
        {
            // The log line joins resolved text pieces with Nickname, the type and b.Color.
            LogError(ConcatStrings(new string[] { Module.o<string>(-1871880699), Nickname, Module.s<string>(-559058513), type, Module.o<string>(-472081424), b.Color }));
        }
        else if (StartsWithText(type, Module.ResolveOffset<string>(-287673727)))
        {
            LogError(ConcatStrings(new string[] { Module.ResolveOffset<string>(-874757626), Nickname, Module.ResolveOffset<string>(-1204475754), type, Module.ResolveOffset<string>(1545930327), b.Color }));
        }
        else if (StartsWithText(type, Module.ResolveOffset<string>(340085461)))
        {
            LogError(ConcatStrings(new string[] { Module.Resolve<string>(1993181605), Nickname, Module.ResolveOffset<string>(-480368953), type, Module.o<string>(-472081424), b.Color }));
        }
        else if (StartsWithText(type, Module.Resolve<string>(-598413269)))
        {
            LogError(ConcatStrings(new string[] { Module.o<string>(-1871880699), Nickname, Module.ResolveOffset<string>(-673064179), type, Module.s<string>(-833960084), b.Color }));
        }
        else if (StartsWithText(type, Module.Resolve<string>(1772628832)))
        {
            LogError(ConcatStrings(new string[] { Module.s<string>(-922046907), Nickname, Module.Resolve<string>(-464157970), type, Module.s<string>(-833960084), b.Color }));
        }
    }

    private void ParseFields(ViewerProfile b)
    {
        // Each field changes only when its key is present, so absent keys keep the earlier values.
        if (b.Attributes.TryGetValue(Module.Resolve<string>(-1001179166), out string first))
        {
            // The flag becomes the result of the text comparison, so any other present value sets
            // it false.
            _blCDXq6ltaYvoW7idYvO6ZUGYpd = EqualsText(first, Module.s<string>(-984121611));
        }

        if (b.Attributes.TryGetValue(Module.o<string>(-829007472), out string second))
        {
            _L13AppyXglwYneZmcrP0Eudy3eP = EqualsText(second, Module.ResolveOffset<string>(2121016598));
        }

        // A value that fails to parse, such as "abc", leaves the field unchanged.
        if (b.Attributes.TryGetValue(Module.o<string>(-664922420), out string third)
            && int.TryParse(third, out int thirdValue))
        {
            _CPFhy7mbIaKoHIwin1P9MBK6pcv = thirdValue;
        }

        if (b.Attributes.TryGetValue(Module.ResolveOffset<string>(1595603837), out string fourth)
            && int.TryParse(fourth, out int fourthValue))
        {
            _W8747kZWlDKcsiIo4AkUZs0Ct7r = fourthValue;
        }
    }

    private void Shutdown(ViewerProfile b)
    {
        // IsReceiving is set before RaiseConnected, so handlers of that event already see it true.
        IsReceiving = true;
        LogDebug(IrcClientBase.Logger, JoinThreeStrings(Module.o<string>(-1871880699), Nickname, Module.s<string>(104843571)));
        RaiseConnected();
    }

    private DateTime LastPoll
    {
        // Reads and writes lastReceived directly, with no extra logic.
        get { return lastReceived; }
        set { lastReceived = value; }
    }

    private void CopyValues(ViewerProfile b)
    {
        // Only a message whose Motto matches the id from GetUserId is copied; any other returns.
        if (IsNotEqualText(b.Motto, GetUserId(_8o9fWMNnJCHtoSNKIC3ScZ5afjp)))
            return;

        // This key is removed from b.Attributes itself, so the caller's message changes and the
        // key never reaches settings.
        b.Attributes.Remove(Module.s<string>(-170058000));
        foreach (KeyValuePair<string, string> pair in b.Attributes)
        {
            // Existing settings entries with the same key are overwritten.
            settings[pair.Key] = pair.Value;
        }
    }

    private void RaiseEvents(ViewerProfile b)
    {
        // Without this key the opened event is raised and no channel value is read.
        if (!b.Attributes.ContainsKey(Module.ResolveOffset<string>(-1251149857)))
        {
            opened?.Invoke(this, EventArgs.Empty);
            return;
        }

        string channel = b.Attributes[Module.ResolveKeyed<string>(1885571302)];

        // The presence of this key picks messageReceived with a parsed duration; without it,
        // channelUpdated is raised instead.
        if (b.Attributes.ContainsKey(Module.ResolveOffset<string>(293411358)))
        {
            messageReceived?.Invoke(this, new DurationInfo
            {
                _6d6AAcz9JMmJ71KFfm5B2EXBbpV = channel,
                Duration = ParseInt(b.Attributes[Module.ResolveKeyed<string>(-1715925127)]),
                _mElF4VA8GPlAGDejwN6ftqvIT19 = b.Color
            });
        }
        else
        {
            channelUpdated?.Invoke(this, new EmptyNotice
            {
                _6d6AAcz9JMmJ71KFfm5B2EXBbpV = channel,
                _mElF4VA8GPlAGDejwN6ftqvIT19 = b.Color
            });
        }
    }

    private void RaiseProgress(ViewerProfile b)
    {
        // With no subscribers the method returns before reading any attributes.
        if (charityProgressed == null)
            return;

        // A message without this value raises no event.
        if (!b.Attributes.TryGetValue(Module.ResolveOffset<string>(1934320186), out string targetId))
            return;

        string channel = b.Attributes[Module.ResolveOffset<string>(1837972573)];
        ReplyMessageRequest request = new ReplyMessageRequest
        {
            _mElF4VA8GPlAGDejwN6ftqvIT19 = channel,
            TargetMessageId = targetId,
            Message = b.Color
        };
        charityProgressed.Invoke(this, request);
    }

    /// <summary>
    /// Resolved once, when the type is initialized.
    /// </summary>
    public static readonly string ClientName = Module.s<string>(633955145);
}
