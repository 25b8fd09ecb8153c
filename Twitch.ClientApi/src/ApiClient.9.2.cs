using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Serilog;

public partial class ApiClient
{
    /// <summary>
    /// This async lookup resolves to true when QueryAsync returns a non-null result for Key with
    /// the ninth option set to Flag.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct ReverseLookupStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<bool> Builder;

        public ApiClient Owner;

        public string Key;

        public bool Flag;

        private ConfiguredTaskAwaitable<QueryResult>.ConfiguredTaskAwaiter pendingAwaiter;

        #region IAsyncStateMachine

        void IAsyncStateMachine.MoveNext()
        {
            int num = State;
            ApiClient owner = Owner;
            bool result;

            try
            {
                QueryResult queryResult;
                ConfiguredTaskAwaitable<QueryResult>.ConfiguredTaskAwaiter awaiter;

                if (num == 0)
                {
                    awaiter        = pendingAwaiter;
                    // The stored awaiter is reset so the finished task is not kept referenced by
                    // the state machine.
                    pendingAwaiter = default;
                    num = State    = -1;
                }
                else
                {
                    // Flag is passed as the ninth optional argument, with every other filter left
                    // at its default.
                    var configuredTaskAwaitable =
                        owner.QueryAsync(
                            Key, default, default, default, default, default, default,
                            default, new bool?(Flag), default).ConfigureAwait(false);

                    awaiter = configuredTaskAwaitable.GetAwaiter();

                    // If the query has already finished, the result is read synchronously below
                    // without suspending.
                    if (!awaiter.IsCompleted)
                    {
                        // State must be set to 0 and the awaiter stored before scheduling the
                        // continuation. The continuation may run on another thread as soon as it
                        // is registered.
                        num = State    = 0;
                        pendingAwaiter = awaiter;

                        // This is passed by ref so the builder boxes this struct once and resumes
                        // the same copy. The fields written above must already hold their final
                        // values.
                        Builder.AwaitUnsafeOnCompleted
                            <ConfiguredTaskAwaitable<QueryResult>.ConfiguredTaskAwaiter,
                                ReverseLookupStateMachine>(ref awaiter, ref this);

                        // Returning here leaves State at 0. The next MoveNext call takes the
                        // resume branch and reads the stored awaiter.
                        return;
                    }
                }

                queryResult = awaiter.GetResult();
                // The lookup reports only whether any result came back. A null reply means false,
                // and the content of the result is ignored.
                result      = queryResult != null;
            }
            catch (Exception exception)
            {
                // State -2 marks the machine as finished. The exception is delivered through the
                // returned task instead of being thrown to the caller of MoveNext.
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
        #endregion
    }

    /// <summary>
    /// This fetches the record at Endpoint plus Resource. BadRequest and Conflict replies are
    /// mapped into message records and logged, and other API errors yield null.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct UploadStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<PageContent> Builder;

        public string Endpoint;

        public string Resource;

        public ApiClient Owner;

        private PageContent pendingRecord;

        private ConfiguredTaskAwaitable<Envelope<PageContent>>.ConfiguredTaskAwaiter
            pendingAwaiter;

        #region IAsyncStateMachine

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            int num = State;
            ApiClient owner = Owner;
            PageContent result;

            try
            {
                // This starts as null so that on resumption the variable is definitely assigned,
                // even though the request is not sent again.
                string path = null;

                // State 0 means the method is resuming after the await. The path was only needed
                // to start the request, so it is rebuilt only on the first entry.
                if (num != 0)
                {
                    // Endpoint and Resource are joined with no separator. For example,
                    // "users/follows/" and "abc" become "users/follows/abc", so Endpoint must
                    // carry its own trailing slash.
                    path          = JoinParts("", Endpoint, "", Resource);
                    // This is cleared before the request so that an unhandled ApiException leaves
                    // the result as null rather than a stale record.
                    pendingRecord = null;
                }

                try
                {
                    Envelope<PageContent> envelope;

                    ConfiguredTaskAwaitable<Envelope<PageContent>>.ConfiguredTaskAwaiter
                        awaiter;

                    if (num == 0)
                    {
                        awaiter        = pendingAwaiter;
                        pendingAwaiter = default;
                        num = State    = -1;
                    }
                    else
                    {
                        var configuredTaskAwaitable =
                            owner.GetAsync<Envelope<PageContent>>(path).ConfigureAwait(false);

                        awaiter = configuredTaskAwaitable.GetAwaiter();

                        if (!awaiter.IsCompleted)
                        {
                            num = State    = 0;
                            pendingAwaiter = awaiter;

                            Builder.AwaitUnsafeOnCompleted
                                <ConfiguredTaskAwaitable<Envelope<PageContent>>
                                      .ConfiguredTaskAwaiter, UploadStateMachine>(ref awaiter, ref this);

                            return;
                        }
                    }

                    envelope      = awaiter.GetResult();
                    // Only the first element of Data is used; an empty Data array throws, and
                    // since that is not an ApiException it escapes the inner catch and faults the
                    // task.
                    pendingRecord = envelope.Data[0];
                    SetOutcome(pendingRecord, true);
                }
                catch (ApiException exception)
                {
                    // Only BadRequest and Conflict are turned into records. Any other ApiException
                    // status is swallowed here as well, and the method returns null because
                    // pendingRecord was cleared before the call.
                    if (GetStatusCode(exception) == HttpStatusCode.BadRequest)
                    {
                        LogError(ConcatLines(new[]
                        {
                            "[Followers] [Error] The user tries to follow is not exists. Login: ",
                            Resource,
                            "[Followers] [Error] ",
                            GetMessage(exception),
                            ""
                        }));

                        // Failed replies produce a fresh record whose success flag is never set,
                        // so callers can tell these apart from a fetched record, which is marked
                        // successful above.
                        pendingRecord = CreateRecord();
                        SetRecordMessage(pendingRecord, GetMessage(exception));
                    }
                    else if (GetStatusCode(exception) == HttpStatusCode.Conflict)
                    {
                        // Conflict is logged with an empty message, so only the returned record
                        // carries the error text.
                        LogError("");

                        pendingRecord = CreateRecord();
                        SetRecordMessage(pendingRecord, GetMessage(exception));
                    }
                }

                result = pendingRecord;
            }
            catch (Exception exception2)
            {
                State         = -2;
                // The record reference is dropped on both exit paths so the finished state machine
                // does not keep it alive.
                pendingRecord = null;

                Builder.SetException(exception2);

                return;
            }

            State         = -2;
            pendingRecord = null;
            Builder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
        #endregion

        internal static string JoinParts(string first, string second, string third, string fourth)
        {
            return first + second + third + fourth;
        }

        internal static void SetOutcome(PageContent record, bool success)
        {
            record.SetSuccess(success);
        }

        internal static HttpStatusCode GetStatusCode(ApiException exception)
        {
            return exception.GetStatusCode();
        }

        internal static string GetMessage(Exception exception)
        {
            return exception.Message;
        }

        internal static string ConcatLines(string[] parts)
        {
            return string.Concat(parts);
        }

        internal static void LogError(string message)
        {
            Log.Error(message);
        }

        internal static PageContent CreateRecord()
        {
            return new PageContent();
        }

        internal static void SetRecordMessage(PageContent record, string message)
        {
            record.SetMessage(message);
        }
    }

