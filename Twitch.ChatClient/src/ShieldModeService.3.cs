/*
 * Turns incoming chat viewer records into typed event notifications, and debounces pending items.
 * Each private handler reads values from the viewer's metadata, parses counts and tiers, and
 * raises its own event with a filled args object when a handler is attached. StorePage and
 * ReleaseEntry share the emoteUseCounts and storedValues dictionaries, keyed by a batch key.
 * StorePage seeds both dictionaries with a count, and each later ReleaseEntry for that key
 * decrements the count and removes both entries once it reaches zero. EnqueuePending adds items to
 * pendingItems and schedules a delayed load, shortening the delay when calls arrive close
 * together.
 */
using System;
using System.Runtime.CompilerServices;

public partial class ShieldModeService
{
    /// <summary>
    /// Queues an item and starts a fresh delayed load run, measuring the delay from the previous
    /// call's time held in LastSeen.
    /// </summary>
    private void EnqueuePending(PendingItem item)
    {
        var context = new BadgeLoadContext();
        context.Owner = this;

        // The previous token source is cancelled before a new one is created, so each call leaves
        // only the newest source in cancelSource.
        CancelTokenSource(cancelSource);

        cancelSource = CreateCancellationTokenSource();
        context.DelayMilliseconds = 50;

        DateTime currentTime = GetCurrentTime();
        TimeSpan timeSinceLastItem = currentTime.Subtract(LastSeen);

        // Shortens the 50 ms delay by the time since the last call, truncated to whole
        // milliseconds. A call 20 ms after the previous one waits 30 ms, one 60 ms after keeps the
        // full 50, and a gap of 49.9 ms leaves 1 ms. If the clock has gone backwards, the negative
        // gap lengthens the delay instead.
        if (timeSinceLastItem.TotalMilliseconds < context.DelayMilliseconds)
        {
            context.DelayMilliseconds -= (int)timeSinceLastItem.TotalMilliseconds;
        }

        pendingItems.Add(item);

        RunAsTask(context.RunLoadAsync);

        // LastSeen is updated only after scheduling, so the gap check above always compares
        // against the previous call rather than this one.
        LastSeen = currentTime;
    }

    /// <summary>
    /// Reports a viewer leaving a batch and updates the batch bookkeeping that StorePage created
    /// for the viewer's batch key.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReleaseEntry(ChatViewer viewer)
    {
        string firstTag = viewer.Metadata[Module.p<string>(-1623430471)];
        string secondTag = viewer.Metadata[Module.r<string>(-170818557)];
        string thirdTag = viewer.Metadata[Module.q<string>(-2147293980)];
        string tierText = viewer.Metadata[Module.r<string>(1398662611)];

        int firstCount = ParseInt(LookupPropertyValue(viewer.Metadata, Module.s<string>(-925007680)));
        int secondCount = ParseInt(LookupPropertyValue(viewer.Metadata, Module.q<string>(938509486)));
        int thirdCount = ParseInt(LookupPropertyValue(viewer.Metadata, Module.q<string>(1179694367)));
        string batchKey = viewer.Metadata[Module.o<string>(-584042523)];

        // These defaults describe a viewer outside any tracked batch: not from a batch, with a
        // total of 1.
        bool fromBatch = false;
        int batchTotal = 1;

        // The stored total is read before the count is decremented. For example, if StorePage
        // stored 3 for a key, three releases each report BatchTotal 3 while the count goes 2, 1,
        // 0.
        if (emoteUseCounts.ContainsKey(batchKey))
        {
            batchTotal = storedValues[batchKey];
            emoteUseCounts[batchKey]--;
            fromBatch = true;
        }

        // Once the count reaches zero, both entries are removed, so a fourth release with that key
        // falls back to FromBatch false and BatchTotal 1. This bookkeeping runs whether or not
        // PageEvicted has a subscriber.
        if (emoteUseCounts.ContainsKey(batchKey) && emoteUseCounts[batchKey] <= 0)
        {
            emoteUseCounts.Remove(batchKey);
            storedValues.Remove(batchKey);
        }

        bool isBot = StringsAreEqual(viewer.Title, BotLogin);

        if (PageEvicted is not null)
        {
            var evictedArgs = new PageEvictedArgs
            {
                Title = viewer.Title,
                Bio = viewer.Bio,
                Locale = viewer.Locale,
                Tier = ParseSubTier(tierText),
                IsBot = isBot,
                FirstCount = firstCount,
                ThirdCount = thirdCount,
                SecondCount = secondCount,
                FromBatch = fromBatch,
                BatchTotal = batchTotal,
                SecondTag = secondTag,
                ThirdTag = thirdTag,
                FirstTag = firstTag,
                Badges = viewer.Badges
            };

            PageEvicted.Invoke(this, evictedArgs);
        }
    }

