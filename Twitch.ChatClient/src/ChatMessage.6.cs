/*
 * Holds one chat message as a Json.NET record, where each private field backs a property whose
 * JsonProperty key gives its JSON name. Besides sender, channel, badge and bits data,
 * GetMessageWithoutEmotes derives a plain-text copy of Message by cutting out the spans listed in
 * Emotes and CheerEmotes. That method only reads Message, Emotes and CheerEmotes, so they must be
 * filled, for example by deserialization, before it is called.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Serilog;
using Twitch.Common.Enums;

public class ChatMessage
{
	private bool _isInternal;
	[JsonProperty("internal")]
	public bool IsInternal { get => _isInternal; set => _isInternal = value; }
	
	private string _messageId;
	[JsonProperty("msgId")]
	public string MessageId { get => _messageId; set => _messageId = value; }
	
	private string _userId;
	[JsonProperty("userId")]
	public string UserId { get => _userId; set => _userId = value; }
	
	private string _username;
	[JsonProperty("username")]
	public string Username { get => _username; set => _username = value; }
	
	private ViewerRole _role;
	[JsonProperty("role")]
	public ViewerRole Role { get => _role; set => _role = value; }
	
	private bool _isSubscriber;
	[JsonProperty("subscriber")]
	public bool IsSubscriber { get => _isSubscriber; set => _isSubscriber = value; }
	
	private string _displayName;
	[JsonProperty("displayName")]
	public string DisplayName { get => _displayName; set => _displayName = value; }
	
	private string _color;
	[JsonProperty("color")]
	public string Color { get => _color; set => _color = value; }
	
	private string _channel;
	[JsonProperty("channel")]
	public string Channel { get => _channel; set => _channel = value; }
	
	private string _message;
	[JsonProperty("message")]
	public string Message { get => _message; set => _message = value; }

	/// <summary>
	/// Returns Message with emote spans removed. When cheerEmotesOnly is true, only the CheerEmotes
	/// spans are cut. Both lists must be non-null, because List.AddRange throws on null.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public string GetMessageWithoutEmotes(bool cheerEmotesOnly = false)
	{
		int length = 0;
		List<Emote> list = new List<Emote>();
		if (!cheerEmotesOnly)
		{
			list.AddRange(Emotes);
		}
		list.AddRange(CheerEmotes);
		// Spans are cut from the highest start index down. Each removal then only shifts text
		// after spans already handled, so the lower indexes stay valid.
		list = list.OrderByDescending(e => e._Rcw09e6AubSs9vNy7v5ag4KFeHcA()).ToList();

		string text = Message;
		foreach (Emote item in list)
		{
			// The two values act as an inclusive start and end. One extra character is taken when
			// text follows the span, which drops the separating space. Example: "hi Kappa there"
			// with 3 and 7 gives 5; 8 < 14 makes it 6, and Remove(3, 6) leaves "hi there".
			length = item._tB7EeoaZOy90nghJ2cSWDQddvKC() - item._Rcw09e6AubSs9vNy7v5ag4KFeHcA() + 1;
			if (item._tB7EeoaZOy90nghJ2cSWDQddvKC() + 1 < text.Length)
			{
				length++;
			}
			// A span starting at or past the current end of the text is skipped.
			if (item._Rcw09e6AubSs9vNy7v5ag4KFeHcA() >= text.Length)
			{
				continue;
			}
			try
			{
				// TrimEnd with an empty array trims trailing whitespace, so cutting a final span
				// leaves no dangling space.
				text = text.Remove(item._Rcw09e6AubSs9vNy7v5ag4KFeHcA(), length).TrimEnd(Array.Empty<char>());
			}
			catch (ArgumentOutOfRangeException ex)
			{
				// A span running past the text is logged with the current text and left in place,
				// and the loop goes on.
				Log.Error(ex, string.Concat("Emote Remove Issue: ", item._cNJySW2HGOQurcID1dQD5koPOAS(), " > ", item._ykXKAwMDEt6XjrEEC61APfEDZkF(), " w/ |", text, "|"));
			}
		}
		return text;
	}

	private List<Emote> _emotes;
	[JsonProperty("emotes")]
	public List<Emote> Emotes { get => _emotes; set => _emotes = value; }
	
	private int _bits;
	[JsonProperty("bits")]
	public int Bits { get => _bits; set => _bits = value; }
	
	private bool _isFirstMessage;
	[JsonProperty("firstMessage")]
	public bool IsFirstMessage { get => _isFirstMessage; set => _isFirstMessage = value; }
	
	private bool _isHypeChat;
	[JsonProperty("isHypeChat")]
	public bool IsHypeChat { get => _isHypeChat; set => _isHypeChat = value; }

	private HypeChatAmount _hypeChat;
	[JsonProperty("hypeChat")]
	public HypeChatAmount HypeChat { get => _hypeChat; set => _hypeChat = value; }
	
	private List<CheerEmote> _cheerEmotes;
	[JsonProperty("cheerEmotes")]
	public List<CheerEmote> CheerEmotes { get => _cheerEmotes; set => _cheerEmotes = value; }

	private List<ChatBadge> _badges;
	[JsonProperty("badges")]
	public List<ChatBadge> Badges { get => _badges; set => _badges = value; }
	
	/// <summary>
	/// Computed from Bits and written out as hasBits; it has no setter.
	/// </summary>
	[JsonProperty("hasBits")]
	public bool HasBits => _bits > 0;

	private bool _isHighlighted;
	[JsonProperty("isHighlighted")]
	public bool IsHighlighted { get => _isHighlighted; set => _isHighlighted = value; }
	
	private bool _isMe;
	[JsonProperty("isMe")]
	public bool IsMe { get => _isMe; set => _isMe = value; }
	
	private bool _isCustomReward;
	[JsonProperty("isCustomReward")]
	public bool IsCustomReward { get => _isCustomReward; set => _isCustomReward = value; }
	
	private bool _isAnonymous;
	[JsonProperty("isAnonymous")]
	public bool IsAnonymous { get => _isAnonymous; set => _isAnonymous = value; }
	
	private int _monthsSubscribed;
	[JsonProperty("monthsSubscribed")]
	public int MonthsSubscribed { get => _monthsSubscribed; set => _monthsSubscribed = value; }
	
	private bool _isReply;
	[JsonProperty("isReply")]
	public bool IsReply { get => _isReply; set => _isReply = value; }
	
	private ChatMessage3 _reply;
	[JsonProperty("reply")]
	public ChatMessage3 Reply { get => _reply; set => _reply = value; }
	
	private bool _isTest;
	[JsonProperty("isTest")]
	public bool IsTest { get => _isTest; set => _isTest = value; }

}
