/*
 * Turns parsed ViewerRecord messages into typed event-argument objects and raises each on its
 * handler field, and queues items behind a short delay. ThrottleEnqueue adds an item to a shared
 * list and schedules a delayed callback whose wait shrinks by the time since the last call.
 * RegisterPage and ReleaseEntry share the counters and pageLimits dictionaries, keyed by a user id
 * attribute. RegisterPage seeds both dictionaries with a count, and later ReleaseEntry calls for
 * that id count it down and then remove both entries. The other methods read record attributes,
 * parse numbers, and pass the values to their handler.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public partial class PageCache : IrcClientBase
{
    /// <summary>
    /// Adds the item to the shared list and schedules the context's callback through RunTask with a
    /// delay of at most 50 ms, reduced by the time since LastActivity.
    /// </summary>
    private void ThrottleEnqueue(_ksS4xpXrMPIdwRuizggHOUzv4jg item)
    {
        DateTime now;
        TimeSpan elapsed;
        ReloadContext context = new ReloadContext();
        context.Owner = this;
        // The current cancellation source is cancelled and replaced before scheduling, so each
        // call starts with a fresh source.
        CancelSource2(cancelSource);
        cancelSource = CreateCancellationSource();
        context.DelayMs = 50;
        now = GetUtcNow();
        elapsed = now.Subtract(LastActivity);
        // A gap shorter than the base delay is subtracted from it. For example, 20 ms since the
        // last call gives a 30 ms delay, while 50 ms or more keeps the full 50 ms.
        if (elapsed.TotalMilliseconds < context.DelayMs)
        {
            context.DelayMs -= (int)elapsed.TotalMilliseconds;
        }
        _qxFf9CH7w60eVHKN7Ml1ItyaGue.Add(item);
        RunTask(context._kretMhzaGB1C49BYY1ONUmq6IQe);
        // LastActivity is set only after scheduling, so the next call measures its gap from the
        // start of this one.
        LastActivity = now;
    }

    /// <summary>
    /// Reads the record's attributes, updates the per-user countdown that RegisterPage started, and
    /// raises requestedHandler with the parsed counts and flags.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReleaseEntry(ViewerRecord record)
    {
        string channel = record.Attributes[Module.o<string>(-642010363)];
        string sender = record.Attributes[Module.q<string>(40442814)];
        string giftId = record.Attributes[Module.r<string>(439179904)];
        int openedGifts = ParseInt(_P1zEpXM0R8XtmesDV4xbmPJ25bR(record.Attributes, Module.r<string>(192025689)));
        int gifterTotal = ParseInt(_P1zEpXM0R8XtmesDV4xbmPJ25bR(record.Attributes, Module.q<string>(18335178)));
        string gifterUserName = record.Attributes[Module.o<string>(-794904747)];
        string userId = record.Attributes[Module.o<string>(-473485317)];
        int giftCount = ParseInt(_P1zEpXM0R8XtmesDV4xbmPJ25bR(record.Attributes, Module.r<string>(-1987565970)));
        // The record counts as local when its Locale equals LookupKey.
        bool isLocal = AreEqual(record.Locale, LookupKey);
        // These defaults apply when no RegisterPage entry exists for the user id: limit 1, not
        // flagged.
        int limit = 1;
        bool isHistoryMessage = false;
        // Countdown example: after RegisterPage stores 3, the next three calls decrement the
        // counter to 2, 1 and 0, and each reports limit 3 with the flag set. The fourth call finds
        // 0, removes both entries and reports the flag clear, still with limit 3 because the limit
        // is read before removal.
        if (counters.ContainsKey(userId))
        {
            limit = pageLimits[userId];
            if (counters[userId] > 0)
            {
                counters[userId]--;
                isHistoryMessage = true;
            }
            else
            {
                counters.Remove(userId);
                pageLimits.Remove(userId);
            }
        }
        // The countdown bookkeeping above runs even when no handler is attached, because only the
        // invoke is null-conditional.
        requestedHandler?.Invoke(this, new ReleaseEventArgs
        {
            _Aw5CZeseOPe8Y2VWkx4dFx9AJl7 = record.Locale,
            UserName = record._Dzee9V5fvyLlEon1tFUAfMCi8dnA,
            DisplayName = record.Nickname,
            _72dnav3znAz98EXjNKQL07bmK4E = LookupUserProfile(giftId),
            _HwO2XxrvWcRX7Tt5MQ38Tq55AYg = isLocal,
            _aDaFZ7WmjWpcbueJCuRBhgballBA = giftCount,
            _kTf7KhND9l6FBqRJa6oRqzjSFIh = gifterTotal,
            _9xyTsy112Ev3OoxTyELboRGPzxN = openedGifts,
            _pcPSEApUMxGQ0ElBlvw3uQOVeKo = isHistoryMessage,
            _k9AJPI0ZmPWPmLyV6pyCY25gZ5D = limit,
            _OEo4yakVqcMeLpQaG2IkCoOW6ih = sender,
            _mDcMAJFUSqwiKG2apFJB5iDi5KX = gifterUserName,
            _EDISonNH2kFwRRFi3GPdAnnL9Ss = channel,
            _m2e6xOtVPxZe0ZydTZvx1RQwUVG = record.Penalties
        });
    }

    /// <summary>
    /// Stores the parsed count under the user id in both counters and pageLimits, overwriting any
    /// earlier entry, then raises loadedHandler. Later ReleaseEntry calls for the same id consume
    /// this count.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RegisterPage(ViewerRecord record)
    {
        string userId = record.Attributes[Module.s<string>(1768653701)];
        int giftCount = ParseInt(LookupChannelName(record.Attributes, Module.s<string>(2000726515)));
        int total = ParseInt(LookupChannelName(record.Attributes, Module.r<string>(-1987565970)));
        string giftId = record.Attributes[Module.q<string>(616110766)];
        bool isLocal = AreEqual(record.Locale, LookupKey);
        counters[userId] = giftCount;
        pageLimits[userId] = giftCount;
        loadedHandler?.Invoke(this, new LoadEventArgs
        {
            _Aw5CZeseOPe8Y2VWkx4dFx9AJl7 = record.Locale,
            UserName = record._Dzee9V5fvyLlEon1tFUAfMCi8dnA,
            DisplayName = record.Nickname,
            _5IY5kKJdIHfL0zRnniyqtbxZquj = isLocal,
            _RB6oyE0qYAtdjf8AEvgf9Y0Lcm = giftCount,
            _gTBzB8zR4VEw9C1eB7BA1lc6uSf = total,
            _kpGNV7YVhEBI3YRW41ZTU8LCfUA = LookupUserProfile(giftId)
        });
    }

    /// <summary>
    /// Returns before any parsing when no handler is attached, and otherwise raises faultedHandler
    /// with values parsed from the attributes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReportFault(ViewerRecord record)
    {
        if (faultedHandler == null)
        {
            return;
        }
        int giftMonthsOrTotal = ParseInt(LookupUserName(record.Attributes, Module.o<string>(1192722245)));
        // True only when one attribute equals a fixed string.
        bool isSubOrResubGiftGesture = AreEqual(record.Attributes[Module.s<string>(-1481445853)], Module.o<string>(359618464));
        // Stays 0 unless the record carries the attribute checked below.
        int priorGiftTotal = 0;
        if (record.Attributes.ContainsKey(Module.q<string>(-14826276)))
        {
            priorGiftTotal = ParseInt(record.Attributes[Module.r<string>(1318784466)]);
        }
        string id = record.Attributes[Module.q<string>(616110766)];
        // A null message text is passed as an empty string.
        faultedHandler(this, new FaultEventArgs
        {
            _Aw5CZeseOPe8Y2VWkx4dFx9AJl7 = record.Locale,
            UserName = record._Dzee9V5fvyLlEon1tFUAfMCi8dnA,
            DisplayName = record.Nickname,
            Role = record.Role,
            _72dnav3znAz98EXjNKQL07bmK4E = LookupUserProfile(id),
            _N36s0MUKdsRkbh7Ch1dQI2oILXE = giftMonthsOrTotal,
            _rpAeh8hjl1WViDpNFZ8AlnzbKlr = isSubOrResubGiftGesture,
            _DkLA6hKVmGJaXiNaf15pnw4Bobu = priorGiftTotal,
            _LCAaF6mKjq3JWNa0b5hipXiccHcA = record.Status,
            _FnbG0Ucih6Z4NAv6g9BUKZ4f4Yf = record.Badges,
            _m2e6xOtVPxZe0ZydTZvx1RQwUVG = record.Penalties,
            _gnrBhaGLko1M8slNDT9JFHaLADsA = record._iLAesuTaWUTH12IFYjDkKAcjJf ?? string.Empty
        });
    }

    /// <summary>
    /// Raises startedHandler only when a handler is attached and the record has the looked-up
    /// attribute. If either is missing, nothing is raised.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void StartPage(ViewerRecord record)
    {
        if (startedHandler == null)
        {
            return;
        }
        if (!record.Attributes.TryGetValue(Module.r<string>(439179904), out string giftId))
        {
            return;
        }
        startedHandler(this, new StartEventArgs
        {
            _Aw5CZeseOPe8Y2VWkx4dFx9AJl7 = record.Locale,
            UserName = record._Dzee9V5fvyLlEon1tFUAfMCi8dnA,
            DisplayName = record.Nickname,
            Role = record.Role,
            _72dnav3znAz98EXjNKQL07bmK4E = LookupUserProfile(giftId),
            _LCAaF6mKjq3JWNa0b5hipXiccHcA = record.Status,
            _FnbG0Ucih6Z4NAv6g9BUKZ4f4Yf = record.Badges,
            _m2e6xOtVPxZe0ZydTZvx1RQwUVG = record.Penalties,
            _gnrBhaGLko1M8slNDT9JFHaLADsA = record._iLAesuTaWUTH12IFYjDkKAcjJf ?? string.Empty
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CompletePage(ViewerRecord record)
    {
        if (completedHandler == null)
        {
            return;
        }
        // Falls back to a fixed value when the attribute is absent.
        if (!record.Attributes.TryGetValue(Module.r<string>(-796591171), out string announcementColor))
        {
            announcementColor = Module.q<string>(-656817136);
        }
        // The return value is ignored, so messageId is null when the attribute is missing.
        record.Attributes.TryGetValue(Module.s<string>(-321621862), out string messageId);
        // Here the subscriber flag combines only IsVip and IsPartner. ReportProgress and
        // CancelPage also include IsModerator.
        completedHandler(this, new _PE0I1iUpJnFafcq6exxgs8OcHV3
        {
            MessageId = messageId,
            _Aw5CZeseOPe8Y2VWkx4dFx9AJl7 = record.Locale,
            UserName = record._Dzee9V5fvyLlEon1tFUAfMCi8dnA,
            DisplayName = record.Nickname,
            Role = record.Role,
            IsSubscriber = record.IsVip || record.IsPartner,
            Color = record.Status,
            _s8FxSp5yzmceMe3fn11vlOegEXCA = record.Badges,
            Badges = record.Penalties,
            Message = record._iLAesuTaWUTH12IFYjDkKAcjJf ?? string.Empty,
            MonthsSubscribed = record.Level,
            AnnouncementColor = announcementColor
        });
    }

    /// <summary>
    /// Parses all attributes and scales the amount before checking for a handler, so the lookups
    /// run even when nobody is subscribed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReportProgress(ViewerRecord record)
    {
        record.Attributes.TryGetValue(Module.o<string>(1535881550), out string messageId);
        int baseAmount = ParseInt(record.Attributes[Module.o<string>(-932168469)]);
        string currencyCode = record.Attributes[Module.r<string>(-109634675)];
        int exponent = ParseInt(record.Attributes[Module.p<string>(1566565159)]);
        // The base amount is scaled down by a power of ten. For example, base 1250 with exponent 2
        // gives 12.5.
        double amount = (double)baseAmount / PowerOf(10.0, exponent);
        // The description is the attribute text with one fixed substring replaced by another.
        string description = ReplaceText(record.Attributes[Module.p<string>(1943127153)], Module.s<string>(1421624638), Module.o<string>(-99064688));
        if (progressedHandler == null)
        {
            return;
        }
        progressedHandler(this, new CharityDonation
        {
            MessageId = messageId,
            _Aw5CZeseOPe8Y2VWkx4dFx9AJl7 = record.Locale,
            UserName = record._Dzee9V5fvyLlEon1tFUAfMCi8dnA,
            DisplayName = record.Nickname,
            Role = record.Role,
            IsSubscriber = record.IsVip || record.IsPartner || record.IsModerator,
            Color = record.Status,
            BaseAmount = baseAmount,
            CurrencyCode = currencyCode,
            CurrencyExponent = exponent,
            _Qsy9zFUBkLlGTj6OfLY3E5fEbok = amount,
            _osF5Qlic3Oe93VoKQ1I8s3KlifG = description,
            Badges = record.Penalties,
            MonthsSubscribed = record.Level
        });
    }

    /// <summary>
    /// Parses the attributes into a CancellationEventArgs and raises cancelledHandler when one is
    /// attached.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CancelPage(ViewerRecord record)
    {
        string optionalValue = default;
        int amount = default;
        string giftId = record.Attributes[Module.o<string>(504697517)];
        int exponent = ParseInt(record.Attributes[Module.o<string>(-1085062853)]);
        string id = record.Attributes[Module.p<string>(1464708251)];
        // optionalValue is left null when the attribute is absent.
        record.Attributes.TryGetValue(Module.r<string>(-998949110), out optionalValue);
        amount = ParseInt(record.Attributes[Module.o<string>(-1153694714)]);
        // The amount is scaled the same way as in ReportProgress. For example, 500 with exponent 2
        // gives 5.
        double scaledAmount = amount / PowerOf(10.0, exponent);
        if (cancelledHandler == null)
        {
            return;
        }
        CancellationEventArgs args = new CancellationEventArgs
        {
            _tOrMLqxZmL8CdNbnywKdLtlPDNI = optionalValue,
            _Aw5CZeseOPe8Y2VWkx4dFx9AJl7 = record.Locale,
            UserName = record._Dzee9V5fvyLlEon1tFUAfMCi8dnA,
            DisplayName = record.Nickname,
            Role = record.Role,
            _LFHAjniiy0K1iqfaJACcwvFaAeX = record.IsVip || record.IsPartner || record.IsModerator,
            _ucdhn1HA0vx1ZBC2GW8S7AuPl3N = record.Status,
            _8jcmjJhZLZU4yTGRWIN3SHX989e = id,
            _o2wyCgTmFUsAz9wUi1LWo4377mY = amount,
            _fwUaI7XHQLYYi30F1WDvukWnzFn = giftId,
            _45MEJyHqO4f0qlpBtFnnV7fUb7K = exponent,
            _3S3k75ftwIaBt76CcRKmHExyoeC = scaledAmount,
            _juO9fH25Z3iv2qGyC4n6AMxrX9h = record.Badges,
            _8VsFmT5rBUGQGqu5X4Efl8z7nib = record.Penalties,
            _ROKH7ahBciez9dZf38UYjY09xim = record._iLAesuTaWUTH12IFYjDkKAcjJf ?? string.Empty,
            _BHOddokFgZPn2WDGbmlPQZrltbg = record.Level
        };
        cancelledHandler(this, args);
    }
}
