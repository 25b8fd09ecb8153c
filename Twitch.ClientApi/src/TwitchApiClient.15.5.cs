/*
 * Runs several TwitchApiClient async methods as hand-written state machines, each completing an
 * AsyncTaskMethodBuilder. Each of the first four MoveNext methods starts one request through the
 * owner (ReadItemAsync or GetResourceAsync). If that request is still pending, MoveNext stores the
 * awaiter, sets state 0 and returns. On resumption it takes the awaiter back and completes the
 * builder with the result or the thrown exception. EmoteUrlsStateMachine also turns the returned
 * user records into a list of channel ids.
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
	private partial struct ClipsResponseStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// A state other than 0 means first entry, so the request is started. ConfigureAwait(false)
		/// lets the continuation run without returning to the captured context.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			LeaderboardResponse result;
			try
			{
				ConfiguredTaskAwaitable<LeaderboardResponse>.ConfiguredTaskAwaiter currentAwaiter;
				if (state != 0)
				{
					currentAwaiter = owner.ReadItemAsync(Module.r<string>(1671774640), path).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!currentAwaiter.IsCompleted)
					{
						// The awaiter is copied into a field before returning because the local is
						// lost when MoveNext exits. AwaitUnsafeOnCompleted with ref this makes the
						// builder call MoveNext again once the request finishes, and state 0 then
						// routes into the resume branch.
						state = 0;
						awaiter = currentAwaiter;
						builder.AwaitUnsafeOnCompleted(ref currentAwaiter, ref this);
						return;
					}
				}
				else
				{
					currentAwaiter = awaiter;
					// Clearing the field drops the reference to the finished task once it has been
					// taken back. State -1 marks the machine as running again.
					awaiter = default(ConfiguredTaskAwaitable<LeaderboardResponse>.ConfiguredTaskAwaiter);
					state = -1;
				}
				result = currentAwaiter.GetResult();
			}
			catch (Exception exception)
			{
				// Any exception, including one from GetResult, faults the returned task instead of
				// escaping MoveNext. State -2 marks the machine as finished.
				state = -2;
				builder.SetException(exception);
				return;
			}
			state = -2;
			builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct PageTextStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// A value of 0 means suspended on awaiter. Any other value makes MoveNext start a new
		/// request. It is set to -2 after the builder is completed.
		/// </summary>
		public int state;

		public AsyncTaskMethodBuilder<LeaderboardResponse> builder;

		public TwitchApiClient owner;

		/// <summary>
		/// Forwarded unchanged as the second argument of ReadItemAsync.
		/// </summary>
		public int path;

		/// <summary>
		/// Holds the pending awaiter only while the machine is suspended, between the state-0
		/// return and the resume.
		/// </summary>
		private ConfiguredTaskAwaitable<LeaderboardResponse>.ConfiguredTaskAwaiter awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			LeaderboardResponse result;
			try
			{
				ConfiguredTaskAwaitable<LeaderboardResponse>.ConfiguredTaskAwaiter currentAwaiter;
				if (state != 0)
				{
					// Same flow as ClipsResponseStateMachine, but it reads with a different
					// resource key.
					currentAwaiter = owner.ReadItemAsync(Module.s<string>(-1110762541), path).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!currentAwaiter.IsCompleted)
					{
						state = 0;
						awaiter = currentAwaiter;
						builder.AwaitUnsafeOnCompleted(ref currentAwaiter, ref this);
						return;
					}
				}
				else
				{
					currentAwaiter = awaiter;
					awaiter = default(ConfiguredTaskAwaitable<LeaderboardResponse>.ConfiguredTaskAwaiter);
					state = -1;
				}
				result = currentAwaiter.GetResult();
			}
			catch (Exception exception)
			{
				state = -2;
				builder.SetException(exception);
				return;
			}
			state = -2;
			builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct EventSubResponseStateMachine : IAsyncStateMachine
	{
		public int state;

		public AsyncTaskMethodBuilder<EventSubResponse> builder;

		public TwitchApiClient owner;

		private ConfiguredTaskAwaitable<EventSubResponse>.ConfiguredTaskAwaiter awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			EventSubResponse result;
			try
			{
				ConfiguredTaskAwaitable<EventSubResponse>.ConfiguredTaskAwaiter currentAwaiter;
				if (state != 0)
				{
					// The request target is a fixed string, so this method takes no caller input.
					string text = Module.q<string>(1375437734);
					currentAwaiter = owner.GetResourceAsync<EventSubResponse>(text).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!currentAwaiter.IsCompleted)
					{
						state = 0;
						awaiter = currentAwaiter;
						builder.AwaitUnsafeOnCompleted(ref currentAwaiter, ref this);
						return;
					}
				}
				else
				{
					currentAwaiter = awaiter;
					awaiter = default(ConfiguredTaskAwaitable<EventSubResponse>.ConfiguredTaskAwaiter);
					state = -1;
				}
				result = currentAwaiter.GetResult();
			}
			catch (Exception exception)
			{
				state = -2;
				builder.SetException(exception);
				return;
			}
			state = -2;
			builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct EmoteUrlsStateMachine : IAsyncStateMachine
	{
		public int state;

		public AsyncTaskMethodBuilder<IEnumerable<string>> builder;

		public string baseUrl;

		public TwitchApiClient owner;

		private ConfiguredTaskAwaitable<ApiResponse<UserRecord>>.ConfiguredTaskAwaiter awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			IEnumerable<string> result;
			try
			{
				ConfiguredTaskAwaitable<ApiResponse<UserRecord>>.ConfiguredTaskAwaiter currentAwaiter;
				if (state != 0)
				{
					// The URL is the fixed prefix followed directly by baseUrl.
					string text = CombineUrl(Module.p<string>(-49027054), baseUrl);
					currentAwaiter = owner.GetResourceAsync<ApiResponse<UserRecord>>(text).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!currentAwaiter.IsCompleted)
					{
						state = 0;
						awaiter = currentAwaiter;
						builder.AwaitUnsafeOnCompleted(ref currentAwaiter, ref this);
						return;
					}
				}
				else
				{
					currentAwaiter = awaiter;
					awaiter = default(ConfiguredTaskAwaitable<ApiResponse<UserRecord>>.ConfiguredTaskAwaiter);
					state = -1;
				}
				ApiResponse<UserRecord> response = currentAwaiter.GetResult();
				// An empty Data list yields a new empty list instead of running the projection.
				// With three records, Select maps each through GetChannelId, and ToList returns
				// three ids in the same order.
				if (response.Data.Count > 0)
				{
					// The selector delegate is built on first use and cached in a static field, so
					// later calls reuse it.
					result = response.Data.Select(SelectCache.ChannelIdSelector ?? (SelectCache.ChannelIdSelector = SelectCache.Instance.GetChannelId)).ToList();
				}
				else
				{
					result = new List<string>();
				}
			}
			catch (Exception exception)
			{
				state = -2;
				builder.SetException(exception);
				return;
			}
			state = -2;
			builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			builder.SetStateMachine(stateMachine);
		}

		/// <summary>
		/// Plain concatenation with no separator added. For example, "ab" and "cd" give "abcd", and
		/// a null value adds nothing.
		/// </summary>
		internal static string CombineUrl(string prefix, string value)
		{
			return prefix + value;
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct EmoteFetchStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// Values that must outlive a suspension are kept as fields, because locals do not survive
		/// a return from MoveNext. chunkEnumerator yields the channel ids as a sequence of groups.
		/// </summary>
		public int State;

		public AsyncTaskMethodBuilder<List<TwitchApiEmote>> Builder;

		public List<string> ChannelIds;

		public TwitchApiClient Owner;

		private List<TwitchApiEmote> emotes;

		private string baseUrl;

		private IEnumerator<IEnumerable<string>> chunkEnumerator;

		private ConfiguredTaskAwaitable<ApiResponse<TwitchApiEmote>>.ConfiguredTaskAwaiter awaiter;
	}
}
