/*
 * Dispatches each incoming ViewerProfile to one handler, chosen by comparing its Nickname against
 * a fixed series of command values. Afterwards, if the message has a ReceivedAt time and the
 * client is registered, it logs the time elapsed since LastSeenAt along with whichever of two
 * attribute ids is present. Three handlers here build event arguments from the profile's fields
 * and attributes, and each invokes its event only when a subscriber exists. GetAttribute supplies
 * attribute values that are null when a key is absent.
 */
using System;
using System.Collections.Generic;

public partial class ChatClient : IrcClientBase2
{
	protected override void HandleMessage(ViewerProfile message)
	{
		string command = message.Nickname;
		// A null Nickname skips dispatch entirely but still reaches the timing log below.
		if (command != null)
		{
			// The comparisons run in order and only the first match runs; a Nickname matching none
			// of them is ignored without error.
			if (TextEquals(command, Module.r<string>(-1011973962)))
			{
				HandleNumericReply(message);
			}
			else if (TextEquals(command, Module.q<string>(-325435402)))
			{
				StopSession(message);
			}
			else if (TextEquals(command, Module.r<string>(-653388701)))
			{
				RunReceiveLoopAsync(message);
			}
			else if (TextEquals(command, Module.o<string>(-1643729707)))
			{
				RaiseLoaded(message);
			}
			else if (TextEquals(command, Module.r<string>(921164113)))
			{
				HandleIncomingMessage(message);
			}
			else if (TextEquals(command, Module.q<string>(305096207)))
			{
				SendDiagnostics(message);
			}
			else if (TextEquals(command, Module.o<string>(-1340551826)))
			{
				RaiseStatusChanged(message);
			}
			else if (TextEquals(command, Module.p<string>(-971624105)))
			{
				RaiseItemChanged(message);
			}
			else if (TextEquals(command, Module.o<string>(1688201967)))
			{
				RouteWhisperMessage(message);
			}
			else if (TextEquals(command, Module.q<string>(652889463)))
			{
				// This is the only branch that does not pass the message on.
				Disconnect();
			}
			else if (TextEquals(command, Module.s<string>(-763394235)))
			{
				RouteIncomingMessage(message);
			}
			else if (TextEquals(command, Module.s<string>(1576470137)))
			{
				ParseFields(message);
			}
			else if (TextEquals(command, Module.s<string>(1191708689)))
			{
				MergeHeaders(message);
			}
			else if (TextEquals(command, Module.r<string>(2067025781)))
			{
				DispatchCommand(message);
			}
			else if (TextEquals(command, Module.q<string>(1447405458)))
			{
				RunPollLoopAsync(message);
			}
		}

		// These checks run after dispatch, so IsRegistered is read as the chosen handler left it.
		if (message.ReceivedAt == default(DateTime))
		{
			return;
		}
		if (!IsRegistered)
		{
			return;
		}

		DateTime now = GetCurrentUtcTime();
		// Elapsed time is measured from LastSeenAt; ReceivedAt only gates the log. For example, a
		// LastSeenAt 250 ms before now puts 250 into elapsedText.
		TimeSpan elapsed = now - message.LastSeenAt;
		string elapsedText = FormatText(Module.s<string>(1711780104), elapsed.TotalMilliseconds);

		string messageId;
		string otherId;
		// The first attribute key wins; if neither key is present, nothing is logged.
		if (message.Attributes.TryGetValue(Module.o<string>(-1465389777), out messageId))
		{
			LogVerbose(IrcClientBase2.Log, ConcatStrings(new string[] { Module.o<string>(1723869953), username, Module.p<string>(1206919139), messageId, elapsedText, Module.o<string>(1295854121) }));
		}
		else if (message.Attributes.TryGetValue(Module.s<string>(-347337103), out otherId))
		{
			LogVerbose(IrcClientBase2.Log, ConcatStrings(new string[] { Module.o<string>(1723869953), username, Module.r<string>(718902294), otherId, elapsedText, Module.p<string>(1007081198) }));
		}
	}

	/// <summary>
	/// Returns null when the key is absent, where the dictionary indexer would throw.
	/// </summary>
	private string GetAttribute(Dictionary<string, string> attributes, string key)
	{
		string value;
		attributes.TryGetValue(key, out value);
		return value;
	}

