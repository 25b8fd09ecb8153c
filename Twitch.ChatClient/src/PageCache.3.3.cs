/*
 * Runs an IRC-style chat client over a WebSocket: it opens the socket, logs in, requests
 * capabilities and turns incoming text frames into typed events. ConnectAsync sends the login
 * lines and the capability request, then subscribes two handlers that OnDisconnected removes
 * again, so the two run as a pair for each connection. ProcessMessageAsync splits a frame into
 * lines and picks a branch from the text before the second space. Its branches build context
 * objects through ParseCommand and ParseEmotes before emitting them. The reconnectEnabled and
 * keepAlive flags, set in ConnectAsync and in the disconnect branch, decide whether SendAsync
 * turns send failures into ERROR events or lets them propagate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.Message;
using Twitch.Common.Enums.Capabilities;
using Twitch.Common.Enums.Message;

public partial class PageCache : IrcClientBase
{
	/// <summary>
	/// Holds the value given to SetPassword; ConnectAsync sends it as the token when the URL is not
	/// the chatroom endpoint.
	/// </summary>
	private string currentChannel = "";
	private string nickname = "";
	private List<string> channelList = new List<string>();
	/// <summary>
	/// Maps a whole space-separated word to the value ParseEmotes passes to CreateTextRange; a word
	/// missing from this map yields no emote.
	/// </summary>
	private readonly Dictionary<string, string> tagLookup = new Dictionary<string, string>();
	/// <summary>
	/// Every entry here is copied into the Tags of each CommandContext that ParseCommand builds.
	/// </summary>
	private readonly Dictionary<string, string> cachedValues = new Dictionary<string, string>();
	/// <summary>
	/// Set by ConnectAsync to true only for the chatroom URL; the disconnect branch of
	/// ProcessMessageAsync can also change it.
	/// </summary>
	private bool reconnectEnabled = true;
	/// <summary>
	/// Cleared on every successful connect; while false, SendAsync catches send exceptions and
	/// reports them as ERROR events.
	/// </summary>
	private bool keepAlive = true;
	private CancellationTokenSource connectCancellation = CreateCancellationSource();
	private DateTime lastReceivedUtc = DateTime.UtcNow.AddYears(-1);
	private readonly List<RequestHandler> handlers = new List<RequestHandler>();
	private readonly ConcurrentDictionary<string, MessageBatcher> connections = new ConcurrentDictionary<string, MessageBatcher>();
	private CancellationTokenSource refreshCancellation = CreateCancellationSource();
	private DateTime lastRunTime = DateTime.UtcNow.AddYears(-1);
	private readonly List<RequestHandler> pendingRequests = new List<RequestHandler>();

	/// <summary>
	/// A null options argument leaves the base class's Configuration in place.
	/// </summary>
	public PageCache(string username = "", PageStore options = null) : base(username)
	{
		if(options != null) this.Configuration = options;
	}

	/// <summary>
	/// Returns false after emitting DISCONNECTED if the socket cannot be opened. Otherwise it sends
	/// token, username and CAP request in that order, then subscribes the handlers. Any exception
	/// clears Capabilities and is rethrown to the caller.
	/// </summary>
	public async Task<bool> ConnectAsync(string url = "", string token = "")
	{
		try
		{
			// connect to twitch servers
			if (!await this.OpenSocketAsync(url))
			{
				this.emit(ChatEvent.DISCONNECTED);
				return false;
			}

			// set disconnected flag
			this.reconnectEnabled = false;
			// Both flags start cleared; only an exact match on the chatroom URL string turns
			// reconnectEnabled back on, so any other URL counts as a secondary connection.
			this.keepAlive = false;

			// check if it is the actual chatroom, or if it is a whisper connection and set flag
			if (url == "wss://irc-ws.chat.twitch.tv:443") this.reconnectEnabled = true;

			// The chatroom login uses the token argument; any other connection uses the value
			// stored earlier by SetPassword, so SetPassword must run before connecting that way.
			if (this.reconnectEnabled)
			{
				await this.SendCommandAsync(LoginCommand.TOKEN, token);
				await this.SendCommandAsync(LoginCommand.USERNAME, this.Username);
			}
			else
			{
				await this.SendCommandAsync(LoginCommand.TOKEN, this.currentChannel);
				await this.SendCommandAsync(LoginCommand.USERNAME, this.Username);
			}

			// request twitch capabilities
			await this.SendCommandAsync(LoginCommand.CAP, "REQ :twitch.tv/tags twitch.tv/commands twitch.tv/membership");

			// set event handler
			this.LoginCompleted += this.HandleEventAsync;
			// Each successful connect adds one subscription per event; OnDisconnected removes
			// them, which keeps a later reconnect from handling every event twice.
			this.Disconnected += this.OnDisconnected;
			return true;
		} catch(Exception ex)
		{
			// clear capabilities and rethrow
			Capabilities.Clear();
			throw ex;
		}
	}

	/// <summary>
	/// Undoes the subscriptions made in ConnectAsync and forgets the acknowledged capabilities, so
	/// HasCapability reports false until the server acknowledges again.
	/// </summary>
	private void OnDisconnected(object sender, WebSocketCloseStatus status)
	{
		this.LoginCompleted -= this.HandleEventAsync;
		this.Disconnected -= this.OnDisconnected;
		this.Capabilities.Clear();
	}

	/// <summary>
	/// Replaces the whole ChannelMap: the earlier entries are cleared first, then each record is
	/// stored under the key ReadToken derives from it.
	/// </summary>
	public void SetRoomStates(List<ChannelRecord> roomstates)
	{
		// remove all the roomstates
		this.ChannelMap.Clear();


		// populate with new roomstates
		foreach( var roomstate in roomstates )
		{
			this.ChannelMap.Add( this.ReadToken(roomstate), roomstate );
		}
	}

	/// <summary>
	/// Replaces the whole UserMap in the same way, keyed by ReadSource of each entry; ParseCommand
	/// later looks broadcaster badge data up in this map.
	/// </summary>
	public void SetUserNotices(List<ChannelInfo> usernoticetags)
	{
		// remove all the usernotices
		this.UserMap.Clear();


		// populate with new usernotices tags
		foreach (var usernotice in usernoticetags)
		{
			this.UserMap.Add( this.ReadSource(usernotice), usernotice );
		}
	}

	/// <summary>
	/// Stores the value for later connects and also pushes it into Configuration when one exists.
	/// </summary>
	public void SetPassword(string pass)
	{
		this.currentChannel = pass;
		if (this.Configuration != null) this.SetChannel(this.Configuration, pass);
	}


	/// <summary>
	/// Compares whole entries with ==, so a lookup must use exactly the stored text, including the
	/// leading space that the CAP acknowledgement branch stores.
	/// </summary>
	public bool HasCapability(string cap)
	{
		return this.Capabilities.FirstOrDefault(c => c == cap) != null;
	}

	/// <summary>
	/// When keepAlive is false, any exception from SendRawAsync becomes an ERROR event tagged
	/// "CHANNEL" and the method returns normally. When it is true, exceptions reach the caller.
	/// </summary>
	public async Task SendAsync(string message)
	{
		if (!this.keepAlive)
		{
			try
			{
				if (!await this.SendRawAsync(message)) return;
			}catch(ClientOptionException ex)
			{
				this.emit(ChatEvent.ERROR, "CHANNEL", ex);
			}catch(ChatClientException<ChannelError> ex)
			{
				this.emit(ChatEvent.ERROR, "CHANNEL", ex);
			}catch(Exception ex)
			{
				this.emit(ChatEvent.ERROR, "CHANNEL", ex);
			}
			return;
		}
		await this.SendRawAsync(message);
	}

	/// <summary>
	/// A frame may carry several IRC lines separated by CRLF; a trailing CRLF produces an empty
	/// last piece, which the loop skips.
	/// </summary>
	public async Task ProcessMessageAsync(string message)
	{
		IEnumerable<string> lines = Regex.Split(message, "\r\n");
		foreach (var line in lines)
		{
			// if empty, go to next message
			if (line == "") continue;

			//if more than 1 space:
			//	if index of second space greater 0:
			//		command is everything before , might be uppercase -> lower
			//	make everithing after command lowercase

			int spaceIndex;
			// If locating the second space throws, spaceIndex becomes -1 and the whole line is
			// used as the command.
			try{ spaceIndex = StringUtils.GetIndexOccurenceInString(line, ' ', 2);}catch{ spaceIndex = -1;}
			string command = spaceIndex > 0 ? line.Substring(0, spaceIndex) : line;
			// normalized keeps the command's original case and lowercases only the rest. With no
			// second space, the whole line is lowercased, so later matching runs on lowercase
			// text.
			string normalized = spaceIndex > 0 ? command + line.Substring(spaceIndex).ToLower() : line.ToLower();
			string commandKey = command;

			// Named cases compare the full command text, so they match only when the text before
			// the second space is exactly that label; every other line goes to default.
			switch (commandKey)
			{
				// Matches only this exact acknowledgement text with the capabilities in this
				// order; any other CAP line falls to default.
				case ":tmi.twitch.tv CAP" when line == ":tmi.twitch.tv CAP * ACK :twitch.tv/membership twitch.tv/tags twitch.tv/commands":
					this.CapabilitiesAcknowledged = true;
					this.Capabilities.Add(" CAP * ACK :twitch.tv/membership twitch.tv/tags twitch.tv/commands");
					break;
				case "GLOBALUSERSTATE":
					if (this.LogEnabled)
						this.emit(ChatEvent.LOG, ChatEvent.NOTICE, this.Username + " received GLOBALUSERSTATE");
					break;
				case "RECONNECT":
					this.emit(ChatEvent.LOG, ChatEvent.NOTICE, this.Username + " received RECONNECT");
					break;
				// ParseCommand returns null for slash text that is not an action. That case, and
				// any other null, moves on to the suspension check and then to the plain
				// regex-extracted notice.
				case "NOTICE":
					CommandContext noticeData = this.ParseCommand(normalized, command);
					if (noticeData != null)
					{
						noticeData.Notice = this.ParseUserNotice(normalized);
						noticeData.IsSystem = noticeData.Notice != null && noticeData.Notice.Details != null
								&& noticeData.Notice.Details.Kind;
						// A template's Text replaces the raw text only when a template exists for
						// the NoticeId and its Text is not null.
						this.emit(ChatEvent.NOTICE, this.NoticeTemplates.TryGetValue(noticeData.NoticeId, out NoticeTemplate tempValue) ? tempValue?.Text ?? noticeData.RawText : noticeData.RawText,noticeData);
						break;
					}
					// A suspended-channel notice is reported as UNSUBSCRIBE for this client's own
					// username instead of as a NOTICE.
					if (normalized.IndexOf(":msg_channel_suspended") != -1)
					{
						this.emit(ChatEvent.UNSUBSCRIBE, this.Username, this.Username, null);
						break;
					}
					this.emit(ChatEvent.NOTICE, StringUtils.GetRegexMatch(normalized, ChatPatterns.NOTICE), null);
					break;
				case "USERSTATE":
					// Builds the user state from the name read off the line; founder and
					// subscriber come only from badge names and are false when there are no
					// badges.
					var userstateMsg = CreateUserState(ReadName(normalized));
					userstateMsg.Source = ParseRoomState(normalized);
					userstateMsg.IsMod = userstateMsg.Source != null &&
						userstateMsg.Source.Details != null && userstateMsg.Source.Details.IsModerator;

					//legacy props
					if (userstateMsg.Source != null && userstateMsg.Source.Notice != null 
					&& userstateMsg.Source.Notice.BadgeNames != null && userstateMsg.Source.Notice.BadgeNames.Count > 0)
					{
						userstateMsg.IsFounder = (userstateMsg.Source.Notice.BadgeNames.IndexOf("founder") != -1);
						userstateMsg.IsSubscriber = (userstateMsg.Source.Notice.BadgeNames.IndexOf("subscriber") != -1);
					} else
					{
						userstateMsg.IsFounder = false;
						userstateMsg.IsSubscriber = false;
					}
					userstateMsg.Sender = ReadName(normalized);
					// With no Details, or a UserType equal to this value, the else branch treats
					// the user as broadcaster and also stores the resulting title in Broadcaster.
					if (userstateMsg.Source != null && userstateMsg.Source.Details != null && userstateMsg.Source.Details.UserType != Module.p<string>(-971018383))
					{
						userstateMsg.IsBroadcaster = ReadRole(ReadName(normalized)) == ViewerRole.BROADCASTER;
						var role = ReadViewerRole(ReadName(normalized));
						switch (role)
						{
							case ViewerRole.BROADCASTER:
								userstateMsg.Title = Module.r<string>(760835906) + StripPrefix(ReadName(normalized), this.ChannelName);
								break;
							case ViewerRole.VIP:
								userstateMsg.Title = Module.r<string>(4940158) + StripPrefix(ReadName(normalized), this.ChannelName);
								break;
							default:
								userstateMsg.Title = StripPrefix(ReadName(normalized), this.ChannelName);
								break;
						}
					} else
					{
						userstateMsg.IsBroadcaster = true;
						userstateMsg.Title = Module.r<string>(760835906) + Module.r<string>(277268152) + this.ChannelName;
						//set broadcaster
						this.Broadcaster = userstateMsg.Title;
					}
					// The Id is joined from the read name and fixed parts, and MessageId below
					// copies it.
					userstateMsg.Id = ConcatParts(new[] { ReadName(normalized), Module.p<string>(-713559965), ReadName(normalized), Module.p<string>(109017165), ReadName(normalized), Module.q<string>(-1700511831) });
					userstateMsg.MessageType = Module.p<string>(-1627177918);
					userstateMsg.UserId = ReadViewerId(ReadName(normalized));
					userstateMsg.Login = ReadName(normalized);
					userstateMsg.MessageId = userstateMsg.Id;
					userstateMsg.DisplayName = ReadViewerName(ReadName(normalized));
					// Each user state gets a fresh GUID tag, and then every entry of this.Tags is
					// copied after it.
					userstateMsg.Tags.Add(Module.q<string>(-1085088217), Guid.NewGuid().ToString());
					this.Tags.TryGetValue(Module.s<string>(1773317530), out this.Nonce);
					foreach (var tag in this.Tags)
						userstateMsg.Tags.Add(tag.Key, tag.Value);
					userstateMsg.Emotes = this.ParseEmotes(line);

					// USERSTATE is emitted first, and NamesList follows for the same name with no
					// payload.
					this.emit(ChatEvent.USERSTATE, ReadName(normalized), userstateMsg);
					this.emit(ChatEvent.NamesList, ReadName(normalized), null);
					break;
				//join chat
				case "ROOMSTATE":
					this.emit(ChatEvent.ROOMSTATE, ReadName(normalized), new RoomState(normalized));
					break;
				// The checks below run in order and each one breaks on its first hit, so moving
				// one can change which event a line produces.
				default:
					// this indicates that th bot is joining, recieved always before NAMES
					if (normalized.IndexOf(Module.p<string>(-1209690479)) != -1)
					{
						if (this.LogEnabled)
							this.emit(ChatEvent.LOG, ChatEvent.JOINED, command.Substring(1), null);
						this.emit(ChatEvent.JOINED, command.Substring(1), null);
						break;
					}

					if (normalized.IndexOf(Module.r<string>(-1842088659)) != -1)
					{
						if (this.LogEnabled) this.emit(ChatEvent.LOG, ChatEvent.CHAT, MessageKind.SystemText, Severity.Info);
						// The channel is the first '#' followed by letters, digits or underscores;
						// when there is none, only the log event (if enabled) fires.
						var match = Regex.Match(normalized, "#[0-9a-zA-Z_]+");
						if (match.Success)
							this.emit(ChatEvent.CHAT, match.Value, MessageKind.SystemText, Severity.Info);
						break;
					}
					if(normalized.IndexOf(Module.r<string>(-5179978)) != -1)
					{
						var matchStr = System.Text.RegularExpressions.Regex.Match (normalized, "#[0-9a-zA-Z_]+");
						if (matchStr.Success)
							this.emit(ChatEvent.CLEARCHAT, matchStr.Value, MessageKind.SystemText, Severity.Info);
						break;
					}
					//targeting ._ a msg. Needs to be after room clears
					if (normalized.IndexOf(Module.q<string>(1735987698)) != -1)
					{
						this.emit(ChatEvent.MESSAGE, MessageTarget.Room, MessageScope.All, MessageKind.ProtocolViolation, MessageAction.Delete);
						break;
					}
					if (normalized.IndexOf(Module.r<string>(690124284)) != -1)
					{
						break;
					}

					// All patterns are evaluated up front, but only the first successful one in
					// the order below is acted on.
					var React_Match = Regex.Match(normalized, ChatPatterns.REACTION);
					var Usernotice_Match = Regex.Match(normalized, ChatPatterns.USERNOTICE);
					var Toggelmsg_Match = Regex.Match(normalized, ChatPatterns.TOGGLEMSG);
					var ModePlus_Match = Regex.Match(normalized, Module.s<string>(-566790161));
					var ModeMinus_Match = Regex.Match(normalized, Module.q<string>(852145491));
					var List_Match = Regex.Match(normalized, ChatPatterns.JOINLEAVE);
					var MessageMatch = Regex.Match(normalized, ChatPatterns.MESSAGE);
					var UserProps_Match = Regex.Match(normalized, ChatPatterns.USERPROPS);
					var CapsReq_Match = Regex.Match(normalized, ChatPatterns.CAPSREQ);
					var Disconnected_Match = Regex.Match(normalized, Module.r<string>(459276294));

					if(Disconnected_Match.Success)
					{
						// With exactly one capture group, the flag records whether the captured
						// name is this client's Username; only then are both flags cleared, and
						// keepAlive otherwise keeps its value.
						if (Disconnected_Match.Groups.Count == 2) this.reconnectEnabled = Disconnected_Match.Groups[1].Value == this.Username;
						if (this.reconnectEnabled)
						{
							this.reconnectEnabled = false;
							this.keepAlive = false;
						}
						break;
					}
					if (React_Match.Success)
					{
						// The captured group must be at least six characters long, because its
						// first six are dropped before togelFilter checks the rest.
						if (this.togelFilter(React_Match.Groups[1].Value.Substring(6), new[] { Module.q<string>(-1446238431) }))
						{
							var rn = this.ParseUserNotice(normalized);
							if (rn != null) this.emit(ChatEvent.REACTION_INITIAL,
								StringUtils.GetRegexMatch(normalized, ChatPatterns.EMOTEONLYONECHAR),
								new ReactionData(rn.Reaction.Value));
						}
						break;
					}
					if (Usernotice_Match.Success)
					{
						if (this.togelFilter(Usernotice_Match.Groups[1].Value.Substring(6), new[] { Module.p<string>(-1516515909) }))
						{
							var un = this.ParseUserNotice(normalized);
							if (un != null) this.emit(ChatEvent.USERNOTICE, un.Details != null ? un.Details.Kind : Module.p<string>(-521365157), un);
						}
						break;
					}
					if (Toggelmsg_Match.Success)
					{
						if (this.togelFilter(Toggelmsg_Match.Groups[1].Value.Substring(6), new[] { Module.s<string>(902924346) }))
						{
							var at = this.ParseCommand(normalized, command);
							if (at != null)
							{
								at.Source = this.ParseRoomState(normalized);
								this.emit(ChatEvent.Action, Option.Of<string>(at.Id), at);
							}
						}
						break;
					}
					if (ModePlus_Match.Success)
					{
						if (this.togelFilter(ModePlus_Match.Groups[1].Value.Substring(6), new[] { Module.p<string>(-437449461) }))
						{
							var mp = this.ParseCommand(normalized, command);
							if (mp != null) this.emit(ChatEvent.MODP, mp.Id[0],
								Module.p<string>(-971018383), mp);
						}
						break;
					}

					if (ModeMinus_Match.Success)
					{
						if(this.togelFilter(ModeMinus_Match.Groups[1].Value.Substring(6), new[] { Module.q<string>(-1527603246) }))
						{
							var mm = this.ParseCommand(normalized, command);
							if (mm != null) this.emit(ChatEvent.MODM, mm.Id[0],
								Module.p<string>(-971018383), mm);
						}
						break;
					}
					if (List_Match.Success)
					{
						// For join and leave lines, group 3 with '>' removed is cut to its first
						// character before filtering.
						if (this.togelFilter(List_Match.Groups[3].Value.Replace(">", "").Substring(0, 1), new[] { Module.p<string>(-1229664170) }))
						{
							var mm = this.ParseCommand(normalized, command);
							if (mm != null) this.emit(ChatEvent.NamesList, mm.Id[0],
								Module.p<string>(-971018383), mm);
						}
						break;
					}
					if (MessageMatch.Success)
					{
						if (this.togelFilter(MessageMatch.Groups[1].Value, new[] { Module.q<string>(-971018383) }))
						{
							// Message lines parse the text with the channel prefix removed and
							// pass the sender name as the second argument, which ParseCommand only
							// uses to set HasChannel.
							var mm = this.ParseCommand(StripPrefix(normalized, this.ChannelName), ReadName(normalized));
							if (mm != null) this.emit(ChatEvent.MESSAGE, mm.Id[0],
								Module.p<string>(-521365157), mm);
						}
						break;
					}
					if (UserProps_Match.Success)
					{
						if (this.togelFilter(UserProps_Match.Groups[1].Value.Substring(6), new[] { Module.p<string>(-971018383) }))
						{
							var mm = this.ParseCommand(StripPrefix(normalized, this.ChannelName), ReadName(normalized));
							if (mm != null) this.emit(ChatEvent.USERSTATE, mm.Id[0],
								mm);
						}
						break;
					}
					if (CapsReq_Match.Success)
					{
						if (this.togelFilter(CapsReq_Match.Groups[1].Value.Substring(6), new[] { Module.p<string>(-971018383) }))
						{
							// CAPREQ fires once for each parsed capability whose Name equals a
							// stored capability entry.
							foreach (var Str in ReadCapabilities(normalized))
							{
								foreach (var cap in this.Capabilities)
									if (cap == Str.Name) this.emit(ChatEvent.CAPREQ, Str.Name,
										Str.Value);
							}
						}
					}
					// The CAPREQ branch has no break, so a capability line also reaches this
					// UNKNOWN event; every other matched branch breaks before it.
					this.emit(ChatEvent.UNKNOWN, normalized);
					break;
			}
		}
	}

	/// <summary>
	/// Logs the command with the value replaced by asterisks for the token. It writes key,
	/// separator and value followed by a newline, so a null value sends the key and separator
	/// alone.
	/// </summary>
	public async Task SendCommandAsync(string key, string value = null)
	{
		this.Log(Module.q<string>(-1091347256) + key + Module.r<string>(368331205) + (key == LoginCommand.TOKEN ? "****" : value));
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(key + Module.q<string>(-1141821303));
		stringBuilder.AppendLine(value);

		await WriteLineAsync(stringBuilder.ToString());

	}

	/// <summary>
	/// Returns null for slash text that is not an action. Identity fields come from CurrentViewer
	/// rather than from the message. Founder, subscriber and moderator are set true, and the
	/// channel argument only decides HasChannel.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private CommandContext ParseCommand(string message, string channel)
	{
		// slash commands other than actions are not echoed
		if (StartsWithText(message, Module.s<string>(-1196743884)) && !StartsWithText(message, Module.q<string>(761182625))) return null;

		var o = new CommandContext();

		var is_action = StartsWithText(message, Module.r<string>(593868208));

		o.Tags[Module.q<string>(-1085088217)] = Guid.NewGuid().ToString();
		o.IsFounder = true;

		// For an action, Message becomes what SubstringFrom returns from offset 4; other text is
		// kept whole.
		o.Message = is_action ? SubstringFrom(message, 4) : message;
		o.Id = ConcatParts(new[] { ReadName(CurrentViewer), Module.p<string>(-713559965), ReadName(CurrentViewer), Module.p<string>(109017165), ReadName(CurrentViewer), Module.q<string>(-1700511831) });

		o.MessageType = Module.p<string>(-1627177918);
		o.UserId = ReadViewerId(CurrentViewer);
		o.Login = ReadName(CurrentViewer);
		o.DisplayName = ReadViewerName(CurrentViewer);
		o.Sender = ReadName(CurrentViewer);
		o.IsBroadcaster = ReadViewerRole(CurrentViewer) == ViewerRole.BROADCASTER;
		o.IsSubscriber = true;
		o.IsMod = true;
		o.IsAction = is_action;
		o.HasChannel = !IsNullOrEmptyText(channel);

		ChannelInfo usernotice;
		// Badge data is added only for a broadcaster, and only when UserMap holds this key and its
		// first user entry exists.
		if (o.IsBroadcaster && this.UserMap.TryGetValue(Module.p<string>(931594295), out usernotice))
		{
			var badgeInfo = ReadUsers(usernotice).FirstOrDefault();
			if (badgeInfo != null)
				o.Badges.Add(CreateAuthRequest(ReadSource(usernotice), ReadUserName(badgeInfo), ReadUserId(badgeInfo)));
		}

		o.MessageId = o.Id;

		if(this.cachedValues.ContainsKey(Module.q<string>(-1098086219)))
			o.Nonce = this.cachedValues[Module.s<string>(1773317530)];
		foreach(var tag in this.cachedValues)
			o.Tags.Add(tag.Key, tag.Value);

		o.Emotes = this.ParseEmotes(message);

		return o;
	}

	/// <summary>
	/// Walks space-separated words and records each word found in tagLookup with its start offset.
	/// For "hi kappa", "hi" starts at 0, count grows by pos + 1 = 3, and "kappa" starts at 3.
	/// </summary>
	private List<Emote> ParseEmotes(string message)
	{
		List<Emote> output = new List<Emote>();

		//find and process emotes in message
		//get position of blank space in message to parse emotecodes
		var subMsg = AsCharSpan(message);
		// The offset is counted in chars of the message as passed in, which is the raw line for
		// USERSTATE and the lowercased line for commands parsed from ProcessMessageAsync.
		var pos = subMsg.IndexOf(' ');
		int count = 0;

		ReadOnlySpan<char> _emoteWord = ReadOnlySpan<char>.Empty;

		// On the last word pos is -1, so count gains 0 and the slice becomes empty, which ends the
		// loop; an empty message never enters it.
		while(subMsg.Length > 0)
		{
			_emoteWord = pos != -1 ? subMsg.Slice(0, pos) : subMsg;
			//find match in emotes dictionary and display position accordingly
			var word = _emoteWord.ToString();
			string resMatch;

			if(this.tagLookup.TryGetValue(word, out resMatch))
				output.Add((Emote)CreateTextRange(resMatch, word, count, count + TextLength(word) - 1));

			//set start of search for next emotecode
			subMsg = pos != -1 ? subMsg.Slice(pos + 1) : ReadOnlySpan<char>.Empty;
			//adjust count and pos according to slice
			count += pos + 1;
			pos = subMsg.IndexOf(' ');
		}
		return output;
	}

	/// <summary>
	/// The name is lowercased and its CR and LF are removed so it stays on one IRC line. JOINED is
	/// emitted only when SendRawAsync reports success.
	/// </summary>
	public async Task<bool> JoinAsync(string username)
	{
		string joinString = IrcCommand.JOIN + Module.r<string>(-1565188939) + StripLineBreaks(username.ToLower());
		if(await this.SendRawAsync(joinString))
		{
			this.emit(ChatEvent.JOINED, username.ToLower());
			return true;
		}
		return false;
	}

	public async Task<bool> WhisperAsync(string username, string message)
	{
		// The username is only lowercased here; SendMessageAsync strips line breaks from the
		// combined target.
		return await this.SendMessageAsync(Module.r<string>(-1550483033) + username.ToLower(), message);
	}

	public async Task<bool> SendMessageAsync(string channel, string message)
	{
		// Channel and message are each stripped of CR and LF. The sent-message event carries
		// SenderName and fires only after a successful send.
		if (await this.SendRawAsync(IrcCommand.PRIVMSG + Module.r<string>(-183469782) + StripLineBreaks(channel) + Module.r<string>(767739111) + StripLineBreaks(message)))
		{
			emit(Module.s<string>(546671229), this.SenderName, channel, message);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null for null input; otherwise every carriage return and line feed is removed.
	/// </summary>
	private static string StripLineBreaks(string text)
	{
		return text?.Replace("\r", "").Replace("\n", "");
	}
}
