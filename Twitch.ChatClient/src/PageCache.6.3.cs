using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Enums;

public partial class PageCache : IrcClientBase
{
	public static readonly string DefaultKey = $"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(1644184658)}";

	private static readonly List<string> KnownKeys = new List<string>
	{
		$"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-113040591)}", $"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(24472484)}", $"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-996311603)}", $"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-281552439)}", $"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-291932816)}", $"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(1436764045)}", $"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-1522780044)}", $"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(1877614470)}", $"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(1539153013)}", $"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-725045541)}"
	};

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RaiseEvents(CommandContext context)
	{
		// When the first tag is absent, the message applies to the whole chat and only Refreshed
		// is raised. When it is present, the message targets a single user.
		if (context.Tags.ContainsKey($"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-933352434)}"))
		{
			// This indexer throws KeyNotFoundException when the tag is missing, and the
			// ContainsKey check above does not guard this key.
			string text = context.Tags[$"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-608448339)}"];
			// The presence of this tag separates a timed removal from a permanent one. The timed
			// case raises EntryAdded with a duration, and the other case raises TextChanged.
			if (context.Tags.ContainsKey($"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-925929520)}"))
			{
				// The null check happens before the duration is parsed, so a malformed value goes
				// unnoticed when nobody is subscribed. When someone is subscribed, Convert.ToInt32
				// throws FormatException or OverflowException on bad text and returns 0 for null.
				if (this.EntryAdded != null)
				{
					int duration = Convert.ToInt32(context.Tags[$"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(1232220182)}"]);
					// The message body is passed as UserName, not as a message id.
					string messageId = context.Message;
					DurationPayload e = new DurationPayload
					{
						Target = text,
						UserName = messageId,
						Duration = duration
					};
					this.EntryAdded(this, e);
				}
			}
			else if (this.TextChanged != null)
			{
				string message = context.Message;
				UserPayload e2 = new UserPayload
				{
					Target = text,
					UserName = message
				};
				this.TextChanged(this, e2);
			}
		}
		else if (this.Refreshed != null)
		{
			this.Refreshed(this, EventArgs.Empty);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void DispatchMessage(CommandContext context)
	{
		string text;
		// The message is dispatched only when someone is subscribed and the target id tag is
		// present. Otherwise it is ignored without any error.
		if (this.MessageReceived != null && context.Tags.TryGetValue($"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-638638629)}", out text))
		{
			// This is an unguarded lookup, so a message that has the target id tag but lacks this
			// one throws KeyNotFoundException.
			string text2 = context.Tags[$"{Twitch.ChatClient.Properties.Resources._FKT0O6Gt52(-1650455553)}"];
			TargetedMessage e = new TargetedMessage
			{
				Content = context.Message,
				UserName = text2,
				TargetMessageId = text
			};
			this.MessageReceived(this, e);
		}
	}

	/// <summary>
	/// This method starts the state machine by hand. State -1 means it has not started yet, and
	/// Start runs the body synchronously until the first await that does not complete.
	/// </summary>
	[AsyncStateMachine(typeof(LoadPageStateMachine))]
	public Task<FetchResult> FetchAsync()
	{
		LoadPageStateMachine stateMachine = default(LoadPageStateMachine);
		stateMachine.Builder = AsyncTaskMethodBuilder<FetchResult>.Create();
		stateMachine.Owner = this;
		stateMachine.State = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	internal static string ReadName(Account account)
	{
		return account.GetName();
	}

	internal static Delegate CombineDelegates(Delegate first, Delegate value)
	{
		return Delegate.Combine(first, value);
	}

	internal static Delegate RemoveDelegate(Delegate source, Delegate value)
	{
		return Delegate.Remove(source, value);
	}

	internal static CancellationTokenSource CreateCancellationSource()
	{
		return new CancellationTokenSource();
	}

	internal static string ReadToken(ChannelRecord record)
	{
		return record.GetToken();
	}

	internal static string ReadSource(ChannelInfo info)
	{
		return info.GetSource();
	}

	internal static void SetChannel(PageStore store, string value)
	{
		store.SetChannel(value);
	}

	internal static bool StartsWithText(string message, string value)
	{
		return message.StartsWith(value);
	}

	internal static string SubstringFrom(string text, int value)
	{
		return text.Substring(value);
	}

	internal static string ConcatParts(string[] parts)
	{
		return string.Concat(parts);
	}

	internal static string ReadViewerId(Account account)
	{
		return account.GetViewerId();
	}

	internal static string ReadViewerName(Account account)
	{
		return account.GetViewerName();
	}

	internal static ViewerRole ReadViewerRole(Account account)
	{
		return account.GetViewerRole();
	}

	internal static bool IsNullOrEmptyText(string value)
	{
		return string.IsNullOrEmpty(value);
	}

	internal static List<BadgeInfo> ReadUsers(ChannelInfo info)
	{
		return info.GetUsers();
	}

	internal static string ReadUserName(BadgeInfo badge)
	{
		return badge.GetUserName();
	}

	internal static string ReadUserId(BadgeInfo badge)
	{
		return badge.GetUserId();
	}

	internal static Badge CreateAuthRequest(string first, string second, string third)
	{
		return new Badge(first, second, third);
	}

	internal static ReadOnlySpan<char> AsCharSpan(string text)
	{
		return text.AsSpan();
	}

	internal static int TextLength(string text)
	{
		return text.Length;
	}

	internal static TextRange CreateTextRange(string source, string value, int start, int length)
	{
		return new TextRange(source, value, start, length);
	}

	internal static int GetLength(string text)
	{
		return text.Length;
	}

	internal static char CharAt(string text, int value)
	{
		return text[value];
	}

	internal static bool EqualsText(string text, string value)
	{
		return text == value;
	}

	internal static DateTime GetClockNow()
	{
		return SystemClock.UtcNow2();
	}

	internal static string FormatText(string format, object argument)
	{
		return string.Format(format, argument);
	}

	internal static void LogVerbose(ILogger logger, string value)
	{
		logger.Verbose(value);
	}

	internal static int ParseInt(string value)
	{
		return Convert.ToInt32(value);
	}

	internal static bool EqualsWithComparison(string left, string value, StringComparison comparison)
	{
		return string.Equals(left, value, comparison);
	}

	internal static bool EqualsOrdinal(string left, string value)
	{
		// This comparison is ordinal and case-sensitive, and two null values count as equal.
		return string.Equals(left, value);
	}

	internal static Account CreateViewer()
	{
		return new Account();
	}

	internal static void SetViewerName(Account account, string value)
	{
		account.SetViewerName(value);
	}

	internal static void SetViewerRole(Account account, ViewerRole value)
	{
		account.SetViewerRole(value);
	}

	internal static void CancelSource2(CancellationTokenSource source)
	{
		source.Cancel();
	}

	internal static Task RunTask(Func<Task> function)
	{
		return Task.Run(function);
	}

	internal static ChannelHandle LookupChannel(string name)
	{
		return ChannelFactory.Lookup(name);
	}

	internal static double PowerOf(double number, double value)
	{
		return Math.Pow(number, value);
	}

	internal static string ReplaceText(string text, string oldValue, string newValue)
	{
		return text.Replace(oldValue, newValue);
	}

	internal static void WriteLine(string line)
	{
		Console.WriteLine(line);
	}

	internal static void LogError(string message)
	{
		Log.Error(message);
	}

	internal static string JoinThree(string first, string second, string third)
	{
		return first + second + third;
	}

	internal static void LogDebug(ILogger logger, string value)
	{
		logger.Debug(value);
	}

	internal static bool NotEqualsText(string left, string value)
	{
		return left != value;
	}

	/// <summary>
	/// The incoming text is lowercased with the current culture, but expected is compared as-is, so
	/// expected has to be lowercase already for any match to succeed.
	/// </summary>
	private sealed class LowerCaseMatcher
	{
		public string expected;

		internal bool Matches(string text)
		{
			return EqualsText(ToLowerText(text), expected);
		}

		internal static string ToLowerText(string text)
		{
			return text.ToLower();
		}

		internal static bool EqualsText(string left, string value)
		{
			return left == value;
		}
	}

	private sealed class ListUpdateStarter
	{
		public int listIndex;

		public PageCache owner;

		internal async Task StartUpdate()
		{
			// Works like StartClear, but is tied to connectCancellation and flushes the handlers
			// list. listIndex is the delay in milliseconds, so a value of 1500 waits one and a
			// half seconds before the batch is handed over.
			await Task.Delay(listIndex, owner.connectCancellation.Token);
			// Takes a snapshot before calling the handler, so the listener keeps its entries after
			// the shared list is cleared. When no handler is attached, the list is still cleared
			// and those entries are lost.
			List<ChatEntry> value = new List<ChatEntry>(owner.handlers);
			owner.viewerListHandler?.Invoke(owner, value);
			owner.handlers.Clear();
		}
	}

	private sealed partial class DelayHelpers
	{
		public int stateIndex;

		public PageCache owner;

		internal async Task StartClear()
		{
			// Waits for the delay held in stateIndex, in milliseconds, and ends early with a
			// TaskCanceledException when pendingCancellation is cancelled; in that case the
			// listeners get nothing and the pending entries stay in place.
			await Task.Delay(stateIndex, owner.pendingCancellation.Token);
			// The listeners receive a copy, so clearing pendingRequests afterwards does not empty
			// the list they were given. Anything added between the copy and the Clear is dropped
			// without ever being delivered.
			List<ChatEntry> value = new List<ChatEntry>(owner.pendingRequests);
			owner.pendingListHandler?.Invoke(owner, value);
			owner.pendingRequests.Clear();
		}
	}
}
