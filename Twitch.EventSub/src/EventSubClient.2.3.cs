/*
 * Handles one received EventSub message: it logs how long the request waited since ReceivedAt
 * along with the serialized message, then branches on the payload's runtime type. A welcome
 * payload stores the session, calls OnSessionWelcome and sets the keepalive timeout. Keepalive and
 * notification payloads reset the keepalive, and a reconnect payload calls OnSessionReconnect. A
 * notification's subscription type is looked up in _eventTypes, its event is deserialized into the
 * mapped type, and the event raised depends on the resulting object's type. The total handling
 * time is logged last.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

public partial class EventSubClient
{
    /// <summary>
    /// The JIT never inlines this method, so it keeps its own frame in stack traces and profiles.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleMessage(LoadRequest request)
    {
        // This times only the handling itself, subscriber handlers included, and the result is
        // logged at the end.
        Stopwatch sw = Stopwatch.StartNew();
        DateTime initStart = DateTime.UtcNow;
        // This is the wait before handling starts. For example, if the request was received at t
        // and handling begins at t+250 ms, TotalMilliseconds is 250.
        TimeSpan initHandleStart = initStart - request.ReceivedAt;

        // create message object
        EventSubMessage messObj = new EventSubMessage(request.Message);
        // The message is logged before any branching, so even payloads that match no branch leave
        // a log entry. The wait in milliseconds and the single-line JSON are the two format
        // arguments, in that order.
        _logger.Information(string.Format(Module.s<string>(-1288534631),
                                          initHandleStart.TotalMilliseconds,
                                          JsonConvert.SerializeObject(request.Message, Formatting.None)));
        // A payload of a type that none of the four branches matches produces only the two log
        // entries.
        EventSubPayload payload = messObj.Payload;

        if (payload is SessionWelcomePayload welcome)
        {
            // _session is assigned before OnSessionWelcome runs, so anything that reads _session
            // from there sees the new session.
            _session = welcome.Session;
            OnSessionWelcome();
            // Five seconds of grace are added to the server's value, so 10 becomes 15 s. It is set
            // before ResetKeepalive, so a reset that reads _keepaliveTimeout uses the new value.
            _keepaliveTimeout = TimeSpan.FromSeconds(welcome.Session.KeepaliveTimeoutSeconds + 5);
            ResetKeepalive();
        }
        else if (payload is SessionKeepalivePayload)
        {
            // A keepalive carries no data and only restarts the keepalive.
            ResetKeepalive();
        }
        else if (payload is SessionReconnectPayload)
        {
            // Unlike the other session payloads, a reconnect does not reset the keepalive here.
            OnSessionReconnect();
        }
        else if (payload is NotificationPayload notification)
        {
            // A notification also proves the connection is alive. The reset comes before the type
            // lookup, so unknown subscription types still reset it.
            ResetKeepalive();

            Type eventType;
            // An unmapped subscription type only logs a warning, and no event is raised.
            if (!_eventTypes.TryGetValue(notification.Subscription.Type, out eventType))
            {
                _logger.Warning(string.Format(Module.u<string>(-321209185), notification.Subscription.Type));
            }
            else
            {
                // The event body is materialized as the mapped type. If the result matches none of
                // the types below, or is null, no event fires.
                object eventData = notification.Event.ToObject(eventType);

                // The checks run top to bottom and the first matching type wins, so a class
                // deriving from one tested earlier would go to the earlier branch. Each handler
                // runs synchronously here, and ?. skips events that have no subscribers.
                if (eventData is ParentNode parentNode)
                {
                    SaveCompleted?.Invoke(this, new SaveCompletedEventArgs(parentNode));
                }
                else if (eventData is ScriptAsset scriptAsset)
                {
                    ItemSelected?.Invoke(this, new ItemSelectedEventArgs(scriptAsset));
                }
                else if (eventData is ThemeAsset themeAsset)
                {
                    ShutdownRequested?.Invoke(this, new ShutdownRequestedEventArgs(themeAsset));
                }
                else if (eventData is CounterAsset counterAsset)
                {
                    ItemRemoved?.Invoke(this, new ItemRemovedEventArgs(counterAsset));
                }
                else if (eventData is LayoutAsset layoutAsset)
                {
                    LayoutLoaded?.Invoke(this, new LayoutLoadedEventArgs(layoutAsset));
                }
                else if (eventData is MenuAsset menuAsset)
                {
                    LayoutChanged?.Invoke(this, new LayoutChangedEventArgs(menuAsset));
                }
                else if (eventData is SearchAsset searchAsset)
                {
                    SearchCompleted?.Invoke(this, new SearchCompletedEventArgs(searchAsset));
                }
                else if (eventData is ProfileAsset profileAsset)
                {
                    ErrorRaised?.Invoke(this, new ErrorRaisedEventArgs(profileAsset));
                }
                else if (eventData is SortAsset sortAsset)
                {
                    SortChanged?.Invoke(this, new SortChangedEventArgs(sortAsset));
                }
                else if (eventData is RouteAsset routeAsset)
                {
                    // RouteAsset is the only type split further, by its Status string, compared
                    // with ordinal, case-sensitive ==. A status that matches none of the three
                    // values, including null, raises nothing.
                    string status = routeAsset.Status;
                    if (status == Module.p<string>(-1919602163))
                    {
                        RouteChanged?.Invoke(this, new RouteChangedEventArgs(routeAsset));
                    }
                    else if (status == Module.q<string>(-1475141669))
                    {
                        RefreshRequested?.Invoke(this, new RefreshRequestedEventArgs(routeAsset));
                    }
                    else if (status == Module.q<string>(610695880))
                    {
                        UserSignedOut?.Invoke(this, new UserSignedOutEventArgs(routeAsset));
                    }
                }
                else if (eventData is FeedAsset feedAsset)
                {
                    PageNavigated?.Invoke(this, new PageNavigatedEventArgs(feedAsset));
                }
                else if (eventData is SidebarAsset sidebarAsset)
                {
                    StyleApplied?.Invoke(this, new StyleAppliedEventArgs(sidebarAsset));
                }
                else if (eventData is FooterAsset footerAsset)
                {
                    UserSignedIn?.Invoke(this, new UserSignedInEventArgs(footerAsset));
                }
                else if (eventData is CommentAsset commentAsset)
                {
                    CommentAdded?.Invoke(this, new CommentAddedEventArgs(commentAsset));
                }
                else if (eventData is ListingNode listingNode)
                {
                    VisibilityChanged?.Invoke(this, new VisibilityChangedEventArgs(listingNode));
                }
                else if (eventData is ChapterAsset chapterAsset)
                {
                    ChapterChanged?.Invoke(this, new ChapterChangedEventArgs(chapterAsset));
                }
                else if (eventData is TagAsset tagAsset)
                {
                    ThemeChanged?.Invoke(this, new ThemeChangedEventArgs(tagAsset));
                }
                else if (eventData is AuthorAsset authorAsset)
                {
                    SectionChanged?.Invoke(this, new SectionChangedEventArgs(authorAsset));
                }
                else if (eventData is SummaryAsset summaryAsset)
                {
                    ImportFinished?.Invoke(this, new ImportFinishedEventArgs(summaryAsset));
                }
                else if (eventData is ArchiveAsset archiveAsset)
                {
                    CacheMiss?.Invoke(this, new CacheMissEventArgs(archiveAsset));
                }
                else if (eventData is DraftAsset draftAsset)
                {
                    ConnectionOpened?.Invoke(this, new ConnectionOpenedEventArgs(draftAsset));
                }
                else if (eventData is IndexAsset indexAsset)
                {
                    ContentUpdated?.Invoke(this, new ContentUpdatedEventArgs(indexAsset));
                }
                else if (eventData is GalleryAsset galleryAsset)
                {
                    ExportStarted?.Invoke(this, new ExportStartedEventArgs(galleryAsset));
                }
                else if (eventData is SitemapAsset sitemapAsset)
                {
                    SyncStarted?.Invoke(this, new SyncStartedEventArgs(sitemapAsset));
                }
                else if (eventData is CategoryAsset categoryAsset)
                {
                    FocusChanged?.Invoke(this, new FocusChangedEventArgs(categoryAsset));
                }
                else if (eventData is NavigationAsset navigationAsset)
                {
                    SyncFinished?.Invoke(this, new SyncFinishedEventArgs(navigationAsset));
                }
                else if (eventData is PreviewAsset previewAsset)
                {
                    ConnectionClosed?.Invoke(this, new ConnectionClosedEventArgs(previewAsset));
                }
                else if (eventData is ReviewAsset reviewAsset)
                {
                    DataLoaded?.Invoke(this, new DataLoadedEventArgs(reviewAsset));
                }
                else if (eventData is QuoteAsset quoteAsset)
                {
                    FilterChanged?.Invoke(this, new FilterChangedEventArgs(quoteAsset));
                }
                else if (eventData is BadgeAsset badgeAsset)
                {
                    Progress?.Invoke(this, new ProgressEventArgs(badgeAsset));
                }
                else if (eventData is NoticeAsset noticeAsset)
                {
                    RenderCompleted?.Invoke(this, new RenderCompletedEventArgs(noticeAsset));
                }
            }
        }

        // The stopwatch is stopped only after every handler has returned, so slow subscribers show
        // up in the logged time.
        sw.Stop();
        // No try/finally surrounds the handling, so this entry is not written if deserialization
        // or a handler throws.
        _logger.Information(string.Format(Module.q<string>(-475532264), sw.Elapsed.TotalMilliseconds));
    }
}
