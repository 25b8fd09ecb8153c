/*
 * Handles one queued socket message by timing it, then branching on the concrete payload type.
 * Welcome, reconnect and keepalive payloads update the shared session and keepAliveTimeout fields
 * and call ScheduleReconnect, RaiseDisconnected or Disconnect. Revocations are only logged.
 * Notifications are turned into typed event objects through typeCache and passed to the matching
 * handler field. Handlers run synchronously inside this method, so their run time is counted in
 * the final processing figure.
 */
using System;
using Newtonsoft.Json;

public partial class TwitchEventSubClient
{
    /// <summary>
    /// A payload that matches none of the if-else branches below does nothing except produce the
    /// two verbose timing logs.
    /// </summary>
    private void ProcessMessage(ChannelMessage messageToProcess)
    {
        var messageProcessingTime = StartStopwatch();
        var messageReceivedAtTime = GetCurrentTime();
        // Queue delay is the receive time minus the timestamp stamped on the message when it was
        // enqueued; for example, a timestamp 250 ms before now gives 250 in the log below.
        var messageQueuedLength = messageReceivedAtTime - messageToProcess.timestamp;
        var baseMessage = new EventSubMessage(messageToProcess.payload);

        // The payload is serialised to single-line JSON with no converters. Arguments are
        // evaluated before the call, so this serialisation happens on every message whatever the
        // logger does with it.
        LogVerbose(Logger, FormatTwo("Message Queued: {0}ms Message JSON: {1}", messageQueuedLength.TotalMilliseconds, ToJsonString(messageToProcess.payload, Formatting.None, Array.Empty<JsonConverter>())));

        // Only the first matching branch runs because this is an if-else chain on the payload's
        // runtime type.
        object payload = baseMessage.Payload;

        if (payload is WelcomePayload welcome)
        {
            session = welcome.Session;
            RaiseDisconnected();
            // Five seconds of margin are added to the server's keepalive interval, so a value of
            // 10 gives a 15-second timeout.
            keepAliveTimeout = TimeSpan.FromSeconds(welcome.Session.KeepaliveTimeoutSeconds + 5);
            // Runs after keepAliveTimeout is set, so the scheduled reconnect uses the new timeout.
            ScheduleReconnect();
        }
        else if (payload is ReconnectPayload)
        {
            // A reconnect payload only calls Disconnect here. The session field is left untouched
            // until the next welcome payload replaces it.
            Disconnect();
        }
        else if (payload is MessagePayloadKeepalive)
        {
            // Each keepalive calls ScheduleReconnect again with the current keepAliveTimeout.
            ScheduleReconnect();
        }
        else if (payload is RevocationPayload revocation)
        {
            // Logs the revoked subscription's type and status, joined with three fixed text
            // pieces.
            Logger.Error(string.Concat(new string[]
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
            Type eventType;
            // typeCache maps the subscription type string to the CLR type used for deserialising
            // the event. An unknown type skips dispatch and goes to the debug log in the else
            // branch.
            if (typeCache.TryGetValue(notification.Subscription.Type, out eventType))
            {
                // The switch below checks the runtime type of this result in order, and the first
                // case that matches wins. A null result matches no type pattern, so no handler is
                // raised.
                var eventData = ToObject(notification.Event, eventType);

                switch (eventData)
                {
                    case Selection selection:
                        // Every handler call uses ?. so that a handler field with no subscribers
                        // is skipped silently. If a handler throws, the exception leaves this
                        // method before the processing time is logged.
                        itemSelectedHandler?.Invoke(this, new ItemSelectedArgs(selection));
                        break;

                    case UserProfile userProfile:
                        orderCancelledHandler?.Invoke(this, new OrderCancelledArgs(userProfile));
                        break;

                    case ErrorReport errorReport:
                        listRefreshedHandler?.Invoke(this, new ListRefreshedArgs(errorReport));
                        break;

                    case ChannelBanEvent channelBanEvent:
                        playlistUpdatedHandler?.Invoke(this, new PlaylistUpdatedArgs(channelBanEvent));
                        break;

                    case ModeratorEventInfo moderatorEventInfo:
                        otherHandler1?.Invoke(this, new ModeratorActionArgs(moderatorEventInfo));
                        break;

                    case ImageTile imageTile:
                        chatSentHandler?.Invoke(this, new ChatSentArgs(imageTile));
                        break;

                    case TextBlock textBlock:
                        taskStartedHandler?.Invoke(this, new TaskStartedArgs(textBlock));
                        break;

                    case FileEntry fileEntry:
                        otherHandler2?.Invoke(this, new FileReceivedArgs(fileEntry));
                        break;

                    case ErrorDetails errorDetails:
                        errorOccurredHandler?.Invoke(this, new ErrorOccurredArgs(errorDetails));
                        break;

                    case AccountInfo accountInfo:
                        vendorUpdatedHandler?.Invoke(this, new VendorUpdatedArgs(accountInfo));
                        break;

                    case OrderItem orderItem:
                        notebookSavedHandler?.Invoke(this, new NotebookSavedArgs(orderItem));
                        break;

                    case PaymentRecord paymentRecord:
                        reportGeneratedHandler?.Invoke(this, new ReportGeneratedArgs(paymentRecord));
                        break;

                    case ProfileChange profileChange:
                        profileUpdatedHandler?.Invoke(this, new ProfileUpdatedArgs(profileChange));
                        break;

                    case InvoiceLine invoiceLine:
                        userLoggedInHandler?.Invoke(this, new UserLoggedInArgs(invoiceLine));
                        break;

                    case LoginAttempt loginAttempt:
                        // Only three status values raise an event, and each goes to a different
                        // handler. Any other status falls through to break without raising
                        // anything.
                        var status = loginAttempt.Status;
                        if (AreEqual(status, Module.r<string>(202339426)))
                        {
                            ticketClosedHandler?.Invoke(this, new TicketClosedArgs(loginAttempt));
                        }
                        else if (AreEqual(status, Module.u<string>(-198336038)))
                        {
                            otherHandler3?.Invoke(this, new LoginAttemptArgs(loginAttempt));
                        }
                        else if (AreEqual(status, Module.u<string>(-1310116883)))
                        {
                            dataSyncedHandler?.Invoke(this, new DataSyncedArgs(loginAttempt));
                        }
                        break;

                    case SessionToken sessionToken:
                        cartUpdatedHandler?.Invoke(this, new CartUpdatedArgs(sessionToken));
                        break;

                    case TagGroup tagGroup:
                        commentAddedHandler?.Invoke(this, new CommentAddedArgs(tagGroup));
                        break;

                    case NotificationMessage notificationMessage:
                        stockChangedHandler?.Invoke(this, new StockChangedArgs(notificationMessage));
                        break;

                    case ProductReview productReview:
                        productAddedHandler?.Invoke(this, new ProductAddedArgs(productReview));
                        break;

                    case ReportFilter reportFilter:
                        shipmentDispatchedHandler?.Invoke(this, new ShipmentDispatchedArgs(reportFilter));
                        break;

                    case ScheduleEntry scheduleEntry:
                        otherHandler4?.Invoke(this, new ScheduleChangedArgs(scheduleEntry));
                        break;

                    case UploadJob uploadJob:
                        imageUploadedHandler?.Invoke(this, new ImageUploadedArgs(uploadJob));
                        break;

                    case WorkflowStep workflowStep:
                        inviteSentHandler?.Invoke(this, new InviteSentArgs(workflowStep));
                        break;

                    case ShipmentStatus shipmentStatus:
                        orderPlacedHandler?.Invoke(this, new OrderPlacedArgs(shipmentStatus));
                        break;

                    case Invoice invoice:
                        // The booking handler is always raised first. The target handler is then
                        // raised only when CurrentAmount is at least TargetAmount: 100 against 100
                        // raises both, while 99 against 100 raises only the first.
                        bookingConfirmedHandler?.Invoke(this, new BookingConfirmedArgs(invoice));
                        if (invoice.CurrentAmount >= invoice.TargetAmount)
                        {
                            otherHandler5?.Invoke(this, new TargetReachedArgs(invoice));
                        }
                        break;

                    case Customer customer:
                        // A Customer uses the same otherHandler5 field and TargetReachedArgs type
                        // as the Invoice threshold path, so those subscribers receive both kinds.
                        otherHandler5?.Invoke(this, new TargetReachedArgs(customer));
                        break;

                    case Subscription subscription:
                        subscriptionRenewedHandler?.Invoke(this, new SubscriptionRenewedArgs(subscription));
                        break;

                    case Wallet wallet:
                        refundIssuedHandler?.Invoke(this, new RefundIssuedArgs(wallet));
                        break;

                    case Vendor vendor:
                        paymentFailedHandler?.Invoke(this, new PaymentFailedArgs(vendor));
                        break;

                    case Reminder reminder:
                        progressChangedHandler?.Invoke(this, new ProgressChangedArgs(reminder));
                        break;

                    case Comment comment:
                        sessionExpiredHandler?.Invoke(this, new SessionExpiredArgs(comment));
                        break;

                    case Notebook notebook:
                        shoutoutHandler?.Invoke(this, new ShoutoutEventArgs(notebook));
                        break;

                    case Playlist playlist:
                        profileViewedHandler?.Invoke(this, new ProfileViewedArgs(playlist));
                        break;

                    case Gallery gallery:
                        downloadFinishedHandler?.Invoke(this, new DownloadFinishedArgs(gallery));
                        break;

                    case CategoryInfo categoryInfo:
                        categoryChangedHandler?.Invoke(this, new CategoryChangedArgs(categoryInfo));
                        break;

                    case Ticket ticket:
                        photoTaggedHandler?.Invoke(this, new PhotoTaggedArgs(ticket));
                        break;

                    case Basket basket:
                        // ScheduleReconnect runs before the handler, so it still happens even if a
                        // subscriber throws.
                        ScheduleReconnect();
                        otherHandler6?.Invoke(this, new BasketChangedArgs(basket));
                        break;

                    case Invitation invitation:
                        reviewPostedHandler?.Invoke(this, new ReviewPostedArgs(invitation));
                        break;

                    case Photo photo:
                        noteSavedHandler?.Invoke(this, new NoteSavedArgs(photo));
                        break;

                    case Note note:
                        messageReceivedHandler?.Invoke(this, new GalleryOpenedArgs(note));
                        break;
                }
            }
            else
            {
                // An unmatched subscription type is reported only at debug level and is otherwise
                // ignored.
                LogDebug(Logger, ConcatTwo("Topic not found for subscription type: ", notification.Subscription.Type));
            }
        }

        // The stopwatch covers deserialisation and every handler invocation above, not just the
        // parsing.
        StopStopwatch(messageProcessingTime);
        var processDuration = GetElapsed(messageProcessingTime);
        LogVerbose(Logger, FormatOne("Message Processing took: {0}ms", processDuration.TotalMilliseconds));
    }
}
