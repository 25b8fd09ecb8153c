using System;
using System.Runtime.CompilerServices;

public partial class PageCache : IrcClientBase
{
    /// <summary>
    /// Dispatches the action named in the tags.
    /// </summary>
    /// <param name="tags">The tags.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CTCPReply(ViewerRecord tags)
    {
        // Notices without the action tag are ignored entirely.
        if (tags.Attributes.ContainsKey(Module.p<string>(-2026206603)))
        {
            var action = tags.Attributes[Module.s<string>(-435497953)];

            // Only the first matching action runs, so the order of these checks sets precedence.
            if (AreEqual(action, Module.q<string>(1717704489)))
            {
                CancelPage(tags);
            }
            else if (AreEqual(action, Module.p<string>(329620858)))
            {
                ReportProgress(tags);
            }
            else if (AreEqual(action, Module.q<string>(-1320915632)))
            {
                ReportFault(tags);
            }
            else if (AreEqual(action, Module.p<string>(1159137527)))
            {
                StartPage(tags);
            }
            else if (AreEqual(action, Module.p<string>(309558042)))
            {
                ReleaseEntry(tags);
            }
            else if (AreEqual(action, Module.r<string>(1145556146)))
            {
                CompletePage(tags);
            }
            else if (AreEqual(action, Module.p<string>(-1202091345)))
            {
                RegisterPage(tags);
            }
            else if (!AreEqual(action, Module.o<string>(-755828092))
                     && !AreEqual(action, Module.q<string>(-717613135))
                     && !AreEqual(action, Module.q<string>(527680222)))
            {
                // Three action values are ignored on purpose; any other unmatched action is
                // written to the console.
                WriteConsole(action);
            }
        }
    }

    /// <summary>
    /// Time of the last QueueMessage call, used only to space out queued messages.
    /// </summary>
    private DateTime LastSendTime
    {
        get { return _9BR4a1UXN5zL5Hvya9ijnoP9EGp; }
        set { _9BR4a1UXN5zL5Hvya9ijnoP9EGp = value; }
    }

