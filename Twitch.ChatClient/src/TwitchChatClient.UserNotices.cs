/*
 * Turns parsed chat notices into typed event payloads and raises the matching handlers. Single
 * gift notices and bulk gift notices are grouped per tag-derived key in the shared entries map,
 * inside ChannelSession objects. Each session is built with RemoveEntry and ReleaseFirstItem as
 * its two callbacks, and those callbacks publish the grouped gifts and then drop the session.
 * Enqueue batches ChatEntry items through a 50 ms debounce before handing the whole list to
 * _entryListHandler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;


public partial class TwitchChatClient : TwitchChatClientBase
{
    #region Functions Private
    /// <summary>
    /// Debounces delivery, where each call restarts the timer so that only the last pending flush
    /// runs. If the previous call was 20 ms ago the delay becomes 50 - 20 = 30 ms; if it was 60 ms
    /// ago the full 50 ms is used.
    /// </summary>
    private void Enqueue(ChatEntry message)
    {
        DateTime now;
        // Cancelling the earlier token makes its Task.Delay throw, so that older task never
        // reaches the flush. Queued items are then left for the newest task to send.
        CancelSource2(cancellationSource);
        cancellationSource = CreateCancellationSource();
        int remainingDelay = 50;
        now = GetCurrentTime();
        if (now.Subtract(StartedAt).TotalMilliseconds < remainingDelay)
        {
            remainingDelay -= (int)now.Subtract(StartedAt).TotalMilliseconds;
        }
        messageQueue.Add(message);

        var token = cancellationSource.Token;
        RunTask(async () =>
        {
            await Task.Delay(remainingDelay, token);
            // Snapshots the queue so the handler receives a separate list from the one cleared
            // next.
            var items = messageQueue.ToList();
            _entryListHandler?.Invoke(this, items);
            messageQueue.Clear();
        });

        // Recorded after scheduling so the next call measures its gap from this call.
        StartedAt = now;
    }

    /// <summary>
    /// Session callback that publishes a group of gifts together: the bulk gift info goes out first
    /// when present, then every queued gift.
    /// </summary>
    private void RemoveEntry(ChannelSession ircChannel)
    {
        if (ircChannel.Session != null)
        {
            if (_userLeft != null)
            {
                _userLeft(this, ircChannel.Session);
            }
        }

        foreach (var gift in ircChannel.Messages)
        {
            if (gift == null)
            {
                continue;
            }

            // Each gift is tagged as part of the group, with the count taken from the session's
            // SessionId.
            gift.FromSubBomb = true;
            gift.SubBombCount = ircChannel.SessionId;

            if (_modeChanged != null)
            {
                _modeChanged(this, gift);
            }
        }

        // Closed and removed after publishing, so a later notice with the same key starts a fresh
        // session.
        ircChannel.Close();
        entries.Remove(ircChannel.Login);
    }

    /// <summary>
    /// Session callback that publishes only the first queued gift, as a standalone gift with a
    /// count of 1. Any other queued gifts are not raised here.
    /// </summary>
    private void ReleaseFirstItem(ChannelSession ircChannel)
    {
        SubscriptionGift st = ircChannel.Messages.FirstOrDefault();

        if (st != null)
        {
            st.FromSubBomb = false;
            st.SubBombCount = 1;
            if (_modeChanged != null)
            {
                _modeChanged(this, st);
            }
        }

        ircChannel.Close();

        entries.Remove(ircChannel.Login);
    }
    /// <summary>
    /// Handles a single gift notice by reading the recipient, tier and count tags, then queuing a
    /// SubscriptionGift on the session for its key.
    /// </summary>
    private void RegisterEntry(ChatViewer ircMessage)
    {
        #region Message Parse

        string recipientDisplayName = ircMessage.Metadata[Module.r<string>(-1530612493)];
        string recipientId = ircMessage.Metadata[Module.o<string>(1263432546)];
        string recipientUsername = ircMessage.Metadata[Module.o<string>(1378611417)];
        string id = ircMessage.Metadata[Module.q<string>(-1341488863)];
        int months = ParseInt(GetTagValue(ircMessage.Metadata, Module.r<string>(234409712)));
        int monthsGifted = ParseInt(GetTagValue(ircMessage.Metadata, Module.p<string>(-1899527897)));
        int senderCount = ParseInt(GetTagValue(ircMessage.Metadata, Module.p<string>(-1366249002)));
        string channel_name = ircMessage.Metadata[Module.o<string>(-233892777)];
        // The gift counts as anonymous when the sender's UserId matches this client's Username.
        bool is_closed = EqualsText(ircMessage.UserId, Username);

        #endregion

        ChannelSession ircChannel;

        // A missing key or a null stored value both lead to a new session, which replaces the
        // entry in the map.
        if (!entries.TryGetValue(channel_name, out ircChannel) || ircChannel == null)
        {
            ircChannel = new ChannelSession(channel_name, RemoveEntry, ReleaseFirstItem);
            entries[channel_name] = ircChannel;
        }

        // The gift starts as standalone (count 1); RemoveEntry or ReleaseFirstItem later sets its
        // final grouping.
        ircChannel.EnqueueMessage(new SubscriptionGift
        {
            UserId = ircMessage.UserId,
            UserName = ircMessage.Bio,
            DisplayName = ircMessage.Locale,
            SubTier = ToSubscriptionTier(id),
            IsAnonymous = is_closed,
            CumulativeMonths = months,
            TotalSubsGifted = senderCount,
            MonthsGifted = monthsGifted,
            FromSubBomb = false,
            SubBombCount = 1,
            RecipientUserId = recipientId,
            RecipientUsername = recipientUsername,
            RecipientDisplayName = recipientDisplayName,
            Badges = ircMessage.Badges,
        });
    }
    /// <summary>
    /// Handles a bulk gift notice, attaching a GiftSubscriptionInfo to the same per-key session map
    /// that RegisterEntry fills, so single gifts and the bulk header meet in one session.
    /// </summary>
    private void LinkEntry(ChatViewer message)
    {
        bool is_closed = EqualsText(message.UserId, Username);
        string channelName = message.Metadata[Module.r<string>(2068004365)];
        int giftCount = ParseInt(GetTagValue(message.Metadata, Module.q<string>(-2105382430)));
        int totalGifts = ParseInt(GetTagValue(message.Metadata, Module.p<string>(-805891724)));
        string tier = message.Metadata[Module.r<string>(2117743682)];

        ChannelSession ircChannel;

        if (!entries.TryGetValue(channelName, out ircChannel) || ircChannel == null)
        {
            ircChannel = new ChannelSession(channelName, RemoveEntry, ReleaseFirstItem);
            entries[channelName] = ircChannel;
        }

        ircChannel.SetSession(new GiftSubscriptionInfo
        {
            UserId = message.UserId,
            UserName = message.Bio,
            DisplayName = message.Locale,
            IsAnonymous = is_closed,
            Gifts = giftCount,
            TotalGifts = totalGifts,
            SubTier = ToSubscriptionTier(tier)
        });
    }
    /// <summary>
    /// Exits before any tag parsing when nobody is subscribed to _channelUpdated.
    /// </summary>
    private void RaiseRequested(ChatViewer message)
    {
        if (_channelUpdated == null)
        {
            return;
        }

        int cumulativeMonths = ParseInt(GetTagValue(message.Metadata, Module.q<string>(-498942358)));
        // ShareStreak is true only when the tag value equals the constant it is compared to.
        bool shareStreak = EqualsText(message.Metadata[Module.p<string>(1755504725)], Module.r<string>(1061144970));
        // StreakMonths falls back to 0 when the checked key is absent.
        int streakMonths = message.Metadata.ContainsKey(Module.r<string>(433366980)) ? ParseInt(message.Metadata[Module.o<string>(-1577646272)]) : 0;
        string tier = message.Metadata[Module.s<string>(-2036298093)];

        ResubscriptionInfo info = new ResubscriptionInfo
        {
            UserId = message.UserId,
            UserName = message.Bio,
            DisplayName = message.Locale,
            Role = message.Role,
            SubTier = ToSubscriptionTier(tier),
            CumulativeMonths = cumulativeMonths,
            ShareStreak = shareStreak,
            StreakMonths = streakMonths,
            SystemMessage = message.Title,
            Emotes = message.Emotes,
            Badges = message.Badges,
            Message = message.ColorHex ?? string.Empty
        };
        _channelUpdated(this, info);
    }
    /// <summary>
    /// Raises no event when the tier tag is missing, even if a handler is attached.
    /// </summary>
    private void RaiseRejected(ChatViewer message)
    {
        if (_errorOccurred == null)
        {
            return;
        }

        string tier;
        if (!message.Metadata.TryGetValue(Module.p<string>(954757506), out tier))
        {
            return;
        }

        SubscriptionMessage ub = new SubscriptionMessage
        {
            UserId = message.UserId,
            UserName = message.Bio,
            DisplayName = message.Locale,
            Role = message.Role,
            SubTier = ToSubscriptionTier(tier),
            SystemMessage = message.Title,
            Emotes = message.Emotes,
            Badges = message.Badges,
            Message = message.ColorHex ?? string.Empty
        };
        _errorOccurred(this, ub);
    }
    private void RaiseResponded(ChatViewer message)
    {
        string color;
        // A missing color tag is replaced by a default value, so AnnouncementColor is always set.
        if (message.Metadata.TryGetValue(Module.o<string>(-1769611057), out color) == false)
        {
            color = Module.q<string>(-1629882969);
        }

        // TryGetValue leaves messageId null when the tag is absent.
        message.Metadata.TryGetValue(Module.o<string>(-1879746040), out string messageId);

        if (_subscriptionMessage2Received != null)
        {
            SubscriptionMessage2 ub = new SubscriptionMessage2
            {
                MessageId = messageId,
                UserId = message.UserId,
                UserName = message.Bio,
                DisplayName = message.Locale,
                Role = message.Role,
                IsSubscriber = message.IsPartner || message.IsFounder,
                SystemMessage = message.Title,
                Emotes = message.Emotes,
                Badges = message.Badges,
                Message = message.ColorHex ?? string.Empty,
                MonthsSubscribed = message.Points,
                AnnouncementColor = color
            };
            _subscriptionMessage2Received(this, ub);
        }
    }
    /// <summary>
    /// Parses every tag before checking for a handler, so a missing tag read through the indexer
    /// can throw even when nothing is subscribed.
    /// </summary>
    private void RaiseCompleted(ChatViewer message)
    {
        string messageId;
        message.Metadata.TryGetValue(Module.r<string>(-623231732), out messageId);
        int baseAmount = ParseInt(GetTagValue(message.Metadata, Module.r<string>(-113765507)));
        string currencyCode = message.Metadata[Module.r<string>(942833205)];
        int exponent = ParseInt(GetTagValue(message.Metadata, Module.r<string>(-841022131)));
        // The int base is divided by a double, so the division is floating point. For example, a
        // base of 1500 with an exponent of 2 gives 1500 / 100 = 15.0.
        double amount = baseAmount / Power(10d, exponent);
        // The charity name is taken from its tag after one substring is replaced with another.
        string charityName = ReplaceText(message.Metadata[Module.p<string>(555212773)], Module.s<string>(-687119611), Module.q<string>(-1446359447));

        if (_charityDonationReceived != null)
        {
            CharityDonation donation = new CharityDonation
            {
                MessageId = messageId,
                UserId = message.UserId,
                UserName = message.Bio,
                DisplayName = message.Locale,
                Role = message.Role,
                IsSubscriber = message.IsPartner || message.IsFounder || message.IsStaff,
                SystemMessage = message.Title,
                BaseAmount = baseAmount,
                CurrencyCode = currencyCode,
                CurrencyExponent = exponent,
                DonationAmount = amount,
                CharityName = charityName,
                Badges = message.Badges,
                MonthsSubscribed = message.Points
            };
            _charityDonationReceived(this, donation);
        }
    }
    #endregion
}
