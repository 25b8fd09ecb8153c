/*
 * Runs the client's paged fetch and its poll and prediction lookups as IAsyncStateMachine structs,
 * each driven by an AsyncTaskMethodBuilder. FetchAllPagesStateMachine requests Endpoint, appends
 * each page's Resource items and follows the returned cursor. It returns what it has gathered when
 * the cursor is blank, a page is empty, the item cap is reached or the server answers 500. The
 * poll and prediction machines build a URL from channelId, await FetchItemsAsync without the
 * captured context, and return either the whole list or its first element. In every machine, State
 * 0 means suspended at the await and -2 means finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Serilog;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	private partial struct FetchAllPagesStateMachine<T> : IAsyncStateMachine
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			List<T> result = default(List<T>);
			int state = State;
			TwitchApiClient client = Client;
			try
			{
				// Any State other than 0 starts the loop from scratch. items, cursor and query are
				// fields rather than locals so they survive the return at each await.
				if (state != 0)
				{
					items = new List<T>();
					cursor = string.Empty;
					// A null Endpoint becomes an empty query, so the first request still gets a
					// string.
					string startQuery = Endpoint;
					if (startQuery == null)
					{
						startQuery = "";
					}
					query = startQuery;
				}
				while (true)
				{
					ApiResponse<List<T>> response;
					try
					{
						TaskAwaiter<ApiResponse<List<T>>> pending;
						if (state != 0)
						{
							// The first pass sends the bare endpoint. Later passes send the cursor
							// URL built below.
							pending = client._WOmigXnDQx3jWFudcisnZc4dwMF<ApiResponse<List<T>>>(query).GetAwaiter();
							if (!pending.IsCompleted)
							{
								// State is set to 0 before scheduling, so the resumed MoveNext
								// takes the else branch. The awaiter is also stored in a field,
								// because the local is gone after the return.
								state = (State = 0);
								awaiter = pending;
								Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
								return;
							}
						}
						else
						{
							pending = awaiter;
							// The field is cleared once it has been read, and State -1 marks the
							// machine as running again.
							awaiter = default(TaskAwaiter<ApiResponse<List<T>>>);
							state = (State = -1);
						}
						response = pending.GetResult();
					}
					catch (TwitchApiServerError ex) when (GetErrorCode(ex) == HttpStatusCode.InternalServerError)
					{
						// Only a 500 ends paging quietly, returning the items collected so far,
						// which may be none. Any other exception reaches the outer catch and
						// faults the task.
						result = items;
						break;
					}
					bool hasMore;
					// The cursor is read before the null check on Resource, so a page with a
					// cursor but a null Resource ends paging like an empty page.
					if (response.ResourceCustom != null && response.ResourceCustom.TryGetValue(Module.p<string>(-138579277), out cursor))
					{
						// The next URL is always built from Endpoint, not from the previous query,
						// so each request carries exactly one cursor.
						query = BuildUrl(Endpoint, Module.o<string>(480970977), cursor);
						// An empty or null page stops paging even if a cursor came back.
						hasMore = response.Resource != null && response.Resource.Count != 0;
					}
					else
					{
						hasMore = false;
					}
					if (response.Resource == null)
					{
						// When a cursor was found, query already holds the next page's URL here,
						// and that is what gets logged.
						LogDebug(AppendQuery(Module.r<string>(1807678968), query));
					}
					else
					{
						items.AddRange(response.Resource);
					}
					// A cap of 1 or more stops paging once it is reached, but whole pages are
					// appended, so the list can exceed it. For example, with a cap of 100 and
					// pages of 30, paging stops after 4 pages holding 120 items. Values below 1
					// disable the cap.
					if (_rqqGRss9BPbWCBpRIz8BzD4bsif >= 1 && items.Count >= _rqqGRss9BPbWCBpRIz8BzD4bsif)
					{
						hasMore = false;
					}
					if (IsBlank(cursor) || !hasMore)
					{
						result = items;
						break;
					}
				}
			}
			catch (Exception exception)
			{
				// The fields are cleared on both exit paths so that a finished machine does not
				// keep the list or strings alive.
				State = -2;
				items = null;
				cursor = null;
				query = null;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			items = null;
			cursor = null;
			query = null;
			Builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		internal static HttpStatusCode GetErrorCode(TwitchApiServerError error)
		{
			return error.ErrorCode;
		}

		/// <summary>
		/// This is plain concatenation, and the cursor is not escaped.
		/// </summary>
		internal static string BuildUrl(string endpoint, string separator, string cursor)
		{
			return endpoint + separator + cursor;
		}

		internal static string AppendQuery(string message, string query)
		{
			return message + query;
		}

		internal static void LogDebug(string message)
		{
			Log.Debug(message);
		}

		internal static bool IsBlank(string value)
		{
			// Both null and "" count as blank.
			return string.IsNullOrEmpty(value);
		}
	}

	/// <summary>
	/// Resolves to the first poll returned for channelId, or to null.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct GetFirstPollStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<Poll> Builder;

		public string channelId;

		public string query;

		public TwitchApiClient Client;

		private ConfiguredTaskAwaitable<List<Poll>>.ConfiguredTaskAwaiter pendingAwaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			Poll result = default(Poll);
			int state = State;
			TwitchApiClient client = Client;
			try
			{
				ConfiguredTaskAwaitable<List<Poll>>.ConfiguredTaskAwaiter awaiter;
				if (state != 0)
				{
					string url = BuildPollLookupUrl(Module.o<string>(-1674965022), channelId, Module.s<string>(941855903), query);
					// ConfigureAwait(false) lets the continuation run without the captured
					// synchronization context.
					awaiter = client.FetchItemsAsync<Poll>(url, -1).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						state = (State = 0);
						pendingAwaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = pendingAwaiter;
					pendingAwaiter = default(ConfiguredTaskAwaitable<List<Poll>>.ConfiguredTaskAwaiter);
					state = (State = -1);
				}
				List<Poll> polls = awaiter.GetResult();
				// An empty list yields null instead of throwing.
				if (polls.Count > 0)
				{
					result = polls[0];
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

		internal static string BuildPollLookupUrl(string prefix, string channelId, string separator, string query)
		{
			return prefix + channelId + separator + query;
		}
	}

	/// <summary>
	/// Resolves to the full poll list for channelId, unchanged.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct GetPollsStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<List<Poll>> Builder;

		public string channelId;

		public TwitchApiClient Client;

		private ConfiguredTaskAwaitable<List<Poll>>.ConfiguredTaskAwaiter pendingAwaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			List<Poll> result = default(List<Poll>);
			int state = State;
			TwitchApiClient client = Client;
			try
			{
				ConfiguredTaskAwaitable<List<Poll>>.ConfiguredTaskAwaiter awaiter;
				if (state != 0)
				{
					string url = BuildPollListUrl(Module.r<string>(1111957498), channelId, Module.p<string>(772225938));
					awaiter = client.FetchItemsAsync<Poll>(url, -1).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						state = (State = 0);
						pendingAwaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = pendingAwaiter;
					pendingAwaiter = default(ConfiguredTaskAwaitable<List<Poll>>.ConfiguredTaskAwaiter);
					state = (State = -1);
				}
				// Failures from FetchItemsAsync are rethrown here and fault the returned task.
				result = awaiter.GetResult();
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

		internal static string BuildPollListUrl(string prefix, string channelId, string suffix)
		{
			return prefix + channelId + suffix;
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct GetFirstPredictionStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// State follows the same scheme as the poll machines: 0 means waiting on pendingAwaiter,
		/// and -2 means done.
		/// </summary>
		public int State;

		public AsyncTaskMethodBuilder<Prediction> Builder;

		public string channelId;

		public string query;

		public TwitchApiClient Client;

		private ConfiguredTaskAwaitable<List<Prediction>>.ConfiguredTaskAwaiter pendingAwaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			Prediction result;
			int state = State;
			TwitchApiClient client = Client;
			try
			{
				ConfiguredTaskAwaitable<List<Prediction>>.ConfiguredTaskAwaiter awaiter;
				if (state != 0)
				{
					string url = JoinFourParts(Module.r<string>(2012283005), channelId, Module.p<string>(2111080124), query);
					awaiter = client.FetchItemsAsync<Prediction>(url, -1).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						state = (State = 0);
						pendingAwaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = pendingAwaiter;
					pendingAwaiter = default(ConfiguredTaskAwaitable<List<Prediction>>.ConfiguredTaskAwaiter);
					state = (State = -1);
				}
				List<Prediction> predictions = awaiter.GetResult();
				// As with polls, an empty list gives null.
				result = (predictions.Count > 0) ? predictions[0] : null;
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
	}
}
