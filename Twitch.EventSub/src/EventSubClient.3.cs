/*
 * RunProbe handles one received envelope. It logs how late the envelope arrived along with the
 * serialized message, then chooses an action from the runtime type of the payload of a
 * TimingRecord built from that message. Session payloads store the session in _session, call
 * OnSessionStarted, derive _keepaliveTimeout and reset the keepalive timer. Request payloads reset
 * the timer, look up the subscription type in _eventTypes, convert the event to that type and
 * raise the matching public event. The elapsed processing time is logged last.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;

public partial class EventSubClient
{
    /// <summary>
    /// The attribute keeps the JIT from inlining this method into its callers, so it remains a
    /// separate frame in stack traces and profiles.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RunProbe(JsonEnvelope envelope)
    {
        // The stopwatch starts before any logging or dispatch, so the final figure includes
        // serialization and all subscriber handler time.
        var stopwatch = Stopwatch.StartNew();

        var receivedAt = DateTime.UtcNow;
        // The lag is the time between the envelope's ReceivedAt stamp and now. For example, an
        // envelope stamped 40ms ago gives a TotalMilliseconds of 40.
        var lag = receivedAt - envelope.ReceivedAt;
        var record = new TimingRecord(envelope.Message);
        // Formatting.None keeps the whole message on a single log line.
        _logger.Verbose(string.Format("Message received with a lag of {0}ms, processing: {1}", lag.TotalMilliseconds,
            JsonConvert.SerializeObject(envelope.Message, Formatting.None, Array.Empty<JsonConverter>())));

        // A payload that matches none of these cases falls through without resetting the keepalive
        // timer or logging a warning.
        switch (record.Payload)
        {
            case SessionState sessionState:
                // The session is stored before OnSessionStarted runs, so the hook can read the new
                // _session.
                _session = sessionState.Session;
                OnSessionStarted();
                // Five seconds of slack are added to the advertised timeout. For example,
                // KeepaliveTimeoutSeconds 10 gives 15 seconds. The timer is reset only after this
                // value is assigned.
                _keepaliveTimeout = TimeSpan.FromSeconds(sessionState.Session.KeepaliveTimeoutSeconds + 5);
                ResetKeepaliveTimer();
                break;
            case Frame _:
                ResetKeepaliveTimer();
                break;
            // Unlike the other branches, a Pane does not reset the keepalive timer.
            case Pane _:
                OnPaneReceived();
                break;
            case Request request:
                ResetKeepaliveTimer();
                // Only subscription types registered in _eventTypes are converted. Any other type
                // is logged as a warning, and the break leaves the outer switch, so no event is
                // raised.
                if (!_eventTypes.TryGetValue(request.Subscription.Type, out var eventType))
                {
                    _logger.Warning(string.Concat("Unknown subscription type ", request.Subscription.Type));
                    break;
                }

                // The event is converted to the registered CLR type, and the switch below matches
                // on that runtime type. A registered type not listed there is converted and then
                // silently dropped.
                var data = request.Event.ToObject(eventType);
                switch (data)
                {
                    // Every raise uses ?.Invoke, so a type with no subscribers is skipped.
                    // Handlers run synchronously on this thread.
                    case Resolver resolver:
                        ResolverReceived?.Invoke(this, new ResolverEventArgs(resolver));
                        break;
                    case Filter filter:
                        FilterReceived?.Invoke(this, new FilterEventArgs(filter));
                        break;
                    // These types are matched but consumed without raising any event.
                    case Batch _:
                    case Cursor _:
                    case Tracker _:
                    case Buffer _:
                    case Queue _:
                        break;
                    case Mailbox mailbox:
                        MailboxReceived?.Invoke(this, new MailboxEventArgs(mailbox));
                        break;
                    case Handle _:
                    case Gateway _:
                        break;
                    case Notifier notifier:
                        NotifierReceived?.Invoke(this, new NotifierEventArgs(notifier));
                        break;
                    case Router router:
                        RouterReceived?.Invoke(this, new RouterEventArgs(router));
                        break;
                    case Schedule schedule:
                        ScheduleReceived?.Invoke(this, new ScheduleEventArgs(schedule));
                        break;
                    case Ledger ledger:
                        LedgerReceived?.Invoke(this, new LedgerEventArgs(ledger));
                        break;
                    case Checkpoint checkpoint:
                        CheckpointReceived?.Invoke(this, new CheckpointEventArgs(checkpoint));
                        break;
                    case Receipt receipt:
                        ReceiptReceived?.Invoke(this, new ReceiptEventArgs(receipt));
                        break;
                    case Transfer transfer:
                        TransferReceived?.Invoke(this, new TransferEventArgs(transfer));
                        break;
                    case Bundle bundle:
                        BundleReceived?.Invoke(this, new BundleEventArgs(bundle));
                        break;
                    case Lease lease:
                        LeaseReceived?.Invoke(this, new LeaseEventArgs(lease));
                        break;
                    case Account account:
                        // Status is compared by exact, case-sensitive string equality. One Account
                        // type fans out to three different events, and any other status, including
                        // null, raises none of them.
                        var status = account.Status;
                        if (status == "status_a")
                            AccountChanged?.Invoke(this, new AccountChangedEventArgs(account));
                        else if (status == "status_b")
                            AccountStatusReceived?.Invoke(this, new AccountStatusEventArgs(account));
                        else if (status == "status_c")
                            AccountUpdated?.Invoke(this, new AccountUpdatedEventArgs(account));
                        break;
                    case Segment segment:
                        SegmentReceived?.Invoke(this, new SegmentEventArgs(segment));
                        break;
                    case Stage stage:
                        StageReceived?.Invoke(this, new StageEventArgs(stage));
                        break;
                    case Ticket ticket:
                        TicketReceived?.Invoke(this, new TicketEventArgs(ticket));
                        break;
                    case Banner banner:
                        BannerReceived?.Invoke(this, new BannerEventArgs(banner));
                        break;
                    case Bookmark bookmark:
                        BookmarkReceived?.Invoke(this, new BookmarkEventArgs(bookmark));
                        break;
                    case Draft draft:
                        DraftReceived?.Invoke(this, new DraftEventArgs(draft));
                        break;
                    case Tag tag:
                        TagReceived?.Invoke(this, new TagEventArgs(tag));
                        break;
                    case Badge badge:
                        BadgeReceived?.Invoke(this, new BadgeEventArgs(badge));
                        break;
                    case Vault vault:
                        VaultReceived?.Invoke(this, new VaultEventArgs(vault));
                        break;
                    case Wallet wallet:
                        WalletReceived?.Invoke(this, new WalletEventArgs(wallet));
                        break;
                    case Grant grant:
                        GrantReceived?.Invoke(this, new GrantEventArgs(grant));
                        break;
                    case Shipment shipment:
                        ShipmentReceived?.Invoke(this, new ShipmentEventArgs(shipment));
                        break;
                    case Voucher voucher:
                        VoucherReceived?.Invoke(this, new VoucherEventArgs(voucher));
                        break;
                    case Token token:
                        TokenReceived?.Invoke(this, new TokenEventArgs(token));
                        break;
                    case Invoice invoice:
                        InvoiceReceived?.Invoke(this, new InvoiceEventArgs(invoice));
                        break;
                    case Offer offer:
                        OfferReceived?.Invoke(this, new OfferEventArgs(offer));
                        break;
                    case Order order:
                        OrderReceived?.Invoke(this, new OrderEventArgs(order));
                        break;
                    case Quote quote:
                        QuoteReceived?.Invoke(this, new QuoteEventArgs(quote));
                        break;
                    case Report report:
                        ReportReceived?.Invoke(this, new ReportEventArgs(report));
                        break;
                    case Summary summary:
                        SummaryReceived?.Invoke(this, new SummaryEventArgs(summary));
                        break;
                }
                // This ends the Request branch once the inner dispatch is done, whether or not an
                // event was raised.
                break;
        }

        // If a subscriber throws, the exception escapes before this point, so the processing-time
        // log line is skipped for that message.
        stopwatch.Stop();
        _logger.Verbose(string.Format("Message processed in {0}ms", stopwatch.Elapsed.TotalMilliseconds));
    }
}
