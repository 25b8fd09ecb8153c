/*
 * Defines four async state-machine structs nested in TwitchApiClient. Each one keeps its progress
 * in State: -1 while running, a non-negative value while suspended at a given await, and -2 once
 * finished. Pending awaiters are kept in fields, so MoveNext can resume at the right await.
 * SubmitMachine and UrlRequestMachine each wrap one call on the owning client and pass its bool
 * result through. CreateClipMachine posts a create request and then reads the new clip back,
 * waiting fifteen seconds and retrying once if the first read is empty. Exceptions that are not
 * handled inside end in Builder.SetException, so the awaiting caller sees them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Serilog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Twitch.Common;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Twitch.Common.Exceptions;
using Common;

public partial class TwitchApiClient {
	/// <summary>
	/// Awaits the owner's RequestWithListAsync for Argument with a new empty list and completes
	/// with its bool. State 0 means it is suspended at that await; any other starting value issues
	/// a fresh call.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct SubmitMachine : System.Runtime.CompilerServices.IAsyncStateMachine
	{
		public int State;
		public AsyncTaskMethodBuilder<bool> Builder;
		public TwitchApiClient Owner;
		public string Argument;
		/// <summary>
		/// Holds the pending awaiter while suspended; it is reset on resume so the finished task is
		/// not kept referenced by the machine.
		/// </summary>
		private TaskAwaiter<bool> awaiterBool;

		void IAsyncStateMachine.MoveNext()
		{
			bool result;
			TaskAwaiter<bool> awaiter;
			int num = State;
			TwitchApiClient owner = Owner;
			try
			{
				if (num == 0)
				{
					awaiter = awaiterBool;
					awaiterBool = default(TaskAwaiter<bool>);
					num = (State = -1);
				}
				else
				{
					// There is no ConfigureAwait here, so the continuation may resume on the
					// caller's captured context, unlike the awaits in the other machines.
					awaiter = owner.RequestWithListAsync(Argument, new List<string>()).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						// State and the awaiter are stored before AwaitUnsafeOnCompleted because
						// the builder boxes a copy of this struct on the first suspension; values
						// set afterwards would not be in that copy.
						num = (State = 0);
						awaiterBool = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				result = awaiter.GetResult();
			}
			catch (Exception exception)
			{
				// -2 marks the machine finished on both the failure and the success path.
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

	/// <summary>
	/// Builds a URL from two fixed strings interleaved with BaseUrl and QueryString, and completes
	/// with whatever RequestSucceededAsync reports for it.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct UrlRequestMachine : System.Runtime.CompilerServices.IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<bool> Builder;

		public string BaseUrl;

		public string QueryString;

		public TwitchApiClient Owner;

		private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter configuredAwaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			bool result;
			ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter2;
			int num = State;
			TwitchApiClient owner = Owner;
			bool flag;
			try
			{
				if (num != 0)
				{
					// ConfigureAwait(false) lets the continuation run on any thread. A null
					// BaseUrl or QueryString concatenates as an empty string.
					awaiter2 = owner.RequestSucceededAsync(JoinFour(Module.s<string>(-2134691412), BaseUrl, Module.s<string>(-1162771908), QueryString)).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!awaiter2.IsCompleted)
					{
						State = 0;
						configuredAwaiter = awaiter2;
						Builder.AwaitUnsafeOnCompleted(ref awaiter2, ref this);
						return;
					}
				}
				else
				{
					awaiter2 = configuredAwaiter;
					configuredAwaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
					State = -1;
				}
				flag = awaiter2.GetResult();
				result = flag;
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

		internal static string JoinFour(string first, string second, string third, string fourth)
		{
			return first + second + third + fourth;
		}
	}

	/// <summary>
	/// Creates a clip through ApiPath, then fetches its data by the returned id, completing with
	/// the first ClipData or null.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct CreateClipMachine : System.Runtime.CompilerServices.IAsyncStateMachine
	{
		public int State;
		public AsyncTaskMethodBuilder<ClipData> Builder;
		public string ApiPath;
		public TwitchApiClient Owner;
		private ConfiguredTaskAwaitable<ApiResponse<ClipCreated>>.ConfiguredTaskAwaiter createAwaiter;

		/// <summary>
		/// Kept as a field because the retry fetch reuses it after one or more suspensions, when
		/// locals would be gone.
		/// </summary>
		private string requestUrl;

		private TaskAwaiter<ApiResponse<ClipData>> clipAwaiter;

		private TaskAwaiter delayAwaiter;

		private ConfiguredTaskAwaitable<ApiResponse<ClipData>>.ConfiguredTaskAwaiter fetchAwaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			string text = null;
			ClipData result;
			int num = State;
			TwitchApiClient owner = Owner;
			try
			{
				// The uint cast turns the initial state -1 into 4294967295, so first entry builds
				// the create URL. Resumed states 0 to 3 skip this step, leaving text null, which
				// is harmless because only the create call reads it.
				if ((uint)num > 3u)
				{
					text = ConcatTwo(Module.r<string>(2442937), ApiPath);
				}
				try
				{
					ConfiguredTaskAwaitable<ApiResponse<ClipCreated>>.ConfiguredTaskAwaiter awaiter = default(ConfiguredTaskAwaitable<ApiResponse<ClipCreated>>.ConfiguredTaskAwaiter);
					TaskAwaiter<ApiResponse<ClipData>> awaiter2 = default(TaskAwaiter<ApiResponse<ClipData>>);
					TaskAwaiter awaiter3 = default(TaskAwaiter);
					ConfiguredTaskAwaitable<ApiResponse<ClipData>>.ConfiguredTaskAwaiter awaiter4 = default(ConfiguredTaskAwaitable<ApiResponse<ClipData>>.ConfiguredTaskAwaiter);
					ApiResponse<ClipData> clips = null;
					// step records which await's result is ready in this pass. A resumed state
					// enters the chain at its matching block, and a synchronous completion
					// advances step so the next block runs without suspending.
					int step = num;
					switch (num)
					{
					case 0:
						awaiter = createAwaiter;
						createAwaiter = default(ConfiguredTaskAwaitable<ApiResponse<ClipCreated>>.ConfiguredTaskAwaiter);
						num = (State = -1);
						break;
					case 1:
						awaiter2 = clipAwaiter;
						clipAwaiter = default(TaskAwaiter<ApiResponse<ClipData>>);
						num = (State = -1);
						break;
					case 2:
						awaiter3 = delayAwaiter;
						delayAwaiter = default(TaskAwaiter);
						num = (State = -1);
						break;
					case 3:
						awaiter4 = fetchAwaiter;
						fetchAwaiter = default(ConfiguredTaskAwaitable<ApiResponse<ClipData>>.ConfiguredTaskAwaiter);
						num = (State = -1);
						break;
					default:
						// The request body is an empty JSON object, so everything the request
						// carries comes from the path.
						awaiter = owner.PostJsonAsync<ApiResponse<ClipCreated>>(text, NewJsonPayload()).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = (State = 0);
							createAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
						step = 0;
						break;
					}

					if (step == 0)
					{
						ApiResponse<ClipCreated> created = awaiter.GetResult();
						// If the create response has no entries, step stays 0 and no later block
						// runs. clips then remains null, and the result is null.
						if (created.data.Count > 0)
						{
							ClipCreated clipCreated = created.data[0];
							requestUrl = ConcatTwo(Module.q<string>(21013199), GetClipId(clipCreated));
							awaiter2 = owner.GetJsonAsync<ApiResponse<ClipData>>(requestUrl).GetAwaiter();
							if (!awaiter2.IsCompleted)
							{
								num = (State = 1);
								clipAwaiter = awaiter2;
								Builder.AwaitUnsafeOnCompleted(ref awaiter2, ref this);
								return;
							}
							step = 1;
						}
					}

					if (step == 1)
					{
						clips = awaiter2.GetResult();
						// An empty first read causes one 15-second delay and a single refetch; a
						// second empty read still yields null.
						if (clips.data.Count == 0)
						{
							awaiter3 = GetTaskAwaiter(DelayAsync(TimeSpan.FromSeconds(15.0)));
							if (!awaiter3.IsCompleted)
							{
								num = (State = 2);
								delayAwaiter = awaiter3;
								Builder.AwaitUnsafeOnCompleted(ref awaiter3, ref this);
								return;
							}
							step = 2;
						}
					}

					if (step == 2)
					{
						awaiter3.GetResult();
						awaiter4 = owner.GetJsonAsync<ApiResponse<ClipData>>(requestUrl).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
						if (!awaiter4.IsCompleted)
						{
							num = (State = 3);
							fetchAwaiter = awaiter4;
							Builder.AwaitUnsafeOnCompleted(ref awaiter4, ref this);
							return;
						}
						step = 3;
					}

					if (step == 3)
					{
						clips = awaiter4.GetResult();
					}

					// For example, a first read with one clip returns that clip. A first read that
					// is empty followed by an empty retry returns null.
					result = (clips != null && clips.data.Count > 0) ? clips.data[0] : null;
				}
				catch (TwitchApiError)
				{
					// A TwitchApiError from any of the requests or the delay chain completes the
					// machine with null rather than faulting; other exceptions reach the outer
					// catch.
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

		internal static string ConcatTwo(string first, string second)
		{
			return first + second;
		}

		internal static JObject NewJsonPayload()
		{
			return new JObject();
		}

		internal static string GetClipId(ClipCreated clip)
		{
			return clip.Id;
		}

		internal static Task DelayAsync(TimeSpan delay)
		{
			return Task.Delay(delay);
		}

		internal static TaskAwaiter GetTaskAwaiter(Task task)
		{
			return task.GetAwaiter();
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct EventSubStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<EventSubResponse> Builder;

		public string SessionId;

		public string Callback;

		public Dictionary<string, string> Condition;

		public string Secret;

		public TwitchApiClient Owner;

		/// <summary>
		/// Holds the awaiter for a pending EventSubResponse request, configured not to resume on
		/// the captured context, across a suspension.
		/// </summary>
		private ConfiguredTaskAwaitable<EventSubResponse>.ConfiguredTaskAwaiter responseAwaiter;
	}
}
