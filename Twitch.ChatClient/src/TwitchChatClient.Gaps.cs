using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Twitch.Common.Models;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

/// <summary>
/// The members the built TwitchChatClient fragments call that no file defines under any name
/// (gaps), written from their callers. Each says who calls it.
/// </summary>
public partial class TwitchChatClient : TwitchChatClientBase
{
    /// <summary>
    /// The constructor takes the API client the connect path (JoinChannelAsync) loads through, and
    /// the account's login and token that HandleEvent (TwitchChatClient.Login) logs in with.
    /// </summary>
    public TwitchChatClient(TwitchApiClient api, string username, string password) : base(username)
    {
        SessionState = api;
        Password = password;
    }

    // The channel joined by JoinChannelAsync (TwitchChatClient.Connect); the token HandleEvent (TwitchChatClient.Login) sends.
    private string channelName;
    private string channelId;
    private readonly string Password;
    // Set while JoinChannelAsync runs (TwitchChatClient.Connect).
    private bool isSubscribed;
    // Joined channels: RegisterViewer (TwitchChatClient.MessageDispatch) adds, SendMessageAsync (TwitchChatClient.SendMessage) sends to the first,
    // JoinChannelAsync (TwitchChatClient.Connect) clears, TwitchChatClient.Channels checks.
    private readonly List<string> Tags = new List<string>();
    // Gift grouping by channel (TwitchChatClient.UserNotices RegisterEntry/LinkEntry).
    private readonly Dictionary<string, ChannelSession> entries = new Dictionary<string, ChannelSession>();
    // Viewer batching (TwitchChatClient.UserNotices Enqueue).
    private readonly List<ChatEntry> messageQueue = new List<ChatEntry>();
    private CancellationTokenSource cancellationSource = CreateCancellationSource();
    private DateTime lastPingTime = DateTime.UtcNow.AddYears(-1);
    // Part batching (TwitchChatClient.CommandHandlers ThrottleRequest).
    private readonly List<ChatEntry> outgoingQueue = new List<ChatEntry>();
    private CancellationTokenSource cancelSource = CreateCancellationSource();
    private DateTime lastActivity;
    // USERSTATE tags (TwitchChatClient.CommandHandlers MergeHeaders, TwitchChatClient.Channels) and the emote-set emotes (TwitchChatClient.Channels).
    private readonly Dictionary<string, string> emoteSets = new Dictionary<string, string>();
    private readonly Dictionary<string, string> emoteUrls = new Dictionary<string, string>();
    // Room state read by ParseHeaders (TwitchChatClient.CommandHandlers); set by Shutdown(ChatViewer) (TwitchChatClient.CommandHandlers).
    public bool IsRestricted { get; private set; }
    public bool IsEnabled { get; private set; }
    public int ItemCount { get; private set; }
    public int Limit { get; private set; }
    public bool IsListening { get; private set; }

    private bool IsInChannel(string channel) => Tags.Contains(channel);

    /// <summary>The own PART's bookkeeping (TwitchChatClient.ViewerLeft StartPollAsync): the channel leaves the joined list.</summary>
    private Task JoinRoomAsync(string channel)
    {
        Tags.Remove(channel);
        return Task.CompletedTask;
    }

    /// <summary>Undoes JoinChannelAsync's handlers when the socket closes (as CharityClient.3 does for its copy).</summary>
    private void OnSocketClosed(object sender, WebSocketCloseStatus status)
    {
        Ready -= HandleEvent;
        Closed -= OnSocketClosed;
        Tags.Clear();
    }

    /// <summary>JoinChannelAsync (TwitchChatClient.Connect) reports a failed login with it.</summary>
    private void RaiseDisconnected() => RaiseClosed(WebSocketCloseStatus.EndpointUnavailable);

    /// <summary>
    /// The local echo of a sent message (TwitchChatClient.SendMessage SendMessageAsync) read back by the built parser, in
    /// the line form ChatViewer.ToString writes.
    /// </summary>
    private ChatViewer ParseMessage(string message)
    {
        var echo = new BadgeEmoteParser(EmotesEnabled, Plugins, CheermoteMap, BadgeMap);
        echo.NotSupported(":" + Username + "!" + Username + "@" + Username + ".tmi.twitch.tv PRIVMSG #" + Tags[0] + " :" + message);
        return echo;
    }

    // Dispatcher (TwitchChatClient.MessageDispatch HandleMessage) targets no file defines; each raises the one event left
    // without a raiser whose payload fits the line (the PART target is TwitchChatClient.ViewerLeft's StartPollAsync).
    private void HandleEventMessage(ChatViewer viewer) =>
        _replyReceived?.Invoke(this, new ReplyMessage { UserName = viewer.Bio, TargetMessageId = GetTagValue(viewer.Metadata, "target-msg-id"), Message = viewer.ColorHex });

    /// <summary>
    /// The delayed flush TwitchChatClient.CommandHandlers ThrottleRequest runs (its closure class is missing): once the delay
    /// passes uncancelled, the queued parts are raised as one list, as the join flush in TwitchChatClient.UserNotices Enqueue.
    /// </summary>
    private sealed class BadgeSyncer
    {
        public int Delay;

        public TwitchChatClient Owner;

        // Set by ThrottleRequest to the token of the source it made for this call: by the time the
        // task runs, cancelSource may already hold a later call's source.
        public CancellationToken Token;

        internal async Task SyncAsync()
        {
            await Task.Delay(Delay, Token);
            var items = Owner.outgoingQueue.ToList();
            Owner._entryListHandler2?.Invoke(Owner, items);
            Owner.outgoingQueue.Clear();
        }
    }

    private void ConnectAsync(ChatViewer viewer) =>
        _userJoined?.Invoke(this, new RawMessageEventArgs());

    // Events over the handler fields TwitchChatClient.cs declares without an event.
    public event EventHandler<List<ChatEntry>> ViewersJoined { add { _entryListHandler += value; } remove { _entryListHandler -= value; } }
    public event EventHandler<List<ChatEntry>> ViewersLeft { add { _entryListHandler2 += value; } remove { _entryListHandler2 -= value; } }
    public event EventHandler<DelayInfo> UserTimedOut { add { _delayInfoReceived += value; } remove { _delayInfoReceived -= value; } }
    public event EventHandler<PlainAlert> UserBanned { add { _plainAlertReceived += value; } remove { _plainAlertReceived -= value; } }
    public event EventHandler<ReplyMessage> MessageDeleted { add { _replyReceived += value; } remove { _replyReceived -= value; } }
    public event EventHandler ChatCleared { add { _plainEventRaised += value; } remove { _plainEventRaised -= value; } }
    public event EventHandler<SubscriptionMessage2> AnnouncementReceived { add { _subscriptionMessage2Received += value; } remove { _subscriptionMessage2Received -= value; } }
    public event EventHandler<CharityDonation> CharityDonationReceived { add { _charityDonationReceived += value; } remove { _charityDonationReceived -= value; } }
    public event EventHandler<ChatMessage> ChatMessageReceived { add { _chatMessageReceived += value; } remove { _chatMessageReceived -= value; } }
}
