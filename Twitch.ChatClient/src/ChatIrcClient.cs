/*
 * Async state machines for chat-client work, each finishing through its builder with a result or
 * the caught exception. Two of them lowercase a channel-like name, check it with IsModerator, then
 * log and send a raw command; they differ only in which moderator result triggers the send. One
 * applies a received profile: it raises ProfileReceived, and for the current user it reloads
 * TagAliases from a comma-separated attribute and copies the remaining attributes into
 * ViewerBadges. All of them use State -1 while running, 0 while suspended on an await, and -2 once
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public partial class ChatIrcClient : IrcClientBase2
{
	private partial struct PageLoadStateMachine : IAsyncStateMachine
	{
		void IAsyncStateMachine.MoveNext()
		{
			// State 0 means resuming after a suspended SendRawAsync; any other value is a first
			// entry.
			int num = State;
			ChatIrcClient owner = Owner;
			try
			{
				TaskAwaiter taskAwaiter;
				if (num == 0)
				{
					taskAwaiter = awaiter;
					// Clearing the stored awaiter drops its reference before GetResult, which
					// rethrows any send failure into the catch below.
					awaiter = default(TaskAwaiter);
					num = (State = -1);
					taskAwaiter.GetResult();
				}
				else
				{
					// Lowercased before the moderator check and the send, so "Chan" and "chan" are
					// treated alike.
					PageName = PageName.ToLower();
					// The command is sent only when the owner is not a moderator of the page.
					if (!owner.IsModerator(PageName))
					{
						IrcClientBase2.Log.Debug(Module.o<string>(1723869953) + owner.username + Module.r<string>(1021096703) + PageName);
						taskAwaiter = owner.SendRawAsync(Module.q<string>(568010076) + PageName).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							num = (State = 0);
							awaiter = taskAwaiter;
							// The struct is copied and handed by ref to the builder, which keeps
							// the copy that resumes at state 0.
							PageLoadStateMachine stateMachine = this;
							Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref stateMachine);
							return;
						}
						taskAwaiter.GetResult();
					}
				}
			}
			catch (Exception exception)
			{
				// -2 marks the machine finished, so a later MoveNext does not run the body again.
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct LogLookupStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public string Key;

		public ChatIrcClient Owner;

		private TaskAwaiter awaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			ChatIrcClient owner = Owner;
			try
			{
				TaskAwaiter taskAwaiter;
				if (num == 0)
				{
					taskAwaiter = awaiter;
					awaiter = default(TaskAwaiter);
					num = (State = -1);
					taskAwaiter.GetResult();
				}
				else
				{
					Key = Key.ToLower();
					// Unlike PageLoadStateMachine, this sends only when the owner is a moderator
					// of the key.
					if (owner.IsModerator(Key))
					{
						IrcClientBase2.Log.Debug(Module.s<string>(245452911) + owner.username + Module.s<string>(-1407734395) + Key);
						taskAwaiter = owner.SendRawAsync(Module.s<string>(-534197216) + Key).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							num = (State = 0);
							awaiter = taskAwaiter;
							LogLookupStateMachine stateMachine = this;
							Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref stateMachine);
							return;
						}
						taskAwaiter.GetResult();
					}
				}
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct NoOpAsyncStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncVoidMethodBuilder Builder;

		/// <summary>
		/// The body is empty, so the builder completes on the first MoveNext call.
		/// </summary>
		void IAsyncStateMachine.MoveNext()
		{
			try
			{
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct PollLoopState : IAsyncStateMachine
	{
		public int State;

		public AsyncVoidMethodBuilder Builder;

		public ChatIrcClient Owner;

		public ViewerProfile Cache;

		private ConfiguredTaskAwaitable<List<PageItem>>.ConfiguredTaskAwaiter awaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			ChatIrcClient owner = Owner;
			try
			{
				ConfiguredTaskAwaitable<List<PageItem>>.ConfiguredTaskAwaiter taskAwaiter = default(ConfiguredTaskAwaitable<List<PageItem>>.ConfiguredTaskAwaiter);
				// isOwnProfile stays true unless the profile belongs to someone other than the
				// current user; hasPages records whether a page list was loaded.
				bool isOwnProfile = true;
				bool hasPages = false;
				if (num != 0)
				{
					if (owner.ProfileReceived != null)
					{
						// Raised for every profile, before the ownership check.
						owner.ProfileReceived(owner, new PageEventArgs
						{
							Timezone = Cache.Timezone,
							Color = Cache.Color
						});
					}
					string value;
					if (Cache.Timezone != owner.CurrentUser.GetName())
					{
						isOwnProfile = false;
					}
					else if (Cache.Attributes.TryGetValue(Module.s<string>(765524326), out value))
					{
						// Empty entries are dropped, so a value of "a,,b" yields ["a", "b"].
						List<string> list = System.Linq.Enumerable.ToList(value.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries));
						// ConfigureAwait(false) lets the continuation run off the captured
						// context.
						taskAwaiter = owner.parser.LoadAsync(list).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							num = (State = 0);
							awaiter = taskAwaiter;
							PollLoopState stateMachine = this;
							Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref stateMachine);
							return;
						}
						// The await finished synchronously, so the result is read below without
						// suspending.
						hasPages = true;
					}
				}
				else
				{
					taskAwaiter = awaiter;
					awaiter = default(ConfiguredTaskAwaitable<List<PageItem>>.ConfiguredTaskAwaiter);
					num = (State = -1);
					hasPages = true;
				}
				if (hasPages)
				{
					List<PageItem> items = taskAwaiter.GetResult();
					if (owner.IsRegistered)
					{
						Serilog.Log.Verbose(string.Format(Module.q<string>(381506949), owner.username, owner.CurrentChannel, items.Count));
					}
					// The aliases are rebuilt from scratch, and the first item with a given key
					// wins.
					owner.TagAliases.Clear();
					HashSet<string> hashSet = new HashSet<string>();
					foreach (PageItem item in items)
					{
						if (!owner.TagAliases.ContainsKey(item.GetKey()))
						{
							owner.TagAliases.Add(item.GetKey(), item.GetValue());
						}
						else
						{
							hashSet.Add(item.GetKey());
						}
					}
					// For keys x, y, x: TagAliases holds x and y, hashSet holds x, and the count
					// of 1 passes string.Empty as the third format argument.
					if (hashSet.Count > 0)
					{
						Serilog.Log.Error(string.Format(Module.o<string>(-799482002), owner.username, hashSet.Count, (hashSet.Count > 1) ? Module.q<string>(1761324134) : string.Empty, string.Join(Module.q<string>(500260916), hashSet)));
					}
					// Removed before the badge copy, so this attribute never reaches ViewerBadges.
					Cache.Attributes.Remove(Module.o<string>(421988464));
				}
				// This also runs when the page attribute was missing, in which case all attributes
				// are copied.
				if (isOwnProfile)
				{
					// Cleared first, so badges from an earlier profile do not persist.
					owner.ViewerBadges.Clear();
					foreach (KeyValuePair<string, string> attribute in Cache.Attributes)
					{
						owner.ViewerBadges[attribute.Key] = attribute.Value;
					}
				}
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct FileRecordStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncVoidMethodBuilder Builder;

		/// <summary>
		/// Cache and Owner have the same types as the fields in PollLoopState.
		/// </summary>
		public ViewerProfile Cache;

		public ChatIrcClient Owner;

		private TaskAwaiter Awaiter;
	}
}