    /// <summary>
    /// Basic routine that ensures we don't spam ourselves off
    /// </summary>
    /// <param name="b">The message.</param>
    private void QueueMessage(QueuedMessage b)
    {
        var runner = new DelayRunner();
        runner.Owner = this;

        CancelSource2(_6NIwVtpy9lVZMVEGGJvBaGO82Kd);
        _6NIwVtpy9lVZMVEGGJvBaGO82Kd = CreateCancellationSource();
        runner.DelayMs = 50;

        var now = System.DateTime.UtcNow;
        var diff = now.Subtract(LastSendTime);

        if (diff.TotalMilliseconds < runner.DelayMs)
        {
            // Waits out only the rest of the 50 ms window: a message 30 ms after the previous one
            // gets a 20 ms delay, while 50 ms or more keeps the full 50 ms.
            runner.DelayMs -= (int)diff.TotalMilliseconds;
        }

        // Records the time the message was queued, not the time it was sent, so the next call
        // measures from this point.
        LastSendTime = now;
        
        _qfdZk8jdQLR6kHJfL26CPoipqvG.Add(b);
        RunTask(runner.RunWarmupAsync);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseFailed(ViewerRecord b)
    {
        if (dn == null)
        {
            return;
        }

        // A failure without a sender tag raises no event.
        if (!b.Attributes.TryGetValue(Module.s<string>(-1362168972), out var originalSender))
        {
            return;
        }

        // Read with the indexer, so this tag must be present whenever the sender tag is.
        var message = b.Attributes[Module.o<string>(443880987)];
        var failedArgs = new PageFailedArgs
                         {Value = message, Sender = originalSender, Message = b.Message};
        dn(this, failedArgs);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleRoomEvent(ViewerRecord b)
    {
        // Without the room tag, only the parameterless event is raised.
        if (!b.Attributes.ContainsKey(Module.p<string>(-723672443)))
        {
            if (dp != null)
            {
                dp(this, EventArgs.Empty);
            }

            return;
        }

        var roomId = b.Attributes[Module.s<string>(959099247)];

        // An amount notice never raises the update event, even when the amount event has no
        // subscriber.
        if (b.Attributes.ContainsKey(Module.o<string>(1047643192)))
        {
            if (dl == null)
            {
                return;
            }

            var cost = ParseInt(b.Attributes[Module.s<string>(-85228416)]);

            var channel = b.Message;

            var @event = new AmountChangedArgs
                         {
                             RoomId = roomId,
                             Value = channel,
                             Amount = cost
                         };
            dl(this, @event);
            return;
        }

        if (dm != null)
        {
            var channelName = b.Message;

            var updatedArgs = new PageUpdatedArgs
                              {RoomId = roomId, Value = channelName};

            dm(this, updatedArgs);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleAuthenticated(ViewerRecord b)
    {
        // Set before OnConnected so that its handlers already see the client as authenticated.
        IsAuthenticated = true;
        LogDebug(IrcClientBase.Logger, ConcatThree(Module.q<string>(660326038), Nickname, Module.s<string>(262340726)));

        OnConnected();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LogRoomAction(ViewerRecord b)
    {
        if (!b.Attributes.TryGetValue(Module.s<string>(-435497953), out var action))
        {
            return;
        }

        // Matching is by prefix, and only the first matching prefix is logged. Actions matching
        // none produce no log.
        if (StartsWithText(action, Module.q<string>(483464950)))
        {
            LogError(ConcatStrings(new string[]
                                   {
                                       Module.r<string>(182315816)
                                       , Nickname,
                                       Module.p<string>(1082744846)
                                       , action,
                                       Module.s<string>(1074595575),
                                       b.Message
                                   }));
        }
        else if (StartsWithText(action, Module.o<string>(-977354337)))
        {
            LogError(ConcatStrings(new string[]
                                   {
                                       Module.q<string>(660326038)
                                       , Nickname,
                                       Module.p<string>(-901922032)
                                       , action,
                                       Module.s<string>(1074595575),
                                       b.Message
                                   }));
        }
        else if (StartsWithText(action, Module.r<string>(404093501)))
        {
            LogError(ConcatStrings(new string[]
                                   {
                                       Module.r<string>(182315816)
                                       , Nickname,
                                       Module.q<string>(-761828407), action
                                       , Module.p<string>(-927386259),
                                       b.Message
                                   }));
        }
        else if (StartsWithText(action, Module.p<string>(105844226)))
        {
            LogError(ConcatStrings(new string[]
                                   {
                                       Module.r<string>(182315816)
                                       , Nickname,
                                       Module.o<string>(290986603),
                                       action,
                                       Module.o<string>(77275689),
                                       b.Message
                                   }));
        }
        else if (StartsWithText(action, Module.o<string>(-1818273449)))
        {
            LogError(ConcatStrings(new string[]
                                   {
                                       Module.r<string>(182315816)
                                       , Nickname,
                                       Module.p<string>(2065046877), action
                                       , Module.o<string>(77275689),
                                       b.Message
                                   }));
        }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReadRoomSettings(ViewerRecord b)
    {
        // Each setting changes only when its tag is present, and all other settings keep their
        // previous values.
        if (b.Attributes.TryGetValue(Module.p<string>(-1049305983), out var primaryValue))
        {
            PrimaryText = EqualsText(primaryValue, Module.s<string>(492253224));
        }

        if (b.Attributes.TryGetValue(Module.o<string>(-840090615), out var secondaryValue))
        {
            SecondaryText = EqualsText(secondaryValue, Module.r<string>(696043992));
        }

        if (b.Attributes.TryGetValue(Module.q<string>(-1359603995), out var primaryLimitText))
        {
            // A limit that does not parse is skipped and leaves the previous limit in place.
            if (int.TryParse(primaryLimitText, out var primaryLimit))
            {
                PrimaryLimit = primaryLimit;
            }
        }

        if (b.Attributes.TryGetValue(Module.r<string>(-712955403), out var secondaryLimitText))
        {
            if (int.TryParse(secondaryLimitText, out var secondaryLimit))
            {
                SecondaryLimit = secondaryLimit;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void StoreTags(ViewerRecord b)
    {
        // Tags are stored only when the record's locale matches the current query text.
        if (NotEqual(b.Locale, BuildMessageText(query)))
        {
            return;
        }

        // This changes the caller's record as well, and removing a key that is absent does
        // nothing.
        b.Attributes.Remove(Module.p<string>(29451545));

        foreach (var entry in b.Attributes)
        {
            // Later notices overwrite stored values for the same key, and keys they lack keep
            // their old values.
            pageIndex[entry.Key] = entry.Value;
        }
    }
}
