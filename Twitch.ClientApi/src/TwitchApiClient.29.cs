/*
 * Four asynchronous state machines for TwitchApiClient, each returning a bool through its
 * AsyncTaskMethodBuilder. Every MoveNext first checks its inputs and, if they pass, either posts a
 * JSON body through SendJsonAsync or calls SearchUsersAsync, awaiting with ConfigureAwait(false).
 * If the await is not yet complete, it stores the awaiter, sets State to 0 and returns; the
 * builder then calls MoveNext again, which skips the checks and reads the stored awaiter. When it
 * finishes, State is set to -2 and the builder receives either the result or the exception.
 */
#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{
    private partial struct ChannelListStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// On the first call it checks Pages before sending. More than 10 entries, or any entry
        /// flagged by IsInvalidEntry, logs an error and yields false without a request. For
        /// example, 11 pages gives false at once.
        /// </summary>
        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            TwitchApiClient owner = Owner;
            bool result = false;
            try
            {
                string url = null;
                JObject body = null;
                // On resumption (state 0) validation is skipped and control goes straight to the
                // stored awaiter. The null url and body are then never read.
                bool send = state == 0;
                if (state != 0)
                {
                    if (Pages.Count > 10)
                    {
                        Log.Error(string.Format(Module.r<string>(440910452), Pages.Count));
                        result = false;
                    }
                    else
                    {
                        // ToList materialises the flagged entries once, so Count and the joined
                        // log message both use the same list.
                        List<string> invalid = Enumerable.ToList(Enumerable.Where(Pages, DelegateCache.Instance.IsInvalidEntry));
                        if (invalid.Count > 0)
                        {
                            Log.Error(string.Format(Module.q<string>(1869443851), invalid.Count, string.Join(Module.o<string>(1537840682), invalid)));
                            result = false;
                        }
                        else
                        {
                            // The target URL is a fixed prefix with Key appended, and the body
                            // carries Pages as a JSON array.
                            url = Module.p<string>(995923403) + Key;
                            body = new JObject();
                            body.Add(Module.s<string>(-57938586), JArray.FromObject(Pages));
                            send = true;
                        }
                    }
                }
                if (send)
                {
                    try
                    {
                        ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter;
                        if (state != 0)
                        {
                            // Only the first pass starts the request; on resumption it must not be
                            // sent again.
                            awaiter = owner.SendJsonAsync<bool>(url, body).ConfigureAwait(false).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                state = 0;
                                State = 0;
                                Awaiter = awaiter;
                                // Passing ref this lets the builder box the struct on first
                                // suspension, so fields such as Awaiter survive until MoveNext
                                // runs again.
                                TaskBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            awaiter = Awaiter;
                            // The stored awaiter is cleared so the finished task is not kept alive
                            // by this struct.
                            Awaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
                            state = -1;
                            State = -1;
                        }
                        // GetResult rethrows any failure from SendJsonAsync. A TwitchApiError
                        // becomes false, and any other exception reaches the outer catch and
                        // faults the task.
                        result = awaiter.GetResult();
                    }
                    catch (TwitchApiError)
                    {
                        result = false;
                    }
                }
            }
            catch (Exception exception)
            {
                // -2 marks the machine as finished before the task is completed with the
                // exception.
                State = -2;
                TaskBuilder.SetException(exception);
                return;
            }
            State = -2;
            TaskBuilder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            TaskBuilder.SetStateMachine(stateMachine);
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct SubmitStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// 0 means suspended at the await; any other value starts from the top; -1 while running
        /// after a resume; -2 once finished.
        /// </summary>
        public int State;

        public AsyncTaskMethodBuilder<bool> TaskBuilder;

        public string Name;

        public string Value;

        public TwitchApiClient Owner;

        private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter Awaiter;

        /// <summary>
        /// Posts Value under a fixed key to a URL built from a fixed prefix plus Name. There is no
        /// input check, so every first call sends a request.
        /// </summary>
        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            TwitchApiClient owner = Owner;
            bool result;
            try
            {
                string url = null;
                JObject body = null;
                // The URL and body are built only on the first pass; a resume goes directly to the
                // stored awaiter.
                if (state != 0)
                {
                    url = Module.s<string>(376572756) + Name;
                    body = new JObject();
                    body.Add(Module.s<string>(-247546411), (JToken)Value);
                }
                try
                {
                    ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter;
                    if (state != 0)
                    {
                        awaiter = owner.SendJsonAsync<bool>(url, body).ConfigureAwait(false).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            state = 0;
                            State = 0;
                            Awaiter = awaiter;
                            TaskBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = Awaiter;
                        Awaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
                        state = -1;
                        State = -1;
                    }
                    result = awaiter.GetResult();
                }
                catch (TwitchApiError)
                {
                    result = false;
                }
            }
            catch (Exception exception)
            {
                State = -2;
                TaskBuilder.SetException(exception);
                return;
            }
            State = -2;
            TaskBuilder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            TaskBuilder.SetStateMachine(stateMachine);
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct ValidateStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<bool> TaskBuilder;

        public TwitchApiClient Owner;

        public int ItemId;

        public string ChannelName;

        public bool IncludeHidden;

        private ConfiguredTaskAwaitable<ApiResponse2>.ConfiguredTaskAwaiter Awaiter;

        /// <summary>
        /// Yields true only when SearchUsersAsync returns a non-null response for ChannelName, with
        /// IncludeHidden and ItemId passed as the sixth and seventh arguments.
        /// </summary>
        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            TwitchApiClient owner = Owner;
            bool result;
            try
            {
                // ItemId must appear in owner.AllowedWaitTimes. The state == 0 test short-circuits
                // so a resumed call is not rechecked. For example, with allowed values {1, 5} and
                // ItemId 3, the warning branch runs and the result is false.
                if (state == 0 || Enumerable.Contains<int>(owner.AllowedWaitTimes, ItemId))
                {
                    ConfiguredTaskAwaitable<ApiResponse2>.ConfiguredTaskAwaiter awaiter;
                    if (state != 0)
                    {
                        awaiter = owner.SearchUsersAsync(ChannelName, null, null, null, null, IncludeHidden, ItemId, null, null, null).ConfigureAwait(false).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            state = 0;
                            State = 0;
                            Awaiter = awaiter;
                            TaskBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = Awaiter;
                        Awaiter = default(ConfiguredTaskAwaitable<ApiResponse2>.ConfiguredTaskAwaiter);
                        state = -1;
                        State = -1;
                    }
                    ApiResponse2 response = awaiter.GetResult();
                    // A null response counts as failure. Exceptions are not caught here and fault
                    // the task instead.
                    result = response != null;
                }
                else
                {
                    // The warning lists every allowed value, joined by the same separator the
                    // channel list uses, followed by the rejected ItemId.
                    Log.Warning(string.Format(Module.p<string>(-840164613), string.Join<int>(Module.o<string>(1537840682), owner.AllowedWaitTimes), ItemId));
                    result = false;
                }
            }
            catch (Exception exception)
            {
                State = -2;
                TaskBuilder.SetException(exception);
                return;
            }
            State = -2;
            TaskBuilder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            TaskBuilder.SetStateMachine(stateMachine);
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct ShieldModeStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<bool> TaskBuilder;

        public int Duration;

        public TwitchApiClient Owner;

        public string UserName;

        public bool Strict;

        private ConfiguredTaskAwaitable<ApiResponse2>.ConfiguredTaskAwaiter Awaiter;

        /// <summary>
        /// Calls SearchUsersAsync for UserName with Strict and Duration as the fourth and fifth
        /// arguments. It succeeds when the response is non-null.
        /// </summary>
        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            TwitchApiClient owner = Owner;
            bool result;
            try
            {
                // Duration is accepted from 0 to 129600 inclusive. For example, 129600 proceeds,
                // while -1 or 129601 log a warning and return false with no request.
                if (state == 0 || (Duration >= 0 && Duration <= 129600))
                {
                    ConfiguredTaskAwaitable<ApiResponse2>.ConfiguredTaskAwaiter awaiter;
                    if (state != 0)
                    {
                        awaiter = owner.SearchUsersAsync(UserName, null, null, Strict, Duration, null, null, null, null, null).ConfigureAwait(false).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            state = 0;
                            State = 0;
                            Awaiter = awaiter;
                            TaskBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = Awaiter;
                        Awaiter = default(ConfiguredTaskAwaitable<ApiResponse2>.ConfiguredTaskAwaiter);
                        state = -1;
                        State = -1;
                    }
                    ApiResponse2 response = awaiter.GetResult();
                    // Like the validate machine, there is no TwitchApiError catch, so API errors
                    // propagate to the caller's task.
                    result = response != null;
                }
                else
                {
                    Log.Warning(string.Format(Module.o<string>(1690026444), Duration));
                    result = false;
                }
            }
            catch (Exception exception)
            {
                State = -2;
                TaskBuilder.SetException(exception);
                return;
            }
            State = -2;
            TaskBuilder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            TaskBuilder.SetStateMachine(stateMachine);
        }
    }
}
#pragma warning restore CS1591