    /// <summary>
    /// Records a new batch and raises PageLoaded. Both dictionaries are set to the same batch
    /// count, overwriting any earlier entry with that key, so a repeated key restarts its countdown
    /// for ReleaseEntry.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void StorePage(ChatViewer viewer)
    {
        bool isBot = StringsAreEqual(viewer.Title, BotLogin);
        string batchKey = viewer.Metadata[Module.p<string>(540572743)];

        int batchCount = ParseInt(LookupEntryValue(viewer.Metadata, Module.s<string>(170493113)));
        int totalCount = ParseInt(LookupEntryValue(viewer.Metadata, Module.q<string>(472673053)));
        string tierText = viewer.Metadata[Module.s<string>(-318490106)];

        emoteUseCounts[batchKey] = batchCount;
        storedValues[batchKey] = batchCount;

        if (PageLoaded is not null)
        {
            var loadedArgs = new PageLoadedArgs
            {
                Title = viewer.Title,
                Bio = viewer.Bio,
                Locale = viewer.Locale,
                IsBot = isBot,
                BatchCount = batchCount,
                TotalCount = totalCount,
                Tier = ParseSubTier(tierText)
            };

            PageLoaded.Invoke(this, loadedArgs);
        }
    }

    /// <summary>
    /// Raises PageRequested; all metadata parsing happens inside the subscriber check, so nothing
    /// is read when no handler is attached.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyRequested(ChatViewer viewer)
    {
        if (PageRequested is not null)
        {
            int firstCount = ParseInt(LookupDictionaryValue(viewer.Metadata, Module.r<string>(-1457658364)));
            bool isMatch = StringsAreEqual(viewer.Metadata[Module.o<string>(-1960385069)], Module.r<string>(-1139567797));
            // The second count falls back to 0 when the checked metadata key is absent.
            int secondCount = viewer.Metadata.ContainsKey(Module.p<string>(-788243564))
                ? ParseInt(viewer.Metadata[Module.s<string>(845200764)])
                : 0;
            string tierText = viewer.Metadata[Module.p<string>(-660116338)];

            // A null color becomes an empty string, so handlers always receive a non-null
            // ColorHex.
            var requestedArgs = new PageRequestedArgs
            {
                Title = viewer.Title,
                Bio = viewer.Bio,
                Locale = viewer.Locale,
                Role = viewer.Role,
                Tier = ParseSubTier(tierText),
                FirstCount = firstCount,
                IsMatch = isMatch,
                SecondCount = secondCount,
                MessageText = viewer.MessageText,
                Emotes = viewer.Emotes,
                Badges = viewer.Badges,
                ColorHex = viewer.ColorHex ?? string.Empty
            };

            PageRequested.Invoke(this, requestedArgs);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyMiss(ChatViewer viewer)
    {
        // The event is raised only when a handler exists and the tier entry is found; a viewer
        // without that entry produces no PageMissed at all.
        if (PageMissed is not null && viewer.Metadata.TryGetValue(Module.q<string>(1800809611), out string tierText))
        {
            var missedArgs = new PageMissedArgs
            {
                Title = viewer.Title,
                Bio = viewer.Bio,
                Locale = viewer.Locale,
                Role = viewer.Role,
                Tier = ParseSubTier(tierText),
                MessageText = viewer.MessageText,
                Emotes = viewer.Emotes,
                Badges = viewer.Badges,
                ColorHex = viewer.ColorHex ?? string.Empty
            };

            PageMissed.Invoke(this, missedArgs);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyFailure(ChatViewer viewer)
    {
        // A missing first tag is replaced by a fixed default, while a missing second tag below
        // leaves secondTag null.
        if (!viewer.Metadata.TryGetValue(Module.q<string>(766697346), out string firstTag))
        {
            firstTag = Module.s<string>(-1667905408);
        }

        viewer.Metadata.TryGetValue(Module.p<string>(-546148740), out string secondTag);

        if (PageFailed is not null)
        {
            var failedArgs = new PageFailedArgs
            {
                SecondTag = secondTag,
                Title = viewer.Title,
                Bio = viewer.Bio,
                Locale = viewer.Locale,
                Role = viewer.Role,
                IsPrivileged = viewer.IsPartner || viewer.IsFounder,
                MessageText = viewer.MessageText,
                Emotes = viewer.Emotes,
                Badges = viewer.Badges,
                ColorHex = viewer.ColorHex ?? string.Empty,
                Points = viewer.Points,
                FirstTag = firstTag
            };

            PageFailed.Invoke(this, failedArgs);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyTimed(ChatViewer viewer)
    {
        // All parsing here runs before the subscriber check, so it happens even when PageTimed has
        // no handler.
        viewer.Metadata.TryGetValue(Module.s<string>(299680148), out string firstTag);

        int amount = ParseInt(viewer.Metadata[Module.p<string>(1798245623)]);
        string currency = viewer.Metadata[Module.r<string>(347515986)];
        int exponent = ParseInt(viewer.Metadata[Module.s<string>(34112959)]);
        // The amount is divided by a double, so there is no integer truncation. Amount 500 with
        // exponent 2 gives 5.0, and exponent 0 leaves the amount unchanged.
        double value = amount / PowerOf(10d, exponent);
        // levelText is the metadata value with one substring replaced through ReplaceText.
        string levelText = ReplaceText(viewer.Metadata[Module.r<string>(299078524)], Module.p<string>(1480287496), Module.r<string>(-752068101));

        if (PageTimed is not null)
        {
            var timedArgs = new PageTimedArgs
            {
                FirstTag = firstTag,
                Title = viewer.Title,
                Bio = viewer.Bio,
                Locale = viewer.Locale,
                Role = viewer.Role,
                IsPrivileged = viewer.IsPartner || viewer.IsFounder || viewer.IsStaff,
                MessageText = viewer.MessageText,
                Amount = amount,
                Currency = currency,
                Exponent = exponent,
                Value = value,
                LevelText = levelText,
                Badges = viewer.Badges,
                Points = viewer.Points
            };

            PageTimed.Invoke(this, timedArgs);
        }
    }

    /// <summary>
    /// Uses the same amount and exponent handling as NotifyTimed, and adds a second tag, emotes and
    /// a color for PageErrored; parsing again runs before the subscriber check.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyError(ChatViewer viewer)
    {
        viewer.Metadata.TryGetValue(Module.s<string>(299680148), out string firstTag);

        int amount = ParseInt(viewer.Metadata[Module.p<string>(469429316)]);
        string currency = viewer.Metadata[Module.o<string>(-1401257453)];
        string secondTag = viewer.Metadata[Module.s<string>(-807473325)];
        int exponent = ParseInt(viewer.Metadata[Module.s<string>(34112959)]);
        // For example, amount 1234 with exponent 2 yields 12.34.
        double value = amount / PowerOf(10d, exponent);

        if (PageErrored is not null)
        {
            var erroredArgs = new PageErroredArgs
            {
                FirstTag = firstTag,
                Title = viewer.Title,
                Bio = viewer.Bio,
                Locale = viewer.Locale,
                Role = viewer.Role,
                IsPrivileged = viewer.IsPartner || viewer.IsFounder || viewer.IsStaff,
                MessageText = viewer.MessageText,
                SecondTag = secondTag,
                Amount = amount,
                Currency = currency,
                Exponent = exponent,
                Value = value,
                Emotes = viewer.Emotes,
                Badges = viewer.Badges,
                ColorHex = viewer.ColorHex ?? string.Empty,
                Points = viewer.Points
            };

            PageErrored.Invoke(this, erroredArgs);
        }
    }
}
