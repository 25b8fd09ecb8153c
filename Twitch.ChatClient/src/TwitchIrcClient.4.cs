/*
 * Turns a parsed ViewerProfile into client events by checking which keys its Attributes dictionary
 * holds, starts the connect state machine, and wraps string, delegate, task, cancellation and
 * logging calls in thin static helpers. The two nested contexts share state with their Owner: each
 * waits on one of the owner's cancellation sources, then hands a copy of one owner list to
 * subscribers and empties that list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Enums;

public partial class TwitchIrcClient : IrcClientBase2
{
	public static readonly string DefaultValue = Module.r<string>(1301520243);

	/// <summary>
	/// Picks one of three outcomes by key presence: without the first key it raises Disconnected;
	/// with it and the second key it raises MessageReceived2 with a DelayPayload; with the first
	/// key only it raises UserJoined with a ChannelEventArgs.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RouteIncomingMessage(ViewerProfile profile)
	{
		if (profile.Attributes.ContainsKey(Module.s<string>(27297114)))
		{
			string name = profile.Attributes[Module.o<string>(-77363340)];
			if (profile.Attributes.ContainsKey(Module.r<string>(-2136064761)))
			{
				// Returning before ParseInt means a non-numeric value raises no error when nothing
				// listens.
				if (MessageReceived2 == null)
				{
					return;
				}
				// Convert.ToInt32 yields 0 for a null string and throws FormatException for text
				// such as "abc", so "600" becomes 600 but a bad value stops the routing here.
				int duration = ParseInt(profile.Attributes[Module.s<string>(1878385755)]);
				string text = profile._aovAYSlJOTBS4Ez4rHcWzEN2ROG;
				DelayPayload payload = new DelayPayload
				{
					_RZf5YDpJFTj94sJ9tbzXoaICXin = name,
					_314IY0Cl31tBBth8wXVhC9roiMK = text,
					Duration = duration
				};
				MessageReceived2(this, payload);
				return;
			}
			if (UserJoined == null)
			{
				return;
			}
			string joinedText = profile._aovAYSlJOTBS4Ez4rHcWzEN2ROG;
			ChannelEventArgs args = new ChannelEventArgs
			{
				_RZf5YDpJFTj94sJ9tbzXoaICXin = name,
				_314IY0Cl31tBBth8wXVhC9roiMK = joinedText
			};
			UserJoined(this, args);
			return;
		}
		// Reached only when the first key is absent; with no subscribers this does nothing.
		Disconnected?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Raises WhisperReceived only when the first key is found; a profile without it produces no
	/// event.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RouteWhisperMessage(ViewerProfile profile)
	{
		if (WhisperReceived == null)
		{
			return;
		}
		string sender;
		if (profile.Attributes.TryGetValue(Module.r<string>(-1278682469), out sender))
		{
			// This is an indexer, not TryGetValue, so a profile holding the first key but not this
			// one throws KeyNotFoundException here.
			string name = profile.Attributes[Module.q<string>(-1241592558)];
			ReplyPayload payload = new ReplyPayload
			{
				_314IY0Cl31tBBth8wXVhC9roiMK = name,
				_N8gMIpctoEigcd7xtiSCKbLdz6n = sender,
				Message = profile._aovAYSlJOTBS4Ez4rHcWzEN2ROG
			};
			WhisperReceived(this, payload);
		}
	}

	private static readonly List<string> KnownCommands = new List<string>
	{
		Module.p<string>(-546080374),
		Module.o<string>(-237869277),
		Module.p<string>(-1564944186),
		Module.s<string>(-773521466),
		Module.p<string>(-1764782127),
		Module.o<string>(-648051116),
		Module.s<string>(1805667156),
		Module.p<string>(-1204616518),
		Module.p<string>(1252461095),
		Module.q<string>(879041558)
	};

	/// <summary>
	/// Drives ConnectStateMachine by hand: the builder is created, the owner is stored, and the
	/// state is set to -1 so the first step starts from the beginning.
	/// </summary>
	[AsyncStateMachine(typeof(ConnectStateMachine))]
	public Task<ConnectionState> ConnectAsync2()
	{
		ConnectStateMachine stateMachine = default;
		stateMachine.builder = AsyncTaskMethodBuilder<ConnectionState>.Create();
		stateMachine._Ul9xuSpUWib0MaW5KHmacYVwVYc = this;
		stateMachine._5uED4TtHmBytUCbbLcLJdcap73Db = -1;
		// Start runs the machine synchronously up to its first incomplete await, so the returned
		// Task may already be complete.
		stateMachine.builder.Start(ref stateMachine);
		return stateMachine.builder.Task;
	}

	/// <summary>
	/// Username is compared as stored while the input is lowercased, so a Username holding capitals
	/// such as "Bob" never matches, while input "BOB" matches a Username of "bob".
	/// </summary>
	private sealed class UsernameMatcher
	{
		public string Username;

		internal bool Matches(string value)
		{
			return AreEqual(ToLowerText(value), Username);
		}

		/// <summary>
		/// ToLower uses the current culture, so results can differ by locale; a null value throws
		/// NullReferenceException.
		/// </summary>
		internal static string ToLowerText(string value)
		{
			return value.ToLower();
		}

		internal static bool AreEqual(string value, string other)
		{
			return value == other;
		}
	}

	internal static string GetSessionToken(FileRecord record)
	{
		return record._7t2eWTUBklUCujpEEY8vrCocGlk();
	}

	/// <summary>
	/// Delegate.Combine returns the other argument when one is null, so an empty event field can be
	/// combined directly.
	/// </summary>
	internal static Delegate CombineDelegates2(Delegate first, Delegate second)
	{
		return Delegate.Combine(first, second);
	}

	/// <summary>
	/// Returns null once the last handler is removed; removing a handler not in the list returns
	/// source unchanged.
	/// </summary>
	internal static Delegate RemoveDelegate2(Delegate source, Delegate value)
	{
		return Delegate.Remove(source, value);
	}

	internal static CancellationTokenSource CreateCancellationSource()
	{
		return new CancellationTokenSource();
	}

	internal static string GetChannelName(ChannelInfo channel)
	{
		return channel._B2VFCcWlzclcP4cX85RVA2JNSum();
	}

	internal static string GetUserName(UserInfo user)
	{
		return user._HoNNsDuwuQ4Rrgz6o1eNyfjdebm();
	}

	internal static void SetBotToken(PageStore store, string token)
	{
		store._NWumVF0DTkWZBg5Kpw7fqf5xy8aA(token);
	}

	internal static bool StartsWithText(string value, string prefix)
	{
		return value.StartsWith(prefix);
	}

	/// <summary>
	/// Throws ArgumentOutOfRangeException when startIndex is negative or past the length;
	/// startIndex equal to the length yields an empty string.
	/// </summary>
	internal static string SubstringFrom(string value, int startIndex)
	{
		return value.Substring(startIndex);
	}

	internal static string ConcatStrings(string[] values)
	{
		return string.Concat(values);
	}

	internal static string GetDisplayName(FileRecord record)
	{
		return record._DxIBzyiJbaia4DKTJwCfHKzAm3K();
	}

	internal static string GetChannelId(FileRecord record)
	{
		return record._aWuE6ESRE3wsg6wHZVUWEOKoObh();
	}

	internal static ViewerRole GetViewerRole(FileRecord record)
	{
		return record._wVbCTodDCQbJj15ZgqaGBiUDD8K();
	}

	internal static bool IsNullOrEmptyText(string value)
	{
		return string.IsNullOrEmpty(value);
	}

	internal static List<BadgeInfo> GetMessageList(UserInfo user)
	{
		return user._DckBPCDEqJg3pbivQuCf2tRYTjP();
	}

	internal static string GetMessageText(BadgeInfo badge)
	{
		return badge._0EDpcGGGrgMkVrYKEriY2eUZgFB();
	}

	internal static string GetMessageAuthor(BadgeInfo badge)
	{
		return badge._Ei91s29dwUlL2JAR9uLBQKj4saF();
	}

	internal static ChatBadge CreateChatEntry(string first, string second, string third)
	{
		return new ChatBadge(first, second, third);
	}

	internal static ReadOnlySpan<char> AsCharSpan(string value)
	{
		return value.AsSpan();
	}

	internal static int GetTextLength(string value)
	{
		return value.Length;
	}

	internal static SpanRange CreateMessageRange(string first, string second, int start, int length)
	{
		return new SpanRange(first, second, start, length);
	}

	internal static int CountText(string value)
	{
		return value.Length;
	}

	internal static char GetCharAt(string value, int index)
	{
		return value[index];
	}

	internal static bool TextEquals(string value, string other)
	{
		return value == other;
	}

	internal static DateTime GetCurrentUtcTime()
	{
		return Clock._2hv7JGeE0T4UumZYr7JOj2h5PhH();
	}

	internal static string FormatText(string format, object arg)
	{
		return string.Format(format, arg);
	}

	internal static void LogVerbose(ILogger logger, string message)
	{
		logger.Verbose(message);
	}

	internal static int ParseInt(string value)
	{
		return Convert.ToInt32(value);
	}

	/// <summary>
	/// Despite the name, the comparison argument decides the rule; StringComparison.Ordinal makes
	/// it case-sensitive.
	/// </summary>
	internal static bool EqualsIgnoreCase(string value, string other, StringComparison comparison)
	{
		return string.Equals(value, other, comparison);
	}

	internal static bool EqualsOrdinal(string value, string other)
	{
		return string.Equals(value, other);
	}

	internal static FileRecord CreateSession()
	{
		return new FileRecord();
	}

	internal static void SetSessionToken(FileRecord record, string token)
	{
		record._7O4twNG8mMGXYGDDbE9X9EeAcrG(token);
	}

	internal static void SetViewerRole(FileRecord record, ViewerRole role)
	{
		record._36gDiDcVXyTtpl2OuF2qmvSmnmF(role);
	}

	/// <summary>
	/// Cancel runs registered callbacks on the calling thread and throws ObjectDisposedException
	/// once the source is disposed.
	/// </summary>
	internal static void CancelSource2(CancellationTokenSource source)
	{
		source.Cancel();
	}

	internal static Task RunTask(Func<Task> action)
	{
		return Task.Run(action);
	}

	internal static _P1FjwUylaKeKlgNy2RpeFo1s4Cm FindChannel(string name)
	{
		return _FiTDvuYs8mt13Yi4UZcgWdbJY3R._Mn2NxKVqDVIED1k0ZMxLE8Ijfxg(name);
	}

	internal static double PowerOf(double value, double exponent)
	{
		return Math.Pow(value, exponent);
	}

	/// <summary>
	/// String.Replace throws ArgumentException when oldValue is empty; a null newValue removes
	/// every match.
	/// </summary>
	internal static string ReplaceText(string value, string oldValue, string newValue)
	{
		return value.Replace(oldValue, newValue);
	}

	internal static void WriteConsoleLine(string message)
	{
		Console.WriteLine(message);
	}

	internal static void LogError(string message)
	{
		Serilog.Log.Error(message);
	}

	internal static string JoinThreeStrings(string first, string second, string third)
	{
		return first + second + third;
	}

	internal static void LogDebug(ILogger logger, string message)
	{
		logger.Debug(message);
	}

	internal static bool NotEqualsText(string value, string other)
	{
		return value != other;
	}

	/// <summary>
	/// Flushes Owner.Subscriptions after a delay tied to Owner.ConnectCancellation; cancelling it
	/// throws TaskCanceledException before the flush, so the list keeps its items.
	/// </summary>
	private sealed class DelayedSendContext
	{
		/// <summary>
		/// Milliseconds to wait; -1 waits until cancellation, and other negative values throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public int remainingMs;

		public TwitchIrcClient Owner;

		internal async Task WaitAsync()
		{
			await Task.Delay(remainingMs, Owner.ConnectCancellation.Token);
			// Handlers get a copy, so the Clear below does not empty the list they hold; anything
			// added to Subscriptions while handlers run is cleared too.
			List<UserChannelEventArgs> snapshot = new List<UserChannelEventArgs>(Owner.Subscriptions);
			Owner.ViewersChanged?.Invoke(Owner, snapshot);
			Owner.Subscriptions.Clear();
		}
	}

	/// <summary>
	/// Same delay-then-flush sequence as DelayedSendContext, but waits on
	/// Owner.ReconnectCancellation and copies, passes to Owner.ds and clears
	/// Owner._bLSAVOulhLKj0IYNPt8fWmgleml.
	/// </summary>
	private sealed class MessageSendContext
	{
		public int remainingMs;

		public TwitchIrcClient Owner;

		internal async Task WaitAsync()
		{
			await Task.Delay(remainingMs, Owner.ReconnectCancellation.Token);
			List<UserChannelEventArgs> snapshot = new List<UserChannelEventArgs>(Owner._bLSAVOulhLKj0IYNPt8fWmgleml);
			Owner.ds?.Invoke(Owner, snapshot);
			Owner._bLSAVOulhLKj0IYNPt8fWmgleml.Clear();
		}
	}
}