    private partial struct LookupFlagStateMachine : IAsyncStateMachine
    {
        #region IAsyncStateMachine

        /// <summary>
        /// This async lookup resolves to true when QueryAsync returns a non-null result for Key,
        /// passing Flag and Limit as the second and third arguments.
        /// </summary>
        void IAsyncStateMachine.MoveNext()
        {
            int num = State;
            bool result;

            try
            {
                QueryResult queryResult;
                ConfiguredTaskAwaitable<QueryResult>.ConfiguredTaskAwaiter awaiter;

                if (num == 0)
                {
                    awaiter     = Awaiter;
                    Awaiter     = default;
                    num = State = -1;
                }
                else
                {
                    ApiClient owner = Client;

                    // Here Flag and Limit fill the second and third positions, unlike the other
                    // lookups, which pass Flag in a later slot.
                    var configuredTaskAwaitable =
                        owner.QueryAsync(Key,
                                         Flag,
                                         Limit,
                                         default, default,
                                         default, default, default,
                                         default, default).ConfigureAwait(
                            false);

                    awaiter = configuredTaskAwaitable.GetAwaiter();

                    if (!awaiter.IsCompleted)
                    {
                        num = State = 0;
                        Awaiter     = awaiter;

                        Builder.AwaitUnsafeOnCompleted
                            <ConfiguredTaskAwaitable<QueryResult>.ConfiguredTaskAwaiter,
                                LookupFlagStateMachine>(ref awaiter, ref this);

                        return;
                    }
                }

                // Resuming from state 0 and completing synchronously both reach this point with
                // the awaiter set.
                queryResult = awaiter.GetResult();
                result      = queryResult != null;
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
        #endregion
    }

    /// <summary>
    /// This is the same as the reverse lookup, except that Flag is passed as the last argument of
    /// QueryAsync instead of the ninth.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct SecondLookupStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<bool> Builder;

        public ApiClient Owner;

        public string Key;

        public bool Flag;

        private ConfiguredTaskAwaitable<QueryResult>.ConfiguredTaskAwaiter pendingAwaiter;

        #region IAsyncStateMachine

        void IAsyncStateMachine.MoveNext()
        {
            int num = State;
            ApiClient owner = Owner;
            bool result;

            try
            {
                QueryResult queryResult;
                ConfiguredTaskAwaitable<QueryResult>.ConfiguredTaskAwaiter awaiter;

                if (num == 0)
                {
                    awaiter        = pendingAwaiter;
                    pendingAwaiter = default;
                    num = State    = -1;
                }
                else
                {
                    var configuredTaskAwaitable =
                        owner.QueryAsync(Key,
                                         default, default, default,
                                         default, default, default,
                                         default, default,
                                         new bool?(Flag)).ConfigureAwait(false);

                    awaiter = configuredTaskAwaitable.GetAwaiter();

                    if (!awaiter.IsCompleted)
                    {
                        num = State    = 0;
                        pendingAwaiter = awaiter;

                        Builder.
                            AwaitUnsafeOnCompleted
                            <ConfiguredTaskAwaitable<QueryResult>.ConfiguredTaskAwaiter,
                                SecondLookupStateMachine>(ref awaiter, ref this);

                        return;
                    }
                }

                queryResult = awaiter.GetResult();
                result      = queryResult != null;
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
        #endregion
    }

    [StructLayout(LayoutKind.Auto)]
    private partial struct PageLoadStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<PageContent> Builder;

        public ApiClient Owner;

        public string Name;

        public string Prefix;

        private ConfiguredTaskAwaitable<Viewer>.ConfiguredTaskAwaiter pendingViewerAwaiter;

        private ConfiguredTaskAwaitable<PageContent>.ConfiguredTaskAwaiter pendingRecordAwaiter;
    }
}