	private void RaiseStatusChanged(ViewerProfile message)
	{
		// With no subscriber, the method returns before any attribute parsing.
		if (statusChanged == null)
		{
			return;
		}

		string messageId;
		// messageId stays null when the attribute is missing.
		message.Attributes.TryGetValue(Module.o<string>(-1465389777), out messageId);

		HypeChatAmount hypeChat = null;
		string amount;
		// HypeChat details are built only when the amount attribute exists; otherwise hypeChat
		// stays null and IsHypeChat ends up false.
		if (message.Attributes.TryGetValue(Module.p<string>(1626269128), out amount))
		{
			string levelName = GetAttribute(message.Attributes, Module.q<string>(-1750483006));
			// Level is the level name's position in KnownCommands plus one, so index 0 gives 1 and
			// index 2 gives 3. A name that is not found (IndexOf returns -1) also gives 1.
			// IsSystemMessage is true only when its attribute parses to exactly 1.
			int levelIndex = KnownCommands.IndexOf(levelName);
			hypeChat = new HypeChatAmount()
			{
				Amount = ParseInt(amount),
				CanonicalAmount = ParseInt(GetAttribute(message.Attributes, Module.q<string>(-133157887))),
				Currency = GetAttribute(message.Attributes, Module.q<string>(853635623)),
				Exponent = ParseInt(GetAttribute(message.Attributes, Module.p<string>(1187245032))),
				IsSystemMessage = ParseInt(GetAttribute(message.Attributes, Module.o<string>(746025355))) == 1,
				Level = levelIndex == -1 ? 1 : levelIndex + 1
			};
		}

		// IsSubscriber is true if the profile is either a moderator or a subscriber. IsAnonymous
		// compares Timezone, used here as the user id, against a stored value.
		ChatMessage chatMessage = new ChatMessage()
		{
			IsInternal = message.IsFollower,
			MessageId = messageId,
			UserId = message.Timezone,
			NameColor = message.Color,
			Role = message.Role,
			IsSubscriber = message.IsModerator || message.IsSubscriber,
			DisplayName = message.BadgeText,
			Color = message.Language,
			Channel = message.Notes,
			Message = message.Text,
			IsHighlighted = message.IsMuted,
			IsMe = message.IsBlocked,
			IsFollowing = message.IsFollowing,
			IsAnonymous = TextEquals(message.Timezone, _KIShZh3bNJ5aC6r7eDNQBabyVUeA),
			IsReply = message.IsLinked,
			Reply = message.Membership,
			Bits = message.RetryCount,
			IsFirstMessage = message.IsOnline,
			Sessions = message.Sessions,
			CheerEmotes = message.Purchases,
			Badges = message.ChatMessages,
			Metadata = message.Metadata,
			IsTest = message.IsVerified,
			IsHypeChat = hypeChat != null,
			HypeChat = hypeChat
		};

		statusChanged.Invoke(this, new StatusChangedEventArgs(chatMessage));
	}

	private void RaiseItemChanged(ViewerProfile message)
	{
		if (itemChanged == null)
		{
			return;
		}

		string messageId;
		// The message id is read from a different attribute key than in RaiseStatusChanged.
		message.Attributes.TryGetValue(Module.o<string>(853029313), out messageId);
		ChatMessage2 whisper = new ChatMessage2()
		{
			MessageId = messageId,
			UserId = message.Timezone,
			Color = message.Color,
			DisplayName = message.BadgeText,
			Message = message.Text,
			Sessions = message.Sessions,
			Badges = message.ChatMessages
		};

		itemChanged.Invoke(this, new MessageEventArgs2(whisper));
	}

	private void RaiseLoaded(ViewerProfile message)
	{
		if (loaded == null)
		{
			return;
		}

		int count = ParseInt(GetAttribute(message.Attributes, Module.q<string>(1218366169)));
		// Unlike the count, this value is read with the indexer, so a message without that key
		// throws KeyNotFoundException instead of yielding null.
		string value = message.Attributes[Module.p<string>(-1708856677)];
		LoadedEventArgs args = new LoadedEventArgs()
		{
			UserId = message.Timezone,
			Color = message.Color,
			DisplayName = message.BadgeText,
			Count = count,
			Value = value,
			IsVerified = message.IsVerified
		};

		loaded.Invoke(this, args);
	}
}
