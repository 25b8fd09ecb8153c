/*
 * Turns parsed chat profiles into typed gift, resub, subscription, reward and currency-amount
 * messages and hands them to the client's handlers. Gift notices are grouped per sender in the
 * shared sessions dictionary: each sender id maps to one RateLimitedQueue, built with Disconnect
 * and Reconnect as its callbacks. Disconnect marks every queued gift as part of a batch, while
 * Reconnect reverts the first gift to a single gift. Both then close the queue and drop it from
 * sessions, so the sender's next gift starts a new queue. The other Notify methods build one
 * message each and pass it to a handler when one is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Numerics;
using System.Runtime.CompilerServices;

public partial class TwitchIrcClient : IrcClientBase
{
    /// <summary>
    /// Callback given to each queue: raises RemovedHandler for the queue's ticket if it has one,
    /// then re-raises every queued gift flagged as batched, with the queue's Position as the batch
    /// count.
    /// </summary>
    private void Disconnect(RateLimitedQueue queue)
    {
        // A queue without a ticket skips the removal event but its gifts are still updated.
        if (queue.Ticket != null)
        {
            RemovedHandler?.Invoke(this, queue.Ticket);
        }

        // Null entries are skipped, so the count stamped on each gift comes from Position, not
        // from the number of non-null messages.
        foreach (var current in queue.Messages)
        {
            if (current != null)
            {
                current.FromSubBomb = true;
                current.SubBombCount = queue.Position;
                UpdatedHandler?.Invoke(this, current);
            }
        }

        // Closing and removing the session together means the sender id no longer resolves to this
        // queue, so RegisterSession or SubscribeSession will create a fresh one.
        queue.Close();
        sessions.Remove(queue.Name);
    }
    /// <summary>
    /// Callback given to each queue: only the first gift is re-raised, reset to a single
    /// non-batched gift with count 1; other queued gifts get no update.
    /// </summary>
    private void Reconnect(RateLimitedQueue queue)
    {
        // FirstOrDefault yields null on an empty queue, in which case no event is raised but the
        // queue is still closed and removed.
        SubGiftMessage first = queue.Messages.FirstOrDefault();
        if (first != null)
        {
            first.FromSubBomb = false;
            first.SubBombCount = 1;
            UpdatedHandler?.Invoke(this, first);
        }

        queue.Close();
        sessions.Remove(queue.Name);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]

    private void RegisterSession(ViewerProfile profile)
    {
        string recipientDisplayName = profile.Attributes[Module.Resolve<string>(784883914)];
        // A gift counts as anonymous when the profile's Motto matches the client's own ClientName.
        bool isAnonymous = IsEqualText(profile.Motto, ClientName);
        string recipientUserId = profile.Attributes[Module.ResolveOffset<string>(-1645538530)];
        string recipientUsername = profile.Attributes[Module.ResolveOffset<string>(1732626739)];
        string tier = profile.Attributes[Module.ResolveKeyed<string>(687355401)];
        int totalSubsGifted = ParseInt(GetAttribute(profile.Attributes, Module.ResolveOffset<string>(1443583900)));
        int monthsGifted = ParseInt(GetAttribute(profile.Attributes, Module.ResolveOffset<string>(-486367767)));
        int cumulativeMonths = ParseInt(GetAttribute(profile.Attributes, Module.ResolveKeyed<string>(1262595845)));
        string senderId = profile.Attributes[Module.Resolve<string>(-198051916)];
        // Every gift starts as non-batched with count 1; the queue's Disconnect or Reconnect
        // callback rewrites these flags later.
        bool fromSubBomb = false;
        int subBombCount = 1;
        RateLimitedQueue queue;
        // Get-or-create keyed by sender id, so consecutive gifts from one sender land in the same
        // queue until a callback removes it.
        if (!sessions.TryGetValue(senderId, out queue))
        {
            queue = new RateLimitedQueue(senderId, new Action<RateLimitedQueue>(this.Disconnect), new Action<RateLimitedQueue>(this.Reconnect));
            sessions[senderId] = queue;
        }
        SubGiftMessage message = new SubGiftMessage
        {
            Username = profile.Motto,
            DisplayName = profile.Bio,
            UserId = profile.UserId,
            SubTier = ToSubscriptionTier(tier),
            IsAnonymous = isAnonymous,
            TotalSubsGifted = totalSubsGifted,
            CumulativeMonths = cumulativeMonths,
            MonthsGifted = monthsGifted,
            FromSubBomb = fromSubBomb,
            SubBombCount = subBombCount,
            RecipientUserId = recipientUserId,
            RecipientUsername = recipientUsername,
            RecipientDisplayName = recipientDisplayName,
            Badges = profile.Badges
        };
        queue.Add(message);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]

    private void SubscribeSession(ViewerProfile profile)
    {
        bool isAnonymous = IsEqualText(profile.Motto, ClientName);
        string senderId = profile.Attributes[Module.Resolve<string>(-198051916)];
        int giftCount = ParseInt(GetAttribute(profile.Attributes, Module.ResolveOffset<string>(961845835)));
        int totalGifts = ParseInt(GetAttribute(profile.Attributes, Module.Resolve<string>(-600817813)));
        string tier = profile.Attributes[Module.Resolve<string>(920341485)];
        RateLimitedQueue queue;
        // The queue may not exist yet if the summary arrives before any single gift, so it is
        // created here with the same callbacks.
        if (!sessions.TryGetValue(senderId, out queue))
        {
            queue = new RateLimitedQueue(senderId, new Action<RateLimitedQueue>(this.Disconnect), new Action<RateLimitedQueue>(this.Reconnect));
            sessions[senderId] = queue;
        }
        CommunityGiftMessage message = new CommunityGiftMessage
        {
            Username = profile.Motto,
            DisplayName = profile.Bio,
            UserId = profile.UserId,
            IsAnonymous = isAnonymous,
            GiftCount = giftCount,
            TotalGifts = totalGifts,
            SubTier = ToSubscriptionTier(tier)
        };
        queue.Attach(message);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]

    private void NotifyStatus(ViewerProfile profile)
    {
        if (this.StatusHandler != null)
        {
            int streakMonths;
            // The streak length defaults to 0 when its attribute is absent, rather than being
            // parsed from a missing value.
            if (profile.Attributes.ContainsKey(Module.Resolve<string>(1367458391)))
            {
                streakMonths = ParseInt(profile.Attributes[Module.ResolveOffset<string>(1300562184)]);
            }
            else
            {
                streakMonths = 0;
            }
            string tier = profile.Attributes[Module.ResolveOffset<string>(623129486)];
            // ShareStreak is true only when the attribute's text equals the resolved comparison
            // value, as judged by IsEqualText.
            bool shareStreak = IsEqualText(profile.Attributes[Module.ResolveMasked<string>(1863622024)], Module.ResolveMasked<string>(-984121611));
            int cumulativeMonths = ParseInt(GetAttribute(profile.Attributes, Module.ResolveIndexed<string>(-1920090948)));
            ResubMessage value = new ResubMessage
            {
                Username = profile.Motto,
                DisplayName = profile.Bio,
                UserId = profile.UserId,
                Role = profile.Role,
                SubTier = ToSubscriptionTier(tier),
                CumulativeMonths = cumulativeMonths,
                ShareStreak = shareStreak,
                StreakMonths = streakMonths,
                Color = profile.Website,
                Emotes = profile.Emotes,
                Badges = profile.Badges,
                Message = (profile.Color ?? string.Empty)
            };
            StatusHandler(this, value);
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]

    private void NotifyDetails(ViewerProfile profile)
    {
        if (this.DetailsHandler != null)
        {
            string tier;
            if (profile.Attributes.TryGetValue(Module.ResolveIndexed<string>(425310029), out tier))
            {
                SubscriptionMessage message = new SubscriptionMessage
                {
                    Username = profile.Motto,
                    DisplayName = profile.Bio,
                    UserId = profile.UserId,
                    Role = profile.Role,
                    SubTier = ToSubscriptionTier(tier),
                    Color = profile.Website,
                    Emotes = profile.Emotes,
                    Badges = profile.Badges,
                    Message = (profile.Color ?? string.Empty)
                };
                this.DetailsHandler(this, message);
            }
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]

    private void NotifyRecord(ViewerProfile profile)
    {
        string rewardId;
        // TryGetValue keeps a missing reward id from failing the whole event.
        if (!profile.Attributes.TryGetValue(Module.ResolveMasked<string>(-366923214), out rewardId))
        {
            rewardId = Module.ResolveOffset<string>(1928321372);
        }
        string messageId = null;
        // Passing a pre-initialised variable does not matter here; TryGetValue itself assigns the
        // out value, the type's default when the key is missing.
        profile.Attributes.TryGetValue(Module.ResolveKeyed<string>(16644931), out messageId);
        if (this.RecordHandler != null)
        {
            RecordArgs args = new RecordArgs
            {
                MessageId = messageId,
                Username = profile.Motto,
                DisplayName = profile.Bio,
                UserId = profile.UserId,
                Role = profile.Role,
                IsSubscriber = (profile.IsSubscriber || profile.IsFounder),
                Color = profile.Website,
                Emotes = profile.Emotes,
                Badges = profile.Badges,
                Message = (profile.Color ?? string.Empty),
                Points = profile.Points,
                RewardId = rewardId
            };
            this.RecordHandler(this, args);
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]

    private void NotifyResult(ViewerProfile profile)
    {
        string messageId = null;
        profile.Attributes.TryGetValue(Module.ResolveKeyed<string>(16644931), out messageId);
        // Attribute parsing happens before the handler check, so these lookups run even when no
        // handler is attached.
        int amount = ParseInt(GetAttribute(profile.Attributes, Module.ResolveMasked<string>(-1653344246)));
        string currency = profile.Attributes[Module.ResolveIndexed<string>(444764334)];
        int exponent = ParseInt(GetAttribute(profile.Attributes, Module.Resolve<string>(1234405364)));
        // The int amount is divided by a double, so the division is not truncated: with
        // Power(10.0, 2) giving 100, an amount of 500 becomes 5.0.
        double value = amount / Power(10.0, exponent);
        // The text attribute has one resolved substring swapped for another by ReplaceText before
        // it is passed on.
        string text = ReplaceText(profile.Attributes[Module.ResolveOffset<string>(1446583307)], Module.ResolveKeyed<string>(-22027137), Module.ResolveKeyed<string>(-258487983));
        if (this.ResultHandler != null)
        {
            DonationMessage message = new DonationMessage
            {
                MessageId = messageId,
                Username = profile.Motto,
                DisplayName = profile.Bio,
                UserId = profile.UserId,
                Role = profile.Role,
                IsSubscriber = (profile.IsSubscriber || profile.IsFounder || profile.IsVip),
                Color = profile.Website,
                Amount = amount,
                Currency = currency,
                Exponent = exponent,
                Value = value,
                Text = text,
                Badges = profile.Badges,
                Points = profile.Points
            };
            this.ResultHandler(this, message);
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]

    private void NotifyFailure(ViewerProfile profile)
    {
        string messageId;
        profile.Attributes.TryGetValue(Module.Resolve<string>(293415999), out messageId);
        // Only the base amount is read before the handler check; currency, emote and exponent are
        // read only when a handler is attached.
        int baseAmount = ParseInt(profile.Attributes[Module.ResolveKeyed<string>(553213307)]);
        if (this.FailureHandler != null)
        {
            string currency = profile.Attributes[Module.Resolve<string>(1860128578)];
            string emote = profile.Attributes[Module.ResolveIndexed<string>(-703831030)];
            int exponent = ParseInt(profile.Attributes[Module.ResolveKeyed<string>(-510860500)]);
            // For example, a base amount of 100 with exponent 2 gives a currency value of 1.0,
            // assuming Power returns 100 for those arguments.
            double currencyValue = baseAmount / Power(10.0, exponent);
            ChatMessage2 message = new ChatMessage2
            {
                MessageId = messageId,
                Username = profile.Motto,
                DisplayName = profile.Bio,
                UserId = profile.UserId,
                Role = profile.Role,
                IsSubscriber = (profile.IsSubscriber || profile.IsFounder || profile.IsVip),
                Color = profile.Website,
                Emote = emote,
                BaseAmount = baseAmount,
                Currency = currency,
                CurrencyExponent = exponent,
                CurrencyValue = currencyValue,
                Emotes = profile.Emotes,
                Badges = profile.Badges,
                Message = (profile.Color ?? string.Empty),
                Points = profile.Points
            };
            this.FailureHandler(this, message);
        }
    }
}
