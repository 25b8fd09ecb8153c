/*
 * Takes one received channel message, parses its JSON into an EventSubMessage and branches on the
 * runtime type of its payload. Keepalive, session and notification payloads all restart a
 * keepalive timer kept elsewhere in the partial class. A session payload first installs
 * CurrentSession and a new KeepaliveTimeout. Notification payloads are converted to a CLR type
 * looked up in EventTypes by subscription type, then raised through the matching typed event.
 * Handlers run synchronously inside the timed section, so their cost shows up in the closing debug
 * log.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Diagnostics;
using Twitch.Common.Models;
using Twitch.Common.Models.Api.BanData;
using Twitch.Common.Models.Api.SubData;
using Twitch.Common.Models.Api.WhisperData;
using Twitch.Common.Models.Communication;
using Twitch.Common.Models.Events;
using Twitch.Common.Models.Sessions;
using Twitch.Common.Models.Subscriptions;
using Twitch.Common.Models.Webhook;
using Twitch.EventSub.Events;
using WebSocketSharp;

public partial class AsyncStateHolder
{
	/// <summary>
	/// Runs on the caller's thread. An exception thrown by any event handler propagates out of this
	/// method and skips the final timing log.
	/// </summary>
	private void RunStateMachine(ChannelMessage message)
	{
		// Times the whole dispatch, including every subscriber that runs, not just the parsing.
		Stopwatch stopwatch = Stopwatch.StartNew();
		DateTime now = DateTime.UtcNow;
		// Delay between the moment the message was stamped as received and the start of
		// processing. It is only logged and never changes control flow.
		TimeSpan latency = now - message.ReceivedAt;
		EventSubMessage eventSubMessage = new EventSubMessage(message.Json);
		Logger.Debug(string.Format("", latency.TotalMilliseconds, JsonConvert.SerializeObject(message.Json, Formatting.None)));
		// Payload is typed as object, so the branches below use runtime type tests. A payload
		// matching none of them falls through with no timer restart and no event.
		object payload = eventSubMessage.Payload;

		if (payload is KeepalivePayload)
		{
			// A keepalive carries no data; its only effect is to push back the timeout.
			RestartKeepaliveTimer();
		}
		else if (payload is SessionPayload sessionPayload)
		{
			CurrentSession = sessionPayload.Session;
			// The timer is stopped before the timeout changes so the restart below picks up the
			// new value. For example, a session reporting 10 seconds gives a 15 second
			// KeepaliveTimeout.
			StopKeepaliveTimer();
			KeepaliveTimeout = TimeSpan.FromSeconds(sessionPayload.Session.KeepaliveTimeoutSeconds + 5);
			RestartKeepaliveTimer();
		}
		else if (payload is ReconnectPayload)
		{
			// Unlike the other branches, this one does not touch the keepalive timer here.
			HandleReconnect();
		}
		else if (payload is NotificationPayload notification)
		{
			// A notification also counts as proof the connection is alive, so the keepalive timer
			// is reset just as for a keepalive.
			RestartKeepaliveTimer();
			// Subscription types missing from EventTypes are not deserialized at all and only
			// produce the warning in the else branch.
			if (EventTypes.TryGetValue(notification.Subscription.Type, out Type eventType))
			{
				// The raw event is converted into the mapped type, and the is-checks below then
				// pick the branch. Checks run in order, so an object matching several listed types
				// is handled by the earliest one only.
				object notificationEvent = notification.Event.ToObject(eventType);
				if (notificationEvent is ResolvedItem resolvedItem)
				{
					// The ?. means nothing happens when no handler is attached; the event args
					// simply wrap the deserialized object.
					ResolvedItemReceived?.Invoke(this, new ResolvedItemEventArgs(resolvedItem));
				}
				else if (notificationEvent is OrderRecord orderRecord)
				{
					OrderRecordReceived?.Invoke(this, new OrderRecordEventArgs(orderRecord));
				}
				else if (notificationEvent is RaidPayload raid)
				{
					RaidReceived?.Invoke(this, new RaidEventArgs(raid));
				}
				else if (notificationEvent is ActivityPayload activity)
				{
					ActivityReceived?.Invoke(this, new ActivityEventArgs(activity));
				}
				else if (notificationEvent is AlertPayload alert)
				{
					AlertReceived?.Invoke(this, new AlertEventArgs(alert));
				}
				else if (notificationEvent is NoticePayload notice)
				{
					NoticeReceived?.Invoke(this, new NoticeEventArgs(notice));
				}
				else if (notificationEvent is UpdatePayload update)
				{
					UpdateReceived?.Invoke(this, new UpdateEventArgs(update));
				}
				else if (notificationEvent is ChangePayload change)
				{
					ChangeReceived?.Invoke(this, new ChangeEventArgs(change));
				}
				else if (notificationEvent is SignalPayload signal)
				{
					SignalReceived?.Invoke(this, new SignalEventArgs(signal));
				}
				else if (notificationEvent is ReportPayload report)
				{
					ReportReceived?.Invoke(this, new ReportEventArgs(report));
				}
				else if (notificationEvent is ErrorRecord errorRecord)
				{
					ErrorRecordReceived?.Invoke(this, new ErrorRecordEventArgs(errorRecord));
				}
				else if (notificationEvent is StatusPayload status)
				{
					StatusReceived?.Invoke(this, new StatusEventArgs(status));
				}
				else if (notificationEvent is PollBeginPayload pollBegin)
				{
					PollBeginReceived?.Invoke(this, new PollBeginEvent(pollBegin));
				}
				else if (notificationEvent is ConfigSection pollProgress)
				{
					// ConfigSection objects are surfaced through PollProgressReceived.
					PollProgressReceived?.Invoke(this, new PollProgressEvent(pollProgress));
				}
				else if (notificationEvent is PollEndPayload pollEnd)
				{
					string pollStatus = pollEnd.Status;
					if (pollStatus == "")
					{
						PollEndedReceived?.Invoke(this, new PollEndedEvent(pollEnd));
					}
					else if (pollStatus == "")
					{
						PollArchivedReceived?.Invoke(this, new PollArchivedEvent(pollEnd));
					}
					else if (pollStatus == "")
					{
						PollClosedReceived?.Invoke(this, new PollClosedEvent(pollEnd));
					}
				}
				else if (notificationEvent is PredictionLockPayload predictionLock)
				{
					PredictionLockScheduledReceived?.Invoke(this, new PredictionLockScheduledEvent(predictionLock));
				}
				else if (notificationEvent is PredictionProgressPayload predictionProgress)
				{
					PredictionProgressReceived?.Invoke(this, new PredictionProgressEvent(predictionProgress));
				}
				else if (notificationEvent is PredictionLockedPayload predictionLocked)
				{
					PredictionLockedReceived?.Invoke(this, new PredictionLockedEvent(predictionLocked));
				}
				else if (notificationEvent is PredictionEndPayload predictionEnd)
				{
					PredictionEndReceived?.Invoke(this, new PredictionEnd(predictionEnd));
				}
				else if (notificationEvent is CacheEntry cacheEntry)
				{
					CacheEntryReceived?.Invoke(this, new CacheEntryEventArgs(cacheEntry));
				}
				else if (notificationEvent is SummaryPayload summary)
				{
					SummaryReceived?.Invoke(this, new SummaryEventArgs(summary));
				}
				else if (notificationEvent is DetailPayload detail)
				{
					DetailReceived?.Invoke(this, new DetailEventArgs(detail));
				}
				else if (notificationEvent is EntryPayload entry)
				{
					EntryReceived?.Invoke(this, new EntryEventArgs(entry));
				}
				else if (notificationEvent is ViewModel viewModel)
				{
					ViewModelReceived?.Invoke(this, new ViewModelEventArgs(viewModel));
				}
				else if (notificationEvent is PageState pageState)
				{
					PageReceived?.Invoke(this, new PageStateEventArgs(pageState));
					// PageReceived always fires first, and Completed follows once the page index
					// reaches the count. For example, Page 3 with PageCount 3 raises both events,
					// and Page 2 with PageCount 3 raises only PageReceived. A PageCount of 0
					// completes on any page of 0 or more.
					if (pageState.Page >= pageState.PageCount)
					{
						Completed?.Invoke(this, new CompletedEventArgs(pageState));
					}
				}
				else if (notificationEvent is CompletionPayload completion)
				{
					// Completed is shared with the PageState branch, so its subscribers see both a
					// final page and an explicit completion payload.
					Completed?.Invoke(this, new CompletedEventArgs(completion));
				}
				else if (notificationEvent is RequestPayload request)
				{
					RequestReceived?.Invoke(this, new RequestEventArgs(request));
				}
				else if (notificationEvent is ResponsePayload response)
				{
					ResponseReceived?.Invoke(this, new ResponseEventArgs(response));
				}
				else if (notificationEvent is ActionPayload action)
				{
					ActionReceived?.Invoke(this, new ActionEventArgs(action));
				}
				else if (notificationEvent is ModeratorSessionPayload moderatorSession)
				{
					ModeratorSessionReceived?.Invoke(this, new ModeratorSessionEvent(moderatorSession));
				}
				else if (notificationEvent is MemberPayload member)
				{
					MemberReceived?.Invoke(this, new MemberEventArgs(member));
				}
				else if (notificationEvent is GroupPayload group)
				{
					GroupReceived?.Invoke(this, new GroupEventArgs(group));
				}
				else if (notificationEvent is MessageBody messageBody)
				{
					MessageBodyReceived?.Invoke(this, new MessageBodyEventArgs(messageBody));
				}
				else if (notificationEvent is TargetPayload target)
				{
					TargetReceived?.Invoke(this, new TargetEventArgs(target));
				}
				else if (notificationEvent is SourcePayload source)
				{
					SourceReceived?.Invoke(this, new SourceEventArgs(source));
				}
				else if (notificationEvent is SettingPayload setting)
				{
					SettingReceived?.Invoke(this, new SettingEventArgs(setting));
				}
				else if (notificationEvent is RetryPolicy retryPolicy)
				{
					RetryPolicyReceived?.Invoke(this, new RetryPolicyEventArgs(retryPolicy));
				}
				else if (notificationEvent is LimitPayload limit)
				{
					LimitReceived?.Invoke(this, new LimitEventArgs(limit));
				}
				else if (notificationEvent is ScheduleItem scheduleItem)
				{
					ScheduleItemReceived?.Invoke(this, new ScheduleItemEventArgs(scheduleItem));
				}
				else if (notificationEvent is ProfileRecord profileRecord)
				{
					ProfileRecordReceived?.Invoke(this, new ProfileRecordEventArgs(profileRecord));
				}
			}
			else
			{
				// Unknown subscription types are logged rather than thrown, so one unmapped type
				// does not stop later messages.
				Logger.Warning(string.Format("", notification.Subscription.Type));
			}
		}

		// Stops the timer only on normal completion; every payload branch reaches this point
		// unless a handler throws.
		stopwatch.Stop();
		Logger.Debug(string.Format("", stopwatch.Elapsed.TotalMilliseconds));
	}
}
