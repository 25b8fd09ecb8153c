/*
 * Keeps the connected Twitch user for a chat client built on IrcClientBase and exposes chat events
 * to subscribers. Three events (user state, notices, chat messages) store their subscribers in
 * private delegate fields. Those fields are changed through lock-free compare-and-swap helpers
 * rather than the default field-like accessors, so subscribing from several threads at once does
 * not drop anyone.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Twitch.Common.Models;

public partial class CharityClient : IrcClientBase
{
    private TwitchUser _connectedUser;

    private EventHandler<UserStateEventArgs> userStateHandler;
    private EventHandler<MessageEventArgs2> noticeHandler;
    private EventHandler<ChatMessageEventArgs> messageHandler;
    private EventHandler<List<CacheItem>> viewerListHandler;
    private EventHandler<List<CacheItem>> itemsRemovedHandler;
    private EventHandler<TimedNotice> onMessage;
    private EventHandler<StatusEventArgs> onStatus;
    private EventHandler<MessageReply> onNotification;
    private EventHandler onCompleted;
    private EventHandler<WriteRequestedEventArgs> WriteRequested;
    private EventHandler<QueryCompletedEventArgs> QueryCompleted;
    private EventHandler<StatsUpdatedEventArgs> StatsUpdated;

    private bool IsClosing;
    private bool isEnabled2;
    private bool isReadOnly;
    private int selectedIndex;
    private int itemCount;

    private const int WhisperPoolSize = 50;
    private const int ChannelPoolSize = 50;

    public TwitchUser ConnectedUser
    {
        get => _connectedUser;
        private set => _connectedUser = value;
    }

    /// <summary>
    /// Recomputed on every read by passing the current ConnectedUser to GetUserName, so it follows
    /// any later change of user.
    /// </summary>
    private string CurrentUserChatName => GetUserName(ConnectedUser);

    public event EventHandler<UserStateEventArgs> UserStateReceived
    {
        add => AddHandler(ref userStateHandler, value);
        remove => RemoveHandler(ref userStateHandler, value);
    }

    public event EventHandler<MessageEventArgs2> NoticeReceived
    {
        add => AddHandler(ref noticeHandler, value);
        remove => RemoveHandler(ref noticeHandler, value);
    }

    public event EventHandler<ChatMessageEventArgs> ChatMessageReceived
    {
        add => AddHandler(ref messageHandler, value);
        remove => RemoveHandler(ref messageHandler, value);
    }

    public event EventHandler<MessageReceivedArgs> MessageReceived;
    public event EventHandler<EntryStoredEventArgs> EntryStored;
    public event EventHandler<EntryExpiredEventArgs> EntryExpired;
    public event EventHandler<LoadCompletedEventArgs> LoadCompleted;
    public event EventHandler<ReadRequestedEventArgs> ReadRequested;
    public event EventHandler<EmoteQuery> EmotesQueried;

    /// <summary>
    /// Reads a snapshot, builds the combined delegate and swaps it in only if the field still holds
    /// that snapshot. If another thread changed the field first, CompareExchange returns that newer
    /// value, and the loop combines onto it and tries again.
    /// </summary>
    private static void AddHandler<T>(ref T handler, T value) where T : class
    {
        T current = handler;
        T previous;
        do
        {
            previous = current;
            // The casts go through object because T is only constrained to class. Combining onto a
            // null snapshot yields just value.
            T combined = (T)(object)Delegate.Combine((Delegate)(object)previous, (Delegate)(object)value);
            current = Interlocked.CompareExchange(ref handler, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    private static void RemoveHandler<T>(ref T handler, T value) where T : class
    {
        T current = handler;
        T previous;
        do
        {
            previous = current;
            // Delegate.Remove drops the last occurrence of value and gives null once no
            // subscribers remain. An absent value leaves the snapshot unchanged, so the swap
            // succeeds without effect.
            T remaining = (T)(object)Delegate.Remove((Delegate)(object)previous, (Delegate)(object)value);
            current = Interlocked.CompareExchange(ref handler, remaining, previous);
        }
        while (!ReferenceEquals(current, previous));
    }
}
