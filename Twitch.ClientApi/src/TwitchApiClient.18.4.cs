/*
 * Async state machines that run TwitchApiClient's fetches for predictions, page records and a page
 * result. Each MoveNext builds a request string by joining fixed segments with caller-supplied
 * fields. It then awaits a call on Owner with ConfigureAwait(false) and completes the builder's
 * task with the result or the exception. State is 0 while suspended on the saved Awaiter and -2
 * once finished; any other value starts the request. Only SinglePageRecordStateMachine reshapes
 * its result; the others pass the awaited value through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	private partial struct PredictionsFetchStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// Forwards to the builder, which records the machine it has to resume; this struct stores
		/// nothing itself.
		/// </summary>
		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		/// <summary>
		/// Joins the four parts in order; a null part adds nothing because string + treats null as
		/// empty.
		/// </summary>
		internal static string BuildUrl(string first, string second, string third, string fourth)
		{
			return first + second + third + fourth;
		}
	}

	/// <summary>
	/// Awaits one call that yields a list of Prediction for a request built around QueryValue, and
	/// completes with that list as returned.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct PredictionListStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// 0 sends MoveNext to the resume branch, -2 marks completion, and any other value starts
		/// the request.
		/// </summary>
		public int State;

		/// <summary>
		/// Owns the task handed to the caller; SetResult or SetException on it ends the operation.
		/// </summary>
		public AsyncTaskMethodBuilder<List<Prediction>> Builder;

		public string QueryValue;

		public TwitchApiClient Owner;

		/// <summary>
		/// Holds the pending awaiter only across a suspension and is cleared on resume.
		/// </summary>
		private ConfiguredTaskAwaitable<List<Prediction>>.ConfiguredTaskAwaiter Awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			List<Prediction> list;
			try
			{
				ConfiguredTaskAwaitable<List<Prediction>>.ConfiguredTaskAwaiter configuredTaskAwaiter;
				if (State == 0)
				{
					// Takes back the saved awaiter and resets the field so the struct keeps no
					// stale awaiter once it is running again.
					configuredTaskAwaiter = Awaiter;
					Awaiter = default(ConfiguredTaskAwaitable<List<Prediction>>.ConfiguredTaskAwaiter);
					State = -1;
				}
				else
				{
					// Request text is fixed segment, then QueryValue, then fixed segment; a null
					// QueryValue contributes nothing.
					string text = BuildQuery(Module.p<string>(1134627226), QueryValue, Module.s<string>(-377674729));
					configuredTaskAwaiter = Owner._IXHrH8YB6VIB0WqGmCeFO2z0VEwA<Prediction>(text, -1).ConfigureAwait(false).GetAwaiter();
					// An already completed task is read straight away below, with no suspension.
					if (!configuredTaskAwaiter.IsCompleted)
					{
						State = 0;
						Awaiter = configuredTaskAwaiter;
						// Registers this machine to be resumed through MoveNext when the task
						// finishes; State 0 set above routes that call to the resume branch.
						Builder.AwaitUnsafeOnCompleted(ref configuredTaskAwaiter, ref this);
						return;
					}
				}
				// GetResult rethrows a faulted task's exception, which the catch turns into a
				// faulted result.
				list = configuredTaskAwaiter.GetResult();
			}
			catch (Exception exception)
			{
				// Exceptions from building the string, the call or GetResult fault the returned
				// task instead of escaping MoveNext.
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult(list);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		internal static string BuildQuery(string first, string second, string third)
		{
			return first + second + third;
		}
	}

	/// <summary>
	/// Fetches page records for a six-part request and completes with a single record or null.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct SinglePageRecordStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<PageRecord> Builder;

		public string First;

		public string Second;

		public string Third;

		public TwitchApiClient Owner;

		private ConfiguredTaskAwaitable<List<PageRecord>>.ConfiguredTaskAwaiter Awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			PageRecord record;
			try
			{
				ConfiguredTaskAwaitable<List<PageRecord>>.ConfiguredTaskAwaiter configuredTaskAwaiter;
				if (State == 0)
				{
					configuredTaskAwaiter = Awaiter;
					Awaiter = default(ConfiguredTaskAwaitable<List<PageRecord>>.ConfiguredTaskAwaiter);
					State = -1;
				}
				else
				{
					// Alternates three fixed segments with First, Second and Third, in that order.
					string text = JoinUrlParts(new string[6]
					{
						Module.p<string>(1354339394),
						First,
						Module.o<string>(-2080672534),
						Second,
						Module.r<string>(-1054943407),
						Third
					});
					configuredTaskAwaiter = Owner._IXHrH8YB6VIB0WqGmCeFO2z0VEwA<PageRecord>(text, -1).ConfigureAwait(false).GetAwaiter();
					if (!configuredTaskAwaiter.IsCompleted)
					{
						State = 0;
						Awaiter = configuredTaskAwaiter;
						Builder.AwaitUnsafeOnCompleted(ref configuredTaskAwaiter, ref this);
						return;
					}
				}
				List<PageRecord> list = configuredTaskAwaiter.GetResult();
				// Only a count of exactly one yields a record; for example, 0 or 2 records both
				// complete with null.
				if (list.Count == 1)
				{
					record = list[0];
				}
				else
				{
					record = null;
				}
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult(record);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		/// <summary>
		/// string.Concat treats null array elements as empty, so a null First, Second or Third just
		/// drops out.
		/// </summary>
		internal static string JoinUrlParts(string[] parts)
		{
			return string.Concat(parts);
		}
	}

	/// <summary>
	/// Fetches page records for a nine-part request and completes with the list as returned,
	/// however many entries it has.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct PageRecordListStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<List<PageRecord>> Builder;

		public string First;

		public string Second;

		public string Third;

		public string Fourth;

		public TwitchApiClient Owner;

		private ConfiguredTaskAwaitable<List<PageRecord>>.ConfiguredTaskAwaiter Awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			List<PageRecord> list;
			try
			{
				ConfiguredTaskAwaitable<List<PageRecord>>.ConfiguredTaskAwaiter awaiter;
				if (State == 0)
				{
					awaiter = Awaiter;
					Awaiter = default(ConfiguredTaskAwaitable<List<PageRecord>>.ConfiguredTaskAwaiter);
					State = -1;
				}
				else
				{
					// Five fixed segments wrap First through Fourth, with a fixed segment both
					// first and last.
					string text = JoinPathParts(new string[9]
					{
						Module.r<string>(1260259593),
						First,
						Module.p<string>(-1362497358),
						Second,
						Module.s<string>(-1574903389),
						Third,
						Module.o<string>(-721957850),
						Fourth,
						Module.o<string>(12105303)
					});
					awaiter = Owner._IXHrH8YB6VIB0WqGmCeFO2z0VEwA<PageRecord>(text, -1).ConfigureAwait(false).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = 0;
						Awaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				list = awaiter.GetResult();
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult(list);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		internal static string JoinPathParts(string[] parts)
		{
			return string.Concat(parts);
		}
	}

	/// <summary>
	/// Takes no caller values; it awaits _ILMvVKssw9znyxEXEpm4jHf5qfA with one fixed argument and
	/// completes with its PageResult unchanged.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct PageResultStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<PageResult> Builder;

		public TwitchApiClient Owner;

		private ConfiguredTaskAwaitable<PageResult>.ConfiguredTaskAwaiter Awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			PageResult result;
			try
			{
				ConfiguredTaskAwaitable<PageResult>.ConfiguredTaskAwaiter configuredTaskAwaiter;
				if (State == 0)
				{
					configuredTaskAwaiter = Awaiter;
					Awaiter = default(ConfiguredTaskAwaitable<PageResult>.ConfiguredTaskAwaiter);
					State = -1;
				}
				else
				{
					configuredTaskAwaiter = Owner._ILMvVKssw9znyxEXEpm4jHf5qfA(Module.o<string>(-174899740)).ConfigureAwait(false).GetAwaiter();
					if (!configuredTaskAwaiter.IsCompleted)
					{
						State = 0;
						Awaiter = configuredTaskAwaiter;
						Builder.AwaitUnsafeOnCompleted(ref configuredTaskAwaiter, ref this);
						return;
					}
				}
				// A faulted call rethrows here and is routed to SetException by the catch.
				result = configuredTaskAwaiter.GetResult();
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
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct GetShieldModeMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<ShieldModeStatus> Builder;

		/// <summary>
		/// ChannelId and Token are the only caller inputs this machine carries besides Owner.
		/// </summary>
		public string ChannelId;

		public string Token;

		public TwitchApiClient Owner;

		/// <summary>
		/// The awaited value is a List&lt;ShieldModeStatus&gt;, while the builder completes with a
		/// single ShieldModeStatus.
		/// </summary>
		private ConfiguredTaskAwaitable<List<ShieldModeStatus>>.ConfiguredTaskAwaiter Awaiter;
	}
}
