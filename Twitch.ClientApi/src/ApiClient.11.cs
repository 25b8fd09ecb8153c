/*
 * Async state machines that fetch records through the owner's GetList and GetData methods and
 * shape the results. BatchFetchState fetches a list of PageItem and marks items as selected: all
 * of them when SkipFilter is false, or, when it is true, only those whose Id appears in the list
 * from GetIdsAsync. FirstPageStateMachine returns the first PageDetails of a fetched list or null.
 * FetchSingleStateMachine returns a ChannelInfo only when the response holds exactly one entry.
 * Each machine stores its pending awaiter in a field, records which await it stopped at, and
 * resumes through MoveNext.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Serilog;

public partial class ApiClient
{
	private partial struct BatchFetchState : IAsyncStateMachine
	{
		void IAsyncStateMachine.MoveNext()
		{
			// The state field is -1 while running, 0 when suspended on the list fetch, 1 when
			// suspended on the id fetch, and -2 once the result or exception has been set.
			int state = _1hwDiv9AIW3nN9jrUtWqAylSeAu;
			ApiClient owner = Owner;
			List<PageItem> result;
			try
			{
				TaskAwaiter<List<string>> idsAwaiter;
				// State 1 means the list was already fetched into items and the machine is
				// resuming after GetIdsAsync, so the list request is not repeated.
				if (state == 1)
				{
					idsAwaiter = recordsAwaiter;
					recordsAwaiter = default(TaskAwaiter<List<string>>);
					_1hwDiv9AIW3nN9jrUtWqAylSeAu = state = -1;
				}
				else
				{
					ConfiguredTaskAwaitable<List<PageItem>>.ConfiguredTaskAwaiter listAwaiter;
					if (state == 0)
					{
						listAwaiter = awaiter;
						awaiter = default(ConfiguredTaskAwaitable<List<PageItem>>.ConfiguredTaskAwaiter);
						_1hwDiv9AIW3nN9jrUtWqAylSeAu = state = -1;
					}
					else
					{
						// SkipFilter is passed negated as the second format argument, so the
						// filter part of the path is the opposite of the local id filtering done
						// below.
						string url = FormatPath(Module.o<string>(479354684), Path, !SkipFilter);
						listAwaiter = owner.GetList<PageItem>(url, -1).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
						if (!listAwaiter.IsCompleted)
						{
							_1hwDiv9AIW3nN9jrUtWqAylSeAu = state = 0;
							awaiter = listAwaiter;
							// The awaiter is copied into the field before suspending because the
							// local copy is gone when MoveNext is re-entered.
							Builder.AwaitUnsafeOnCompleted(ref listAwaiter, ref this);
							return;
						}
					}
					items = listAwaiter.GetResult();
					// The id list is only fetched when there are items and SkipFilter is set;
					// otherwise idsAwaiter stays default and is never read.
					if (items.Count > 0 && SkipFilter)
					{
						idsAwaiter = owner.GetIdsAsync(Path).GetAwaiter();
						if (!idsAwaiter.IsCompleted)
						{
							_1hwDiv9AIW3nN9jrUtWqAylSeAu = state = 1;
							recordsAwaiter = idsAwaiter;
							Builder.AwaitUnsafeOnCompleted(ref idsAwaiter, ref this);
							return;
						}
					}
					else
					{
						idsAwaiter = default(TaskAwaiter<List<string>>);
					}
				}

				// An empty fetch yields a fresh empty list rather than the fetched one.
				if (items.Count <= 0)
				{
					result = new List<PageItem>();
				}
				else if (!SkipFilter)
				{
					foreach (PageItem item in items)
					{
						item.IsSelected = true;
					}
					result = items;
				}
				else
				{
					List<string> ids = idsAwaiter.GetResult();
					// Example: items with Ids A, B, C and ids [B] leave only B selected; an empty
					// ids list leaves every item's IsSelected unchanged.
					if (ids.Any())
					{
						foreach (PageItem item in items)
						{
							if (ids.Contains(item.Id))
							{
								item.IsSelected = true;
							}
						}
					}
					result = items;
				}
			}
			catch (Exception exception)
			{
				_1hwDiv9AIW3nN9jrUtWqAylSeAu = -2;
				// Clearing items drops the machine's reference to the list once the task has
				// completed.
				items = null;
				Builder.SetException(exception);
				return;
			}
			_1hwDiv9AIW3nN9jrUtWqAylSeAu = -2;
			items = null;
			Builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		/// <summary>
		/// Fills the two placeholders of the format string with the path and the negated filter
		/// flag.
		/// </summary>
		internal static string FormatPath(string format, object first, object second)
		{
			return string.Format(format, first, second);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	[CompilerGenerated]
	private struct FirstPageStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// Same convention: -1 running, 0 awaiting the list, -2 finished.
		/// </summary>
		public int State;

		public AsyncTaskMethodBuilder<PageDetails> Builder;

		public string Name;

		public ApiClient Owner;

		private ConfiguredTaskAwaitable<List<PageDetails>>.ConfiguredTaskAwaiter configAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int state = State;
			ApiClient owner = Owner;
			PageDetails result;
			try
			{
				ConfiguredTaskAwaitable<List<PageDetails>>.ConfiguredTaskAwaiter pagesAwaiter;
				if (state == 0)
				{
					pagesAwaiter = configAwaiter;
					configAwaiter = default(ConfiguredTaskAwaitable<List<PageDetails>>.ConfiguredTaskAwaiter);
					State = state = -1;
				}
				else
				{
					string url = JoinPath(Module.p<string>(1200370719), Name);
					pagesAwaiter = owner.GetList<PageDetails>(url, -1).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!pagesAwaiter.IsCompleted)
					{
						State = state = 0;
						configAwaiter = pagesAwaiter;
						Builder.AwaitUnsafeOnCompleted(ref pagesAwaiter, ref this);
						return;
					}
				}
				List<PageDetails> pages = pagesAwaiter.GetResult();
				// A null list and an empty list both give a null result instead of an exception.
				result = pages != null ? pages.FirstOrDefault() : null;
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

		/// <summary>
		/// Plain concatenation with no separator, so the first part must already end where the name
		/// should begin.
		/// </summary>
		internal static string JoinPath(string first, string second)
		{
			return first + second;
		}
	}

	[StructLayout(LayoutKind.Auto)]
	[CompilerGenerated]
	private struct FetchSingleStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<ChannelInfo> Builder;

		public string Key;

		public ApiClient Owner;

		private ConfiguredTaskAwaitable<DataResponse<ChannelInfo>>.ConfiguredTaskAwaiter configAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int state = State;
			ApiClient owner = Owner;
			ChannelInfo result;
			try
			{
				ConfiguredTaskAwaitable<DataResponse<ChannelInfo>>.ConfiguredTaskAwaiter responseAwaiter;
				if (state == 0)
				{
					responseAwaiter = configAwaiter;
					configAwaiter = default(ConfiguredTaskAwaitable<DataResponse<ChannelInfo>>.ConfiguredTaskAwaiter);
					State = state = -1;
				}
				else
				{
					// Key is placed twice in the URL, each time after one of the two fixed
					// strings.
					string url = JoinFourParts(Module.s<string>(1150098131), Key, Module.r<string>(-979396748), Key);
					responseAwaiter = owner.GetData<DataResponse<ChannelInfo>>(url).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!responseAwaiter.IsCompleted)
					{
						State = state = 0;
						configAwaiter = responseAwaiter;
						Builder.AwaitUnsafeOnCompleted(ref responseAwaiter, ref this);
						return;
					}
				}
				DataResponse<ChannelInfo> response = responseAwaiter.GetResult();
				// Zero entries or more than one both count as failure: a warning naming the key is
				// logged and null is returned.
				if (response.Data.Count == 1)
				{
					result = response.Data.First();
				}
				else
				{
					LogWarning(JoinPair(Module.p<string>(1095883234), Key));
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

		internal static string JoinFourParts(string first, string second, string third, string fourth)
		{
			return first + second + third + fourth;
		}

		internal static string JoinPair(string first, string second)
		{
			return first + second;
		}

		/// <summary>
		/// Writes through Serilog's static Log, so it goes to whatever logger was configured
		/// globally.
		/// </summary>
		internal static void LogWarning(string message)
		{
			Log.Warning(message);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	[CompilerGenerated]
	private partial struct FilterItemsStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<List<Viewer>> Builder;

		public Viewer Input;

		public ApiClient Owner;

		/// <summary>
		/// Chatters and Moderators are fields so that their values survive across the awaits that
		/// ChattersAwaiter and ViewersAwaiter suspend on.
		/// </summary>
		private List<UserIdentity> Chatters;

		private IEnumerable<Viewer> Moderators;

		private TaskAwaiter<List<UserIdentity>> ChattersAwaiter;

		private ConfiguredTaskAwaitable<IEnumerable<Viewer>>.ConfiguredTaskAwaiter ViewersAwaiter;
	}
}
