/*
 * Builds the client's side of a chat session: it stores the channel and user name, then connects,
 * sends text, and turns the connected user's own outgoing text into a parsed message. That parsed
 * message takes the user's identity from ConnectedUser, its tags from badgeMap, and its emote list
 * from ParseEmotes. ParseEmotes checks each word against emoteUrls first and then against every
 * Extensions provider. OnSocketClosed detaches the RunMessageLoop and close handlers and empties
 * ActiveSubscriptions, which is the list IsUserIgnored searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class CharityClient : IrcClientBase
{
    #region Fields

    private string channelName = "";
    private string displayName = "";
    private List<string> pendingNames = new List<string>();
    private readonly Dictionary<string, string> emoteUrls = new Dictionary<string, string>();
    private readonly Dictionary<string, string> badgeMap = new Dictionary<string, string>();
    private bool isEnabled = true;
    private bool shouldReconnect = true;
    private CancellationTokenSource messageCancelSource = Utils.GetCts();
    /// <summary>
    /// Starts a year in the past so that any comparison against it sees a long gap until real
    /// activity is recorded.
    /// </summary>
    private DateTime lastActivityTime = DateTime.UtcNow.AddYears(-1);
    private readonly List<CacheItem> pendingMessages = new List<CacheItem>();
    private readonly Dictionary<string, int> entryCounts = new Dictionary<string, int>();
    private readonly Dictionary<string, int> entryLimits = new Dictionary<string, int>();
    private CancellationTokenSource cancelSource = Utils.GetCts();
    private DateTime lastPollTime = DateTime.UtcNow.AddYears(-1);
    private readonly List<CacheItem> pendingRequests = new List<CacheItem>();

    #endregion Fields

    public CharityClient(string accessToken = "", ClientOptions api = null)
        : base(accessToken)
    {
        // A null api keeps whatever ConnectionOptions the base constructor left in place.
        if (api != null)
            ConnectionOptions = api;
    }

    #region Public Methods

    public async Task<bool> JoinChannelAsync(string channel = "", string username = "")
    {
        channelName = channel;
        displayName = username;
        // Registration runs before the connection is awaited, and the method returns true whatever
        // the connection outcome.
        ConnectAndRegister();
        await EstablishConnectionAsync().ConfigureAwait(false);
        return true;
    }

    private void OnSocketClosed(object sender, WebSocketCloseStatus status)
    {
        // Both handlers are detached here, so a later join must attach them again.
        LoggedIn -= RunMessageLoop;
        Closed2 -= OnSocketClosed;
        ActiveSubscriptions.Clear();
    }

    public void SendMessage(string message)
    {
        if (ConnectionOptions != null)
            Send(ConnectionOptions, message);
    }

    public bool IsUserIgnored(string username)
    {
        // Matching is exact and case-sensitive string equality, and an empty list always yields
        // false.
        var match = ActiveSubscriptions.FirstOrDefault(ig => ig == username);
        return (match != null);
    }

    public async Task SendMessageAsync(string message)
    {
        await Send(_wsClientInstance, message).ConfigureAwait(false);
    }

    private IrcMessage ParseMessage(string message)
    {
        IrcMessage parsedMessage = null;
        // Text that holds the first marker but not the second produces no message, and callers get
        // null.
        if (message.Contains(Module.q<string>(-1375892491)) && !message.Contains(Module.o<string>(125387569)))
            return null;

        parsedMessage = new IrcMessage();

        bool hasMarker = message.Contains(Module.r<string>(-963273884));
        parsedMessage.IsLocal = true;
        // When the action marker is present, the first four characters are dropped from the text
        // and IsAction is set to match.
        parsedMessage.Text = hasMarker ? message.Substring(4) : message;
        // The prefix repeats the login three times, joined by fixed separators, and Source copies
        // it.
        parsedMessage.Prefix = string.Concat(
            ConnectedUser.Login, Module.r<string>(739728530),
            ConnectedUser.Login, Module.s<string>(-1742504887),
            ConnectedUser.Login, Module.s<string>(1279512199));
        parsedMessage.Command = Module.o<string>(-1437431584);
        parsedMessage.UserId = ConnectedUser.Id;
        parsedMessage.Username = ConnectedUser.Login;
        parsedMessage.DisplayName = ConnectedUser.DisplayName;
        parsedMessage.Login = ConnectedUser.Login;
        parsedMessage.IsValid = true;
        parsedMessage.IsSelf = true;
        parsedMessage.IsParsed = true;
        parsedMessage.IsAction = hasMarker;
        parsedMessage.Source = parsedMessage.Prefix;

        if (badgeMap.ContainsKey(Module.s<string>(552112079)))
            parsedMessage.Badge = badgeMap[Module.o<string>(-420299293)];

        // Every badge entry is copied into Tags, not only the one used for Badge.
        foreach (var kvp in badgeMap)
            parsedMessage.Tags.Add(kvp.Key, kvp.Value);

        parsedMessage.Emotes = ParseEmotes(message);
        return parsedMessage;
    }

    /// <summary>
    /// Finds all emotes in the parsed message and adds them to a list.
    /// </summary>
    /// <param name="unparsedMessage">The raw message.</param>
    /// <returns>A list of emotes in the message.</returns>
    private List<Emote> ParseEmotes(string unparsedMessage)
    {
        var messageEmotes = new List<Emote>();
        var messageToSplit = Utils.GetMessageSpan(unparsedMessage);
        int position = 0;
        int spaceIdx = 0;
        string emoteName;
        string emoteId;

        while (messageToSplit.Length > 0)
        {
            // Words are split on single spaces only, so two spaces in a row yield an empty word
            // that matches nothing.
            spaceIdx = messageToSplit.IndexOf(' ');
            var wordSpan = ReadOnlySpan<char>.Empty;
            if (spaceIdx != -1)
            {
                wordSpan = messageToSplit.Slice(0, spaceIdx);
                messageToSplit = messageToSplit.Slice(spaceIdx + 1);
            }
            else
            {
                wordSpan = messageToSplit;
                messageToSplit = ReadOnlySpan<char>.Empty;
            }

            emoteName = wordSpan.ToString();

            // Local emote ids take priority, and extension providers are asked only when no local
            // id exists. The first provider that matches wins.
            if (emoteUrls.TryGetValue(emoteName, out emoteId))
                messageEmotes.Add(new TwitchEmote(emoteId, emoteName, position, (position + Utils.GetCharCount(emoteName) - 1)));
            else
            {
                foreach (var emote in Extensions)
                {
                    if (emote.TryGetEmote(emoteName, out var pairedEmote))
                    {
                        messageEmotes.Add(new ThirdPartyEmote(
                            pairedEmote.Type, pairedEmote.Name, pairedEmote.ImageUrl,
                            position, (position + Utils.GetCharCount(emoteName) - 1)));
                        break;
                    }
                }
            }

            // Advances past the word and its space; for "hi Kappa", Kappa starts at 3 and, with a
            // count of 5, ends at 7. On the last word, spaceIdx is -1, so the position does not
            // change.
            position += spaceIdx + 1;
        }

        return messageEmotes;
    }

    #endregion Public Methods
}
