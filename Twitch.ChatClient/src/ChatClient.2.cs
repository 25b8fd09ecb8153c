/*
 * Part of the chat client that keeps per-connection state, sets the active channel and subscribes
 * to it when credentials exist, and reports whether a channel is still in pendingOperations. It
 * also turns a message into a ViewerProfile that is filled from the current user, the stored
 * settings and the emotes found in the text. ParseTags calls ParseEmotes, which looks each word up
 * in emoteCodes first and then in each MessageHandlers entry. OnSocketClosed clears the pending
 * operations when the socket closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Twitch.Common.Models;

public partial class ChatClient : IrcClientBase
{
    #region Private fields

    private string _channel = "";
    private string displayName = "";
    private List<string> pendingLines = new List<string>();
    private readonly Dictionary<string, string> emoteCodes = new Dictionary<string, string>();
    private readonly Dictionary<string, string> settings = new Dictionary<string, string>();
    private bool autoReconnect = true;

    private bool keepAlive = true;

    private CancellationTokenSource connectCancellation = CreateCancellationSource();

    /// <summary>
    /// Starts one year before construction, not at the current time.
    /// </summary>
    private DateTime lastActivity = DateTime.UtcNow.AddYears(-1);
    private readonly List<UserChannelEventArgs> pendingSends = new List<UserChannelEventArgs>();
    private readonly Dictionary<string, RateLimitedQueue> sessions = new Dictionary<string, RateLimitedQueue>();
    private CancellationTokenSource _messageThreadCancellation = CreateCancellationSource();
    /// <summary>
    /// Starts one year before construction, like lastActivity.
    /// </summary>
    private DateTime lastReceived = DateTime.UtcNow.AddYears(-1);
    private readonly List<UserChannelEventArgs> queue = new List<UserChannelEventArgs>();

    #endregion

    #region Constructors

    public ChatClient(string webSocketAddress = "", ClientOptions chatAuthSettings = null) : base(
        webSocketAddress)
    {
        // A null argument keeps whatever Credentials the base class already holds.
        if (chatAuthSettings != null)
        {
            Credentials = chatAuthSettings;
        }
    }

    #endregion

    /// <summary>
    /// Detaches both handlers, so a later Ready or Disconnected event no longer reaches them, and
    /// drops every pending operation.
    /// </summary>
    private void OnSocketClosed(object sender, WebSocketCloseStatus e)
    {
        Ready -= OnConnectionLost;
        Disconnected -= OnSocketClosed;
        pendingOperations.Clear();
    }

    /// <summary>
    /// The channel is always stored. Subscribing happens only when Credentials is set, so a client
    /// without credentials just remembers the name.
    /// </summary>
    public void SetChannel(string channel)
    {
        _channel = channel;
        if (Credentials != null)
        {
            SubscribeChannel(Credentials, channel);
        }
    }

    public bool IsQueued(string channel)
    {
        // True when some entry in pendingOperations equals the channel exactly.
        var found = pendingOperations.FirstOrDefault(x => x == channel) != null;
        return found;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ViewerProfile ParseTags(string message)
    {
        // Gives null when the message starts with the first prefix but not with the second.
        if (StartsWithText(message, Module.ResolveOffset<string>(-346345458))
            && !StartsWithText(message, Module.ResolveOffset<string>(-1166799872)))
        {
            return null;
        }

        var userState = new ViewerProfile();
        var hasPrefix = StartsWithText(message, Module.Resolve<string>(-423413777));
        userState.IsOnline = true;
        // With the prefix, Color gets the message minus its first four characters; without it,
        // Color gets the whole message.
        userState.Color = hasPrefix ? SubstringFrom(message, 4) : message;
        userState.Login = ConcatStrings(new[]
        {
            GetUserName(currentUser), Module.ResolveShifted<string>(-1585948991),
            GetUserName(currentUser), Module.ResolveOffset<string>(474108956),
            GetUserName(currentUser), Module.Resolve<string>(560724325)
        });
        userState.Nickname = Module.ResolveCached<string>(994531378);
        userState.Motto = GetUserId(currentUser);
        userState.Bio = GetUserName(currentUser);
        userState.DisplayName = GetDisplayName(currentUser);
        userState.Language = GetUserName(currentUser);
        userState.IsModerator = true;
        userState.IsSubscriber = true;
        userState.IsStaff = true;
        userState.IsBanned = hasPrefix;
        // Reuses the value just built for Login.
        userState.ProfileImageUrl = userState.Login;

        if (settings.ContainsKey(Module.ResolveKeyed<string>(-999693863)))
        {
            userState.Website = settings[Module.ResolveCached<string>(125895869)];
        }

        // Copies every settings entry into Attributes, whether or not the website key is present.
        foreach (var keyValuePair in settings)
        {
            userState.Attributes.Add(keyValuePair.Key, keyValuePair.Value);
        }

        userState.Emotes = ParseEmotes(message);
        return userState;
    }

    /// <summary>
    /// Splits on single spaces and records each emote's start and inclusive end offset in the
    /// original message.
    /// </summary>
    private List<Emote> ParseEmotes(string message)
    {
        var emotes = new List<Emote>();
        var remaining = AsCharSpan(message);
        var position = 0;
        while (remaining.Length > 0)
        {
            var index = remaining.IndexOf(' ');
            ReadOnlySpan<char> word;
            if (index == -1)
            {
                word = remaining;
                remaining = ReadOnlySpan<char>.Empty;
            }
            else
            {
                word = remaining.Slice(0, index);
                remaining = remaining.Slice(index + 1);
            }

            var code = word.ToString();
            if (emoteCodes.TryGetValue(code, out var emoteId))
            {
                emotes.Add(CreateEmote(emoteId, code, position, position + GetLength(code) - 1));
            }
            else
            {
                // The first handler that recognises the word wins, and the break stops the rest
                // from adding a duplicate.
                foreach (var service in MessageHandlers)
                {
                    if (service.TryGetEmote(code, out var card))
                    {
                        emotes.Add(CreateThirdPartyEmote(card.Type, card.Name, card.ImageUrl, position,
                            position + GetLength(code) - 1));
                        break;
                    }
                }
            }

            // Moves to the next word's start. For "Kappa hi", Kappa spans 0..4 and position
            // becomes 6. Each extra space gives an empty word and adds one. On the last word index
            // is -1, so it adds 0 and the loop ends.
            position += index + 1;
        }

        return emotes;
    }
}
