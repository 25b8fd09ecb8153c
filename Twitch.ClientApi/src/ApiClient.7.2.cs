/*
 * Async state machines for ApiClient, each awaiting one request through Owner and completing its
 * Builder with a single result. MoveNext issues the request when State is not 0. If the request is
 * still pending, it stores the awaiter and returns; when resumed, it restores that awaiter. State
 * -2 marks completion on both the success and the exception paths. FirstPage and LoadSingle unwrap
 * an Envelope into one item or null, while ConcatAndLoad and PrefixedLoad build a key and return
 * the fetched Page as a Viewer. ListPages declares the fields for a machine that awaits a
 * List<Channel> and completes with a Channel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Serilog;

public partial class ApiClient
{
	private partial struct FirstPageStateMachine : IAsyncStateMachine
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			try
			{
				Page result;
				ConfiguredTaskAwaitable<Envelope<Page>>.ConfiguredTaskAwaiter awaiter;
				// State 0 means MoveNext is resuming after a pending await; any other value means
				// first entry, so the request is issued.
				if (State != 0)
				{
					ConfiguredTaskAwaitable<Envelope<Page>> configuredTaskAwaitable = Owner.GetJsonAsync<Envelope<Page>>(Key).ConfigureAwait(false);
					awaiter = configuredTaskAwaitable.GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						// The resume point and awaiter are saved before scheduling, because the
						// builder may call MoveNext again as soon as the task finishes.
						State = 0;
						this.awaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = this.awaiter;
					// Clearing the stored awaiter stops this struct from keeping the finished task
					// alive; State returns to running.
					this.awaiter = default(ConfiguredTaskAwaitable<Envelope<Page>>.ConfiguredTaskAwaiter);
					int num = -1;
					State = num;
				}
				Envelope<Page> result2 = awaiter.GetResult();
				// Any non-empty envelope yields its first item, so 3 items return Items[0] and the
				// rest are dropped. Zero items are logged at debug level and give null rather than
				// an exception.
				if (result2.Items.Count > 0)
				{
					result = result2.Items[0];
				}
				else
				{
					Log.Debug("Sentinel '{Key}' is observing zero items", Key);
					result = null;
				}
				State = -2;
				Builder.SetResult(result);
			}
			catch (Exception exception)
			{
				// Exceptions from the request or GetResult fault the returned task instead of
				// propagating out of MoveNext.
				State = -2;
				Builder.SetException(exception);
			}
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			// Forwards to the builder, which keeps the boxed copy of this struct it later resumes.
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct ConcatAndLoadStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// 0 while suspended on the page request, -2 once finished, otherwise running or not yet
		/// started.
		/// </summary>
		public int State;

		public AsyncTaskMethodBuilder<Viewer> Builder;

		public string Suffix;

		public ApiClient Owner;

		/// <summary>
		/// Holds the pending awaiter only between suspension and resumption.
		/// </summary>
		private ConfiguredTaskAwaitable<Page>.ConfiguredTaskAwaiter awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			try
			{
				ConfiguredTaskAwaitable<Page>.ConfiguredTaskAwaiter awaiter;
				if (State != 0)
				{
					// The page key is an arrow separator followed by Suffix, so Suffix "abc" gives
					// " -> abc".
					ConfiguredTaskAwaitable<Page> configuredTaskAwaitable = Owner.GetPageAsync(" -> " + Suffix).ConfigureAwait(false);
					awaiter = configuredTaskAwaitable.GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						int num = 0;
						State = num;
						this.awaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = this.awaiter;
					this.awaiter = default(ConfiguredTaskAwaitable<Page>.ConfiguredTaskAwaiter);
					int num2 = -1;
					State = num2;
				}
				Page result = awaiter.GetResult();
				// The fetched Page is assigned to a Viewer, so Page must convert to Viewer to
				// match the builder's result type.
				Viewer result2 = result;
				State = -2;
				Builder.SetResult(result2);
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
			}
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct PrefixedLoadStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<Viewer> Builder;

		public string Key;

		public ApiClient Owner;

		private ConfiguredTaskAwaitable<Page>.ConfiguredTaskAwaiter awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			try
			{
				ConfiguredTaskAwaitable<Page>.ConfiguredTaskAwaiter awaiter;
				if (State != 0)
				{
					// Key is appended to the streams endpoint without escaping.
					string arg = "https://api.twitch.tv/kraken/streams/" + Key;
					ConfiguredTaskAwaitable<Page> configuredTaskAwaitable = Owner.GetPageAsync(arg).ConfigureAwait(false);
					awaiter = configuredTaskAwaitable.GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						int num = 0;
						State = num;
						this.awaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = this.awaiter;
					this.awaiter = default(ConfiguredTaskAwaitable<Page>.ConfiguredTaskAwaiter);
					int num2 = -1;
					State = num2;
				}
				Page result = awaiter.GetResult();
				Viewer result2 = result;
				State = -2;
				Builder.SetResult(result2);
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
			}
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct LoadSingleStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<Record> Builder;

		public string Login;

		public ApiClient Owner;

		/// <summary>
		/// Kept in a field rather than a local because the debug log still needs it after MoveNext
		/// resumes from the await.
		/// </summary>
		private string lookupKey;

		private ConfiguredTaskAwaitable<Envelope<Record>>.ConfiguredTaskAwaiter awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			try
			{
				Record result;
				ConfiguredTaskAwaitable<Envelope<Record>>.ConfiguredTaskAwaiter awaiter;
				if (State != 0)
				{
					// Login is appended to the users query string without escaping.
					lookupKey = "https://api.twitch.tv/kraken/users?login=" + Login;
					ConfiguredTaskAwaitable<Envelope<Record>> configuredTaskAwaitable = Owner.GetJsonAsync<Envelope<Record>>(lookupKey).ConfigureAwait(false);
					awaiter = configuredTaskAwaitable.GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						int num = 0;
						State = num;
						this.awaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = this.awaiter;
					this.awaiter = default(ConfiguredTaskAwaitable<Envelope<Record>>.ConfiguredTaskAwaiter);
					int num2 = -1;
					State = num2;
				}
				Envelope<Record> result2 = awaiter.GetResult();
				// Only exactly one match counts: zero or two matching users both log the lookup
				// key and yield null.
				if (result2.Items.Count == 1)
				{
					result = result2.Items[0];
				}
				else
				{
					Log.Debug("Display name not available - '{LookupKey}'", lookupKey);
					result = null;
				}
				State = -2;
				// Cleared on both exits so the finished machine keeps no reference to the string.
				lookupKey = null;
				Builder.SetResult(result);
			}
			catch (Exception exception)
			{
				State = -2;
				lookupKey = null;
				Builder.SetException(exception);
			}
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct ListPagesStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<Channel> Builder;

		public string PartOne;

		public string PartTwo;

		public ApiClient Owner;

		/// <summary>
		/// Awaits a List&lt;Channel&gt;, while the builder completes with a single Channel.
		/// </summary>
		private ConfiguredTaskAwaitable<List<Channel>>.ConfiguredTaskAwaiter awaiter;
	}
}
