/*
 * Handles one incoming EventSub message from a RequestContext: it measures how long the message
 * took to arrive, parses it, and branches on its payload kind. Welcome, keepalive and notification
 * messages each call ScheduleReconnect, while a reconnect message calls Reconnect directly.
 * Welcome also stores the session into currentSession, and notifications depend on it: their
 * transport session id must match that session. A matching notification is turned into a typed
 * event through the eventTypes map and passed to DispatchEvent, which raises the handler for that
 * event's type. A Stopwatch around the whole cycle produces a final verbose timing log.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;

public partial class CacheWorker
{
    /// <summary>
    /// Runs one message through parse, routing and dispatch on the caller's thread. Handler
    /// exceptions from DispatchEvent are not caught here, so they leave this method before the
    /// timing log at the end.
    /// </summary>
    private void ProcessCycle(RequestContext context)
    {
        Stopwatch stopwatch = StartStopwatch();
        DateTime receivedAt = GetCurrentUtcTime();
        // Latency is the local UTC receive time minus the context's timestamp; for example, a
        // timestamp of 12:00:00.000 received at 12:00:00.250 gives 250 ms. Clock differences
        // between the two sources can make it negative.
        TimeSpan latency = receivedAt - context.Timestamp;

        // If the payload does not parse, it is logged with its latency and compact JSON, and the
        // method returns early. That early return also skips the stopwatch stop and the timing log
        // at the end.
        if (!EventSubMessage.TryParseMessage(context.Payload, out EventSubMessage message))
        {
            LogVerbose(logger, Module.r<string>(-1710521085));
            LogVerbose(logger, FormatTwoArguments(Module.s<string>(-860802630), latency.TotalMilliseconds, ToJsonString(context.Payload, Formatting.None, Array.Empty<JsonConverter>())));
            return;
        }

        // Keepalive messages skip this log. Every other parsed message is logged with its latency
        // and its payload serialized without indentation.
        if (!(message.Payload is KeepalivePayload))
        {
            LogVerbose(logger, FormatTwoArguments(Module.o<string>(2075795294), latency.TotalMilliseconds, ToJsonString(context.Payload, Formatting.None, Array.Empty<JsonConverter>())));
        }

        MessagePayload payload = message.Payload;

        if (payload is WelcomePayload welcome)
        {
            // The welcome session becomes currentSession. The notification branch below compares
            // each incoming transport session id against this value.
            currentSession = welcome.Session;
            RaiseDisconnected();

            // When the session reports a keepalive timeout, the reconnect delay becomes that
            // timeout plus five seconds; a timeout of 10 gives 15 seconds. Without a value, the
            // previous reconnectDelay stays. It is assigned before ScheduleReconnect runs, so any
            // use of reconnectDelay there sees this session's value.
            int? keepaliveTimeout = welcome.Session.KeepaliveTimeoutSeconds;
            if (keepaliveTimeout.HasValue)
            {
                reconnectDelay = TimeSpan.FromSeconds(keepaliveTimeout.Value + 5);
            }

            ScheduleReconnect();
        }
        else if (payload is KeepalivePayload)
        {
            // A keepalive only calls ScheduleReconnect. It carries nothing else to process.
            ScheduleReconnect();
        }
        else if (payload is ReconnectPayload)
        {
            // A reconnect message calls Reconnect at once instead of ScheduleReconnect.
            Reconnect();
        }
        else if (payload is RevocationPayload revocation)
        {
            // A revocation is only logged as an error, built from the subscription's type and
            // status between fixed text pieces. No handler is raised and the session is left
            // unchanged.
            LogErrorMessage(ConcatStringArray(new string[]
            {
                Module.o<string>(-1614972592),
                revocation.Subscription.Type,
                Module.p<string>(-609432766),
                revocation.Subscription.Status,
                Module.s<string>(551036083)
            }));
        }
        else if (payload is NotificationPayload notification)
        {
            // ScheduleReconnect runs for every notification before it is checked, including
            // notifications that are then dropped.
            ScheduleReconnect();

            // Session ids are compared with OrdinalIgnoreCase, so "ABC" and "abc" match. A
            // notification whose transport session differs from currentSession is logged at debug
            // level and dropped.
            if (!EqualsWithComparison(currentSession.Id, notification.Subscription.Transport.SessionId, StringComparison.OrdinalIgnoreCase))
            {
                LogDebug(logger, ConcatPair(Module.s<string>(-1130659656), notification.Subscription.Type));
            }
            else if (!eventTypes.TryGetValue(notification.Subscription.Type, out Type eventType))
            {
                // The subscription type is the key into eventTypes. A type with no registered CLR
                // type is logged at debug level and not dispatched.
                LogDebug(logger, ConcatPair(Module.q<string>(390005452), notification.Subscription.Type));
            }
            else
            {
                // The raw event is converted to the mapped type and dispatched synchronously, so
                // all handlers finish before the timing log below.
                object eventData = ConvertToObject(notification.Event, eventType);
                DispatchEvent(eventData);
            }
        }
        else
        {
            LogDebug(logger, ConcatPair(Module.q<string>(1958530353), message.MessageMetadata.MessageType));
        }

        // The elapsed time covers parsing, routing and every handler invoked for this message.
        StopStopwatch(stopwatch);
        LogVerbose(logger, FormatOneArgument(Module.p<string>(-196271907), GetElapsed(stopwatch).TotalMilliseconds));
    }

    /// <summary>
    /// Raises at most one event, chosen by the runtime type of eventData; the first matching case
    /// wins. The exceptions are the poll-end case, which picks one of three handlers by status, and
    /// the goal-progress case, which can raise two. Each handler is invoked only when it has
    /// subscribers, with this worker as sender and the event wrapped in its own EventArgs.
    /// </summary>
    private void DispatchEvent(object eventData)
    {
        // A null eventData matches no type pattern, so nothing is raised.
        switch (eventData)
        {
            case FollowEvent follow:
                followHandler?.Invoke(this, new FollowEventArgs(follow));
                break;
            case SubscribeEvent subscribe:
                subscribeHandler?.Invoke(this, new SubscribeEventArgs(subscribe));
                break;
            // These event types are recognized but raise no handler. They fall through to the
            // break and are discarded.
            case SubscriptionEndEvent _:
            case SubscriptionGiftEvent _:
            case SubscriptionMessageEvent _:
            case ChannelUpdateEvent _:
            case CheerEvent _:
                break;
            case RaidEvent raid:
                raidHandler?.Invoke(this, new RaidEventArgs(raid));
                break;
            case ChannelBanEvent ban:
                banHandler?.Invoke(this, new ChannelBanEventArgs(ban));
                break;
            case ModerationSource moderation:
                moderationHandler?.Invoke(this, new ModerationEventArgs(moderation));
                break;
            case ModeratorAddEvent moderatorAdd:
                moderatorAddHandler?.Invoke(this, new ModeratorAddEventArgs(moderatorAdd));
                break;
            case ModeratorRemoveEvent moderatorRemove:
                moderatorRemoveHandler?.Invoke(this, new ModeratorRemoveEventArgs(moderatorRemove));
                break;
            case CustomRewardAddEvent rewardAdd:
                customRewardAddHandler?.Invoke(this, new CustomRewardAddEventArgs(rewardAdd));
                break;
            case CustomRewardUpdateEvent rewardUpdate:
                customRewardUpdateHandler?.Invoke(this, new CustomRewardUpdateEventArgs(rewardUpdate));
                break;
            case CustomRewardRemoveEvent rewardRemove:
                customRewardRemoveHandler?.Invoke(this, new CustomRewardRemoveEventArgs(rewardRemove));
                break;
            case RewardRedemptionAddEvent redemptionAdd:
                redemptionAddHandler?.Invoke(this, new RewardRedemptionAddEventArgs(redemptionAdd));
                break;
            case RewardRedemptionUpdateEvent redemptionUpdate:
                redemptionUpdateHandler?.Invoke(this, new RewardRedemptionUpdateEventArgs(redemptionUpdate));
                break;
            case PollBeginEvent pollBegin:
                pollBeginHandler?.Invoke(this, new PollBeginEventArgs(pollBegin));
                break;
            case PollProgressEvent pollProgress:
                pollProgressHandler?.Invoke(this, new PollProgressEventArgs(pollProgress));
                break;
            case PollEndEvent pollEnd:
                // A poll end is routed by its Status string to one of three handlers: completed,
                // terminated or archived. Any other status raises nothing.
                string status = pollEnd.Status;
                if (StringsEqual(status, Module.s<string>(461083741)))
                {
                    pollCompletedHandler?.Invoke(this, new PollCompletedEventArgs(pollEnd));
                }
                else if (StringsEqual(status, Module.o<string>(1073985325)))
                {
                    pollTerminatedHandler?.Invoke(this, new PollTerminatedEventArgs(pollEnd));
                }
                else if (StringsEqual(status, Module.o<string>(550924484)))
                {
                    pollArchivedHandler?.Invoke(this, new PollArchivedEventArgs(pollEnd));
                }
                break;
            case PredictionBeginEvent predictionBegin:
                predictionBeginHandler?.Invoke(this, new PredictionBeginEventArgs(predictionBegin));
                break;
            case PredictionProgressEvent predictionProgress:
                predictionProgressHandler?.Invoke(this, new PredictionProgressEventArgs(predictionProgress));
                break;
            case PredictionLockEvent predictionLock:
                predictionLockHandler?.Invoke(this, new PredictionLockEventArgs(predictionLock));
                break;
            case PredictionEndEvent predictionEnd:
                predictionEndHandler?.Invoke(this, new PredictionEndEventArgs(predictionEnd));
                break;
            case CharityDonationEvent charityDonation:
                charityDonationHandler?.Invoke(this, new CharityDonationEventArgs(charityDonation));
                break;
            case CharityCampaignStartEvent charityStart:
                charityStartHandler?.Invoke(this, new CharityCampaignStartEventArgs(charityStart));
                break;
            case CharityProgressEvent charityProgress:
                charityProgressHandler?.Invoke(this, new CharityProgressEventArgs(charityProgress));
                break;
            case CharityCampaignStopEvent charityStop:
                charityStopHandler?.Invoke(this, new CharityCampaignStopEventArgs(charityStop));
                break;
            case GoalBeginEvent goalBegin:
                goalBeginHandler?.Invoke(this, new GoalBeginEventArgs(goalBegin));
                break;
            case GoalProgressEvent goalProgress:
                goalProgressHandler?.Invoke(this, new GoalProgressEventArgs(goalProgress));
                // Once the current amount reaches the target, the end handler also fires after the
                // progress handler. With a current amount of 100 and a target of 100 both fire;
                // with 99, only progress fires. This check runs on every such progress event, so
                // repeated progress at or above the target raises the end handler again.
                if (goalProgress.CurrentAmount >= goalProgress.TargetAmount)
                {
                    goalEndHandler?.Invoke(this, new GoalEndEventArgs(goalProgress));
                }
                break;
            case GoalEndEvent goalEnd:
                goalEndHandler?.Invoke(this, new GoalEndEventArgs(goalEnd));
                break;
            case HypeTrainBeginEvent hypeTrainBegin:
                hypeTrainBeginHandler?.Invoke(this, new HypeTrainBeginEventArgs(hypeTrainBegin));
                break;
            case HypeTrainProgressEvent hypeTrainProgress:
                hypeTrainProgressHandler?.Invoke(this, new HypeTrainProgressEventArgs(hypeTrainProgress));
                break;
            case HypeTrainEndEvent hypeTrainEnd:
                hypeTrainEndHandler?.Invoke(this, new HypeTrainEndEventArgs(hypeTrainEnd));
                break;
            case ShieldModeBeginEvent shieldModeBegin:
                shieldModeBeginHandler?.Invoke(this, new ShieldModeBeginEventArgs(shieldModeBegin));
                break;
            case ShieldModeEndEvent shieldModeEnd:
                shieldModeEndHandler?.Invoke(this, new ShieldModeEndEventArgs(shieldModeEnd));
                break;
            case ShoutoutCreateEvent shoutoutCreate:
                shoutoutCreateHandler?.Invoke(this, new ShoutoutCreateEventArgs(shoutoutCreate));
                break;
            case ShoutoutReceiveEvent shoutoutReceive:
                shoutoutReceiveHandler?.Invoke(this, new ShoutoutReceiveEventArgs(shoutoutReceive));
                break;
            case UnbanRequestCreateEvent unbanRequestCreate:
                unbanRequestCreateHandler?.Invoke(this, new UnbanRequestCreateEventArgs(unbanRequestCreate));
                break;
            case UnbanRequestResolveEvent unbanRequestResolve:
                unbanRequestResolveHandler?.Invoke(this, new UnbanRequestResolveEventArgs(unbanRequestResolve));
                break;
            case GuestStarSessionBeginEvent guestStarSessionBegin:
                guestStarSessionBeginHandler?.Invoke(this, new GuestStarSessionBeginEventArgs(guestStarSessionBegin));
                break;
            case GuestStarSessionEndEvent guestStarSessionEnd:
                guestStarSessionEndHandler?.Invoke(this, new GuestStarSessionEndEventArgs(guestStarSessionEnd));
                break;
            case GuestStarGuestUpdateEvent guestStarGuestUpdate:
                guestStarGuestUpdateHandler?.Invoke(this, new GuestStarGuestUpdateEventArgs(guestStarGuestUpdate));
                break;
            case GuestStarSettingsUpdateEvent guestStarSettingsUpdate:
                stateChangedHandler?.Invoke(this, new GuestStarSettingsUpdateEventArgs(guestStarSettingsUpdate));
                break;
            case AdBreakBeginEvent adBreakBegin:
                messageReceivedHandler?.Invoke(this, new AdBreakBeginEventArgs(adBreakBegin));
                break;
        }
    }
}
