/*
 * Async state machines behind TwitchApiClient requests: each MoveNext builds a request path,
 * awaits the owner's GetAsync or GetPagedAsync with ConfigureAwait(false), then shapes the reply
 * into the Builder's result. State marks progress: 0 or 1 means resume after that await, -2 means
 * finished, and any other value starts from the top. A call that finishes synchronously is read at
 * once, with no suspension. ItemListLoader chains two awaits, a paged item fetch and then an
 * optional id-list fetch, and sets IsMarked on the items it returns. Every failure, including null
 * replies, goes to Builder.SetException instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	private partial struct BadgeListLoader : IAsyncStateMachine
	{
		/// <summary>
		/// Runs once at start and once more after the request completes if it had to suspend.
		/// </summary>
		void IAsyncStateMachine.MoveNext()
		{
			List<TwitchApiBadge> result;
			ConfiguredTaskAwaitable<ApiResponse<TwitchApiBadge>>.ConfiguredTaskAwaiter awaiter;
			try
			{
				if (State != 0)
				{
					badges = new List<TwitchApiBadge>();
					string text = ConcatStrings(Module.r<string>(1409107615), Identifier);
					ConfiguredTaskAwaitable<ApiResponse<TwitchApiBadge>> configuredTaskAwaitable2 = Owner.GetAsync<ApiResponse<TwitchApiBadge>>(text).ConfigureAwait(continueOnCapturedContext: false);
					awaiter = configuredTaskAwaitable2.GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						// State and pendingAwaiter are stored before scheduling, because the
						// continuation may call MoveNext on another thread as soon as the awaiter
						// completes.
						int num = (State = 0);
						pendingAwaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = pendingAwaiter;
					// Clearing the stored awaiter keeps the finished task from staying referenced
					// by the struct.
					pendingAwaiter = default(ConfiguredTaskAwaitable<ApiResponse<TwitchApiBadge>>.ConfiguredTaskAwaiter);
					int num = -1;
					State = num;
				}
				ApiResponse<TwitchApiBadge> result2 = awaiter.GetResult();
				ApiResponse<TwitchApiBadge> apiResponse = result2;
				// An empty Data still yields a non-null empty list, while a null Data throws and
				// ends in SetException.
				if (apiResponse.Data.Count > 0)
				{
					badges.AddRange(apiResponse.Data);
				}
				result = badges;
			}
			catch (Exception exception)
			{
				// Clearing badges drops the struct's reference; the list itself has already been
				// handed on through result.
				State = -2;
				badges = null;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			badges = null;
			Builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		/// <summary>
		/// The + operator treats a null operand as empty, so a null Identifier leaves just the
		/// fixed prefix.
		/// </summary>
		internal static string ConcatStrings(string first, string second)
		{
			return first + second;
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct FirstItemFetcher : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<ApiResponse3> Builder;

		public string Host;

		public string Path;

		public TwitchApiClient Owner;

		private ConfiguredTaskAwaitable<List<ApiResponse3>>.ConfiguredTaskAwaiter pendingAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			ApiResponse3 result;
			try
			{
				ConfiguredTaskAwaitable<List<ApiResponse3>>.ConfiguredTaskAwaiter awaiter;
				if (State != 0)
				{
					// The request path places Host and then Path after fixed string pieces.
					string text = ConcatFourStrings(Module.p<string>(1347264361), Host, Module.s<string>(-907553168), Path);
					ConfiguredTaskAwaitable<List<ApiResponse3>> configuredTaskAwaitable = Owner.GetPagedAsync<ApiResponse3>(text, -1).ConfigureAwait(continueOnCapturedContext: false);
					awaiter = configuredTaskAwaitable.GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						int num = (State = 0);
						pendingAwaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = pendingAwaiter;
					pendingAwaiter = default(ConfiguredTaskAwaitable<List<ApiResponse3>>.ConfiguredTaskAwaiter);
					int num = -1;
					State = num;
				}
				List<ApiResponse3> result2 = awaiter.GetResult();
				List<ApiResponse3> source = result2;
				// Only a list of exactly one element yields a value: a reply of 2 items gives
				// null, as do 0 items or a null list.
				if (source != null && source.Count == 1)
				{
					result = source[0];
				}
				else
				{
					result = null;
				}
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		internal static string ConcatFourStrings(string first, string second, string third, string fourth)
		{
			return first + second + third + fourth;
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct ItemListLoader : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<List<ApiResponse3>> Builder;

		public string UserName;

		public bool IncludeHidden;

		public TwitchApiClient Owner;

		private List<ApiResponse3> items;

		private ConfiguredTaskAwaitable<List<ApiResponse3>>.ConfiguredTaskAwaiter pendingAwaiter;

		private TaskAwaiter<List<string>> pendingNamesAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			List<ApiResponse3> result;
			try
			{
				// State 1 resumes after the id-list fetch, State 0 after the paged item fetch, and
				// anything else starts fresh.
				if (State != 1)
				{
					ConfiguredTaskAwaitable<List<ApiResponse3>>.ConfiguredTaskAwaiter awaiter;
					if (State != 0)
					{
						// The format fills its placeholders with UserName and the negated
						// IncludeHidden flag.
						string text = FormatMessage(Module.q<string>(555408656), UserName, !IncludeHidden);
						awaiter = Owner.GetPagedAsync<ApiResponse3>(text, -1).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							pendingAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(ConfiguredTaskAwaitable<List<ApiResponse3>>.ConfiguredTaskAwaiter);
						State = -1;
					}
					items = awaiter.GetResult();
					// An empty reply returns a new empty list rather than items.
					if (items.Count <= 0)
					{
						result = new List<ApiResponse3>();
					}
					else if (!IncludeHidden)
					{
						// When hidden items are excluded, every returned item is marked without a
						// second request.
						foreach (ApiResponse3 item in items)
						{
							item.IsMarked = true;
						}
						result = items;
					}
					else
					{
						// This second await is needed only when IncludeHidden is set, to learn
						// which item ids to mark.
						TaskAwaiter<List<string>> namesAwaiter = Owner.GetIdListAsync(UserName).GetAwaiter();
						if (!namesAwaiter.IsCompleted)
						{
							State = 1;
							pendingNamesAwaiter = namesAwaiter;
							Builder.AwaitUnsafeOnCompleted(ref namesAwaiter, ref this);
							return;
						}
						result = MarkListedItems(namesAwaiter.GetResult());
					}
				}
				else
				{
					TaskAwaiter<List<string>> namesAwaiter = pendingNamesAwaiter;
					pendingNamesAwaiter = default(TaskAwaiter<List<string>>);
					State = -1;
					result = MarkListedItems(namesAwaiter.GetResult());
				}
			}
			catch (Exception exception)
			{
				State = -2;
				items = null;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			items = null;
			Builder.SetResult(result);
		}

		/// <summary>
		/// Marks each item whose Id appears in ids and returns the same items list; List.Contains
		/// scans linearly, so cost grows with items times ids.
		/// </summary>
		private List<ApiResponse3> MarkListedItems(List<string> ids)
		{
			// With no ids, the items come back with their IsMarked values untouched.
			if (ids.Any())
			{
				foreach (ApiResponse3 item in items)
				{
					if (ids.Contains(item.Id))
					{
						item.IsMarked = true;
					}
				}
			}
			return items;
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		/// <summary>
		/// Booleans passed here are formatted as "True" or "False".
		/// </summary>
		internal static string FormatMessage(string format, object first, object second)
		{
			return string.Format(format, first, second);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct CharityDataLoader : IAsyncStateMachine
	{
		/// <summary>
		/// Same State convention as the other loaders, awaiting a List&lt;CharityData&gt; through
		/// pendingAwaiter while suspended.
		/// </summary>
		public int State;

		public AsyncTaskMethodBuilder<CharityData> Builder;

		public string ChannelId;

		public TwitchApiClient Owner;

		private ConfiguredTaskAwaitable<List<CharityData>>.ConfiguredTaskAwaiter pendingAwaiter;
	}
}
