/*
 * Nested async state machines for ApiClient, each driven by an AsyncTaskMethodBuilder through
 * MoveNext and sharing one state convention: 0 means suspended on a pending await, -1 means
 * running, and -2 means finished with a result or an exception. ParseResponseStateMachine reads an
 * HttpResponseMessage body as a stream and deserializes its JSON into T0 with the shared
 * ApiClient.Serializer, disposing each reader it opens. JoinedKeyCheck, PairedKeyCheck and
 * KeyPairCheck each build one string from two caller values and fixed literals, pass it to
 * Owner.Delete, and hand back that call's bool. DeleteManyMachine holds the state for a delete
 * over a key and a sequence of items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Diagnostics;

public partial class ApiClient
{
    private partial struct ParseResponseStateMachine<T0> : IAsyncStateMachine
    {
        void IAsyncStateMachine.MoveNext()
        {
            T0 result;
            // num is a local copy of State, and later steps branch on it; on the first pass it is
            // whatever State the caller started with.
            int num = this.State;
            try
            {
                ConfiguredTaskAwaitable<Stream>.ConfiguredTaskAwaiter awaiter;
                // Any value other than 0 starts the read; 0 means the stream task was already
                // awaited and this call is the continuation.
                if (num != 0)
                {
                    // ConfigureAwait(false) lets the continuation run without returning to the
                    // caller's synchronization context.
                    ConfiguredTaskAwaitable<Stream> awaitable = ReadContentStreamAsync(GetContent(this.Response)).ConfigureAwait(false);
                    awaiter = awaitable.GetAwaiter();
                    if (!awaiter.IsCompleted)
                    {
                        // State and the awaiter must be stored before AwaitUnsafeOnCompleted,
                        // because the builder may box this struct and resume from that copy.
                        num = 0;
                        this.State = 0;
                        this.streamAwaiter = awaiter;
                        this.Builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<Stream>.ConfiguredTaskAwaiter, ParseResponseStateMachine<T0>>(ref awaiter, ref this);
                        return;
                    }
                }
                else
                {
                    awaiter = this.streamAwaiter;
                    // Clearing the stored awaiter drops its reference to the finished task once
                    // its result has been taken.
                    this.streamAwaiter = default(ConfiguredTaskAwaitable<Stream>.ConfiguredTaskAwaiter);
                    num = -1;
                    this.State = -1;
                }
                // GetResult rethrows any failure from reading the content, and the catch below
                // turns it into a faulted task.
                Stream stream = awaiter.GetResult();
                try
                {
                    StreamReader streamReader = CreateStreamReader(stream);
                    try
                    {
                        JsonTextReader jsonTextReader = CreateJsonReader(streamReader);
                        try
                        {
                            // Deserialize reads the whole JSON value from the reader; an exception
                            // here still runs the three finally blocks before reaching the outer
                            // catch.
                            result = ApiClient.Serializer.Deserialize<T0>(jsonTextReader);
                        }
                        finally
                        {
                            // Disposal is guarded by num < 0 so that a suspended machine would
                            // keep its resources. No await follows this point, so on the -1 path
                            // the JSON reader, stream reader and stream are closed in that order.
                            if (num < 0 && jsonTextReader != null)
                            {
                                DisposeResource(jsonTextReader);
                            }
                        }
                    }
                    finally
                    {
                        if (num < 0 && streamReader != null)
                        {
                            DisposeResource(streamReader);
                        }
                    }
                }
                finally
                {
                    if (num < 0 && stream != null)
                    {
                        DisposeResource(stream);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception ends the machine at -2 and faults the returned task instead of
                // escaping MoveNext.
                this.State = -2;
                this.Builder.SetException(exception);
                return;
            }
            this.State = -2;
            this.Builder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            // Passes the boxed copy of this machine to the builder so that later continuations run
            // on that copy.
            this.Builder.SetStateMachine(stateMachine);
        }

        internal static HttpContent GetContent(HttpResponseMessage b)
        {
            return b.Content;
        }

        internal static Task<Stream> ReadContentStreamAsync(HttpContent b)
        {
            return b.ReadAsStreamAsync();
        }

        internal static StreamReader CreateStreamReader(Stream b)
        {
            return new StreamReader(b);
        }

        internal static JsonTextReader CreateJsonReader(TextReader b)
        {
            return new JsonTextReader(b);
        }

        internal static void DisposeResource(IDisposable b)
        {
            b.Dispose();
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct JoinedKeyCheck : IAsyncStateMachine
    {
        /// <summary>
        /// Same convention as the response parser: 0 while awaiting Delete, -1 while running, -2
        /// when done.
        /// </summary>
        public int State;
        public AsyncTaskMethodBuilder<bool> Builder;
        /// <summary>
        /// FirstPart is written into the key twice, and SecondPart once.
        /// </summary>
        public string FirstPart;
        public string SecondPart;
        public ApiClient Owner;
        /// <summary>
        /// Holds the Delete awaiter only between suspension and resumption.
        /// </summary>
        private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter pendingAwaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            bool result;
            int num = this.State;
            ApiClient owner = this.Owner;
            try
            {
                ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter;
                if (num != 0)
                {
                    // The key is the six pieces in order. With FirstPart "a" and SecondPart "b" it
                    // reads literal1 + "a" + literal2 + "a" + literal3 + "b".
                    string text = JoinParts(new string[]
                    {
                        Module.s<string>(-1317296977),
                        this.FirstPart,
                        Module.o<string>(1755468883),
                        this.FirstPart,
                        Module.s<string>(210847664),
                        this.SecondPart
                    });
                    // The machine's bool result is exactly what Delete returns; this struct adds
                    // no checks of its own.
                    ConfiguredTaskAwaitable<bool> awaitable = owner.Delete(text).ConfigureAwait(false);
                    awaiter = awaitable.GetAwaiter();
                    if (!awaiter.IsCompleted)
                    {
                        this.State = 0;
                        this.pendingAwaiter = awaiter;
                        this.Builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter, JoinedKeyCheck>(ref awaiter, ref this);
                        return;
                    }
                }
                else
                {
                    awaiter = this.pendingAwaiter;
                    this.pendingAwaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
                    // Resuming resets State to -1 so that a re-entry before completion is not
                    // mistaken for a pending await.
                    this.State = -1;
                }
                result = awaiter.GetResult();
            }
            catch (Exception exception)
            {
                this.State = -2;
                this.Builder.SetException(exception);
                return;
            }
            this.State = -2;
            this.Builder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            this.Builder.SetStateMachine(stateMachine);
        }

        internal static string JoinParts(string[] b)
        {
            // string.Concat treats a null element as empty, so a null part leaves no gap in the
            // key.
            return string.Concat(b);
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct PairedKeyCheck : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder<bool> Builder;
        /// <summary>
        /// Left and Right are compared before any request is made, and then joined into the key.
        /// </summary>
        public string Left;
        public string Right;
        public ApiClient Owner;
        private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter pendingAwaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            bool result;
            int num = this.State;
            ApiClient owner = this.Owner;
            try
            {
                // The equality test runs only on the first pass (num != 0); a resumed call goes
                // straight to the awaiter. Equal values, for example Left "x" and Right "x", give
                // false without calling Delete.
                if (num != 0 && AreValuesEqual(this.Left, this.Right))
                {
                    result = false;
                }
                else
                {
                    ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter;
                    if (num != 0)
                    {
                        // With Left "x" and Right "y" the key is literal1 + "x" + literal2 + "y";
                        // a null side adds nothing.
                        string text = ConcatKeyParts(Module.s<string>(-1446506676), this.Left, Module.q<string>(748401209), this.Right);
                        ConfiguredTaskAwaitable<bool> awaitable = owner.Delete(text).ConfigureAwait(false);
                        awaiter = awaitable.GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            this.State = 0;
                            this.pendingAwaiter = awaiter;
                            // AwaitUnsafeOnCompleted schedules MoveNext again on the stored copy
                            // once Delete's task completes.
                            this.Builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter, PairedKeyCheck>(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.pendingAwaiter;
                        this.pendingAwaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
                        this.State = -1;
                    }
                    // GetResult returns Delete's bool or rethrows its exception into the catch
                    // below.
                    result = awaiter.GetResult();
                }
            }
            catch (Exception exception)
            {
                this.State = -2;
                this.Builder.SetException(exception);
                return;
            }
            this.State = -2;
            this.Builder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            this.Builder.SetStateMachine(stateMachine);
        }

        internal static bool AreValuesEqual(string b, string @as)
        {
            // The == operator on strings compares by ordinal value, and two nulls count as equal.
            return b == @as;
        }

        internal static string ConcatKeyParts(string b, string @as, string by, string @do)
        {
            // String + treats null operands as empty strings, so this never throws on null input.
            return b + @as + by + @do;
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct KeyPairCheck : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder<bool> Builder;
        /// <summary>
        /// Left and Right play the same roles as in PairedKeyCheck, but the key uses different
        /// literals.
        /// </summary>
        public string Left;
        public string Right;
        public ApiClient Owner;
        private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter pendingAwaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            bool result;
            int num = this.State;
            ApiClient owner = this.Owner;
            try
            {
                // If both keys are equal, the machine completes with false on its first pass and
                // sends no Delete.
                if (num != 0 && AreKeysEqual(this.Left, this.Right))
                {
                    result = false;
                }
                else
                {
                    ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter;
                    if (num != 0)
                    {
                        // The key is the first literal, then Left, then the second literal, then
                        // Right.
                        string text = ConcatSegments(Module.o<string>(-1631944648), this.Left, Module.r<string>(1151530429), this.Right);
                        ConfiguredTaskAwaitable<bool> awaitable = owner.Delete(text).ConfigureAwait(false);
                        awaiter = awaitable.GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            this.State = 0;
                            this.pendingAwaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter, KeyPairCheck>(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.pendingAwaiter;
                        this.pendingAwaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
                        // Set to -1 before GetResult so that an exception thrown by the awaiter is
                        // recorded from the running state.
                        this.State = -1;
                    }
                    result = awaiter.GetResult();
                }
            }
            catch (Exception exception)
            {
                this.State = -2;
                this.Builder.SetException(exception);
                return;
            }
            this.State = -2;
            this.Builder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            this.Builder.SetStateMachine(stateMachine);
        }

        internal static bool AreKeysEqual(string b, string @as)
        {
            // Ordinal comparison: "A" and "a" differ, so they do not trigger the early false
            // result.
            return b == @as;
        }

        internal static string ConcatSegments(string b, string @as, string by, string @do)
        {
            return b + @as + by + @do;
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private partial struct DeleteManyMachine : IAsyncStateMachine
    {
        /// <summary>
        /// Uses the same 0, -1 and -2 meanings as the other machines in this class.
        /// </summary>
        public int State;
        public AsyncTaskMethodBuilder<bool> Builder;
        public string Key;
        /// <summary>
        /// Items is a sequence, so it can be enumerated while this machine works through Key.
        /// </summary>
        public IEnumerable<string> Items;
        public ApiClient Owner;
        /// <summary>
        /// Holds a pending awaiter of a bool task between suspension and resumption, as the
        /// pendingAwaiter field does in the other machines.
        /// </summary>
        private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter;
    }
}
