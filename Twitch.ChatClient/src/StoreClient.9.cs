/*
 * Runs the StoreClient's asynchronous connect sequence, a login, and two other service calls as
 * state machines. The connect machine moves through Begin, Connect, StartWorkers and Listen in
 * that order. Each step either finishes at once and calls the next one, or it saves its awaiter,
 * records a resume state and returns null so that a later MoveNext re-enters the same step. Begin,
 * Connect and Listen share the owner's isConnected flag, which guards against overlapping
 * sessions. The refresh and close handlers are detached before connecting and attached again only
 * just before listening. The other three machines each await one service call with
 * ConfigureAwait(false) and pass its outcome or exception to their builder.
 */
using Module = Twitch.Common._0JzBhudSiF0YRttsqyqvyocCTcmm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Serilog;
using Twitch.ClientApi;
using Twitch.Common;

public partial class StoreClient : CacheBase
{
	private partial struct ConnectAsyncState : IAsyncStateMachine
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			StoreClient owner = Owner;
			bool? result;
			try
			{
				// States 0, 1 and 2 resume Connect, StartWorkers and Listen after their awaits,
				// and any other value starts from Begin. A null result means a step has suspended
				// on an awaiter, so the builder stays pending.
				switch (State)
				{
				case 0:
					result = Connect(owner, true);
					break;
				case 1:
					result = StartWorkers(owner, true);
					break;
				case 2:
					result = Listen(owner, true);
					break;
				default:
					result = Begin(owner);
					break;
				}
			}
			catch (Exception exception)
			{
				// -2 marks the machine as finished. An exception from any step, including a worker
				// or listener failure, faults the returned task instead of escaping MoveNext.
				State = -2;
				Builder.SetException(exception);
				return;
			}
			// Only a concrete value completes the task. It is false when a session was already
			// running or the connection failed, and otherwise it is the owner's IsDisabled after
			// listening ends.
			if (result.HasValue)
			{
				State = -2;
				Builder.SetResult(result.Value);
			}
		}

		private bool? Begin(StoreClient owner)
		{
			// A second call while a session is active returns false at once and leaves the running
			// session untouched.
			if (owner.isConnected)
			{
				return false;
			}
			owner.isConnected = true;
			// The handlers are removed here and added again in Listen, so a repeated connect never
			// leaves them subscribed twice, and they stay detached while connecting.
			owner.CacheExpired -= owner.HandleRefreshAsync;
			owner.Closed -= owner.OnClosed;
			owner.site = Site;
			owner.channelName = Section;
			// Messages queued by an earlier session are dropped before the new connection starts.
			owner.pendingMessages.Clear();
			return Connect(owner, false);
		}

		private bool? Connect(StoreClient owner, bool resuming)
		{
			ConnectionInfo info;
			try
			{
				TaskAwaiter<ConnectionInfo> awaiter;
				if (resuming)
				{
					// On resume, the awaiter saved before suspending is taken back and its field
					// is reset. State -1 marks the machine as running again.
					awaiter = connectAwaiter;
					connectAwaiter = default(TaskAwaiter<ConnectionInfo>);
					State = -1;
				}
				else
				{
					awaiter = ConnectAsync2(owner.service).GetAwaiter();
					// If the connection info is not ready yet, state 0 is stored and the builder
					// schedules a re-entry into Connect with resuming set to true once the info
					// arrives.
					if (!awaiter.IsCompleted)
					{
						State = 0;
						connectAwaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return null;
					}
				}
				info = awaiter.GetResult();
			}
			catch (ConnectionException)
			{
				// A ConnectionException ends the attempt with false rather than faulting the task.
				// Other exceptions reach the catch in MoveNext.
				LogDebug(JoinParts(Module.o<string>(1786758362), owner.logContext, Module.s<string>(532367831)));
				owner.isConnected = false;
				owner.ResetConnection();
				owner.CloseConnection();
				return false;
			}
			owner.credentials = info;
			// Missing connection info is handled like a failed connect, and isConnected is
			// cleared so a later call can try again.
			if (AreEqual(owner.credentials, null))
			{
				LogDebug(JoinParts(Module.s<string>(-1079817210), owner.logContext, Module.q<string>(-89452529)));
				// As on the ConnectionException path, clearing the flag lets Begin start a new
				// session on the next call.
				owner.isConnected = false;
				owner.ResetConnection();
				owner.CloseConnection();
				return false;
			}
			return StartWorkers(owner, false);
		}

		private bool? StartWorkers(StoreClient owner, bool resuming)
		{
			TaskAwaiter awaiter;
			if (resuming)
			{
				// Resuming from state 1 only needs to observe the combined worker task, which
				// rethrows any worker failure.
				awaiter = closeAwaiter;
				closeAwaiter = default(TaskAwaiter);
				State = -1;
				awaiter.GetResult();
			}
			else if (owner.runWorkers)
			{
				// Workers are started only when the owner's runWorkers flag is set. Otherwise
				// control goes straight to Listen.
				LogDebug(JoinParts(Module.r<string>(-1701140915), owner.logContext, Module.q<string>(-998474938)));
				List<Task> tasks = new List<Task>();
				// Message and event processing run on the thread pool, and each module gets its
				// own start task. With three modules, for example, five tasks are awaited
				// together.
				tasks.Add(RunInBackground(owner.ProcessMessagesAsync));
				tasks.Add(RunInBackground(owner.ProcessEventsAsync));
				tasks.AddRange(owner.modules.Select<ChatModule, Task>(owner.StartModuleAsync));
				// The combined task finishes only after every worker task does. GetResult rethrows
				// a worker failure, which faults the connect task before Listen runs.
				awaiter = AwaitTask(WhenAllTasks(tasks));
				if (!awaiter.IsCompleted)
				{
					State = 1;
					closeAwaiter = awaiter;
					Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
					return null;
				}
				awaiter.GetResult();
			}
			return Listen(owner, false);
		}

		private bool? Listen(StoreClient owner, bool resuming)
		{
			TaskAwaiter<bool> awaiter;
			if (resuming)
			{
				awaiter = boolAwaiter;
				boolAwaiter = default(TaskAwaiter<bool>);
				State = -1;
			}
			else
			{
				// Attaching the handlers here means refresh and close events are handled only
				// after the connection and any workers are set up.
				owner.CacheExpired += owner.HandleRefreshAsync;
				owner.Closed += owner.OnClosed;
				awaiter = owner.ListenAsync().GetAwaiter();
				if (!awaiter.IsCompleted)
				{
					State = 2;
					boolAwaiter = awaiter;
					Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
					return null;
				}
			}
			// The listen result is discarded. Once listening ends, the flag is cleared so Begin
			// accepts a new connect, and the value returned is the owner's IsDisabled.
			awaiter.GetResult();
			owner.isConnected = false;
			return owner.IsDisabled;
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		internal static Task<ConnectionInfo> ConnectAsync2(ChatService service)
		{
			return service.GetConnectionInfoAsync();
		}

		internal static string JoinParts(string first, string middle, string last)
		{
			return first + middle + last;
		}

		internal static void LogDebug(string message)
		{
			Log.Debug(message);
		}

		internal static bool AreEqual(BadgeSet left, BadgeSet right)
		{
			return BadgeSet.AreSame(left, right);
		}

		internal static Task RunInBackground(Func<Task> work)
		{
			return Task.Run(work);
		}

		internal static Task WhenAllTasks(IEnumerable<Task> tasks)
		{
			return Task.WhenAll(tasks);
		}

		internal static TaskAwaiter AwaitTask(Task task)
		{
			return task.GetAwaiter();
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct LoginStateMachine : IAsyncStateMachine
	{
		public int state;

		public AsyncTaskMethodBuilder<bool> builder;

		public StoreClient parent;

		public string userName;

		public string deviceId;

		private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter loginAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			StoreClient owner = parent;
			bool result;
			try
			{
				ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter;
				// Any state other than 0 is a first entry. The session token is read from the
				// credentials that Connect stored on the owner.
				if (state != 0)
				{
					// ConfigureAwait(false) lets the continuation run without returning to the
					// caller's synchronization context.
					awaiter = TryLoginAsync(owner.service, userName, GetSessionToken(owner.credentials), deviceId).ConfigureAwait(false).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						state = 0;
						loginAwaiter = awaiter;
						builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = loginAwaiter;
					loginAwaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
					state = -1;
				}
				// The login's bool passes straight through as the result, while a thrown exception
				// faults the task instead.
				result = awaiter.GetResult();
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

		internal static string GetSessionToken(BadgeSet badges)
		{
			return badges.GetToken();
		}

		internal static Task<bool> TryLoginAsync(ChatService service, string userName, string token, string deviceId)
		{
			return service.LoginAsync(userName, token, deviceId);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct FlushStateMachine : IAsyncStateMachine
	{
		public int state;

		public AsyncTaskMethodBuilder builder;

		public StoreClient parent;

		public string topic;

		private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter flushAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			StoreClient owner = parent;
			try
			{
				ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter;
				if (state != 0)
				{
					awaiter = TryConnectAsync(owner.service, topic, false).ConfigureAwait(false).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						state = 0;
						flushAwaiter = awaiter;
						builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = flushAwaiter;
					flushAwaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
					state = -1;
				}
				// The call's bool is read only to observe completion or rethrow a failure, and the
				// task itself completes without a value.
				awaiter.GetResult();
			}
			catch (Exception exception)
			{
				state = -2;
				builder.SetException(exception);
				return;
			}
			state = -2;
			builder.SetResult();
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			builder.SetStateMachine(stateMachine);
		}

		internal static Task<bool> TryConnectAsync(ChatService service, string topic, bool rejoin)
		{
			return service.JoinAsync(topic, rejoin);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct AccessCheckStateMachine : IAsyncStateMachine
	{
		public int state;

		public AsyncTaskMethodBuilder Builder;

		public StoreClient parent;

		public string reason;

		private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter shutdownAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			StoreClient owner = parent;
			try
			{
				ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter;
				if (state != 0)
				{
					// The reason is passed with true. As in the flush machine, only the completion
					// or failure of this call reaches the builder.
					awaiter = InvokeCheck(owner.service, reason, true).ConfigureAwait(false).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						state = 0;
						shutdownAwaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = shutdownAwaiter;
					shutdownAwaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
					state = -1;
				}
				awaiter.GetResult();
			}
			catch (Exception exception)
			{
				state = -2;
				Builder.SetException(exception);
				return;
			}
			state = -2;
			Builder.SetResult();
		}
	}
}
