/*
 * Implements several asynchronous PageLoader methods as hand-written state machines, each issuing
 * one request through the owning PageLoader and shaping its reply into a list or a single item.
 * Every MoveNext follows the same cycle: start the request with ConfigureAwait(false), suspend
 * with State 0 if it is still pending, resume by taking the stored awaiter, then finish by setting
 * State to -2 and completing the builder with the result or the caught exception. One machine
 * calls GetPagesByNamesAsync with a single name and keeps only the first page it returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

public partial class PageLoader {
    /// <summary>
    /// Builds a query from the Names list, fetches pages with GetListAsync and completes with that
    /// list unchanged.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct SplitAndLoadStateMachine: IAsyncStateMachine {
        /// <summary>
        /// 0 means suspended on Awaiter, -1 means running, and -2 means finished with the builder
        /// completed.
        /// </summary>
        public int State;
        public AsyncTaskMethodBuilder<List<Page>> Builder;
        public List<string> Names;
        public PageLoader Owner;

        private ConfiguredTaskAwaitable<List<Page>>.ConfiguredTaskAwaiter Awaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext() {
            int state = this.State;
            List<Page> result;
            try {
                ConfiguredTaskAwaitable<List<Page>>.ConfiguredTaskAwaiter configuredTaskAwaiter;
                if (state != 0)
                {
                    // string.Join inserts the looked-up separator only between names, so TrimStart
                    // removes only '&' characters at the very start of the first name. For
                    // ["x","y"] the result is "x", separator, "y". An empty list yields an empty
                    // string, and a null list makes string.Join throw, which faults the task
                    // below.
                    string joined = TrimStartChars(JoinValues(Module.LookupUrl<string>(-2042076673), this.Names), new char[] { '&' });
                    string query = Combine(Module.LookupPrefix<string>(-59680146), joined);
                    // The returned list becomes the task's result as is, with no copying or
                    // filtering.
                    ConfiguredTaskAwaitable<List<Page>> configuredTaskAwaitable = this.Owner.GetListAsync<Page>(query, -1).ConfigureAwait(false);
                    configuredTaskAwaiter = configuredTaskAwaitable.GetAwaiter();
                    if (!configuredTaskAwaiter.IsCompleted)
                    {
                        // State and Awaiter must be stored before AwaitUnsafeOnCompleted, because
                        // the continuation may run MoveNext on another thread as soon as it is
                        // registered.
                        this.State = 0;
                        this.Awaiter = configuredTaskAwaiter;
                        // Passing this by ref lets the builder keep the struct, with its saved
                        // State and Awaiter, so the continuation resumes the same machine through
                        // the else branch.
                        this.Builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<List<Page>>.ConfiguredTaskAwaiter, PageLoader.SplitAndLoadStateMachine>(ref configuredTaskAwaiter, ref this);
                        return;
                    }
                }
                else
                {
                    configuredTaskAwaiter = this.Awaiter;
                    // Resetting the field drops the reference to the finished task so the stored
                    // machine does not keep it alive.
                    this.Awaiter = default(ConfiguredTaskAwaitable<List<Page>>.ConfiguredTaskAwaiter);
                    this.State = -1;
                }
                // GetResult rethrows any failure of the awaited request, and the catch turns it
                // into a faulted task instead of letting it escape MoveNext.
                result = configuredTaskAwaiter.GetResult();
            }
            catch (Exception e) {
                this.State = -2;
                this.Builder.SetException(e);
                return;
            }
            this.State = -2;
            this.Builder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
            this.Builder.SetStateMachine(stateMachine);
        }

        /// <summary>
        /// Thin wrappers around string.Join, TrimStart and concatenation used to build the query in
        /// MoveNext.
        /// </summary>
        internal static string JoinValues(string separator, IEnumerable<string> values) {
            return string.Join(separator, values);
        }

        internal static string TrimStartChars(string value, char[] trimChars) {
            return value.TrimStart(trimChars);
        }

        internal static string Combine(string first, string second) {
            return first + second;
        }
    }

    /// <summary>
    /// Fetches one response and copies its Data items into a newly created list that becomes the
    /// result.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct BatchCollectStateMachine: IAsyncStateMachine {
        public int State;
        public AsyncTaskMethodBuilder<List<Record2>> Builder;
        public PageLoader Owner;

        private List<Record2> Records;

        private ConfiguredTaskAwaitable<ApiResponse<Record2>>.ConfiguredTaskAwaiter Awaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext() {
            int state = this.State;
            List<Record2> result;
            try {
                if (state != 0)
                {
                    // The list is created only on first entry, so a resumed pass with State 0
                    // keeps the same list.
                    this.Records = new List<Record2>();
                }
                ConfiguredTaskAwaitable<ApiResponse<Record2>>.ConfiguredTaskAwaiter configuredTaskAwaiter;
                if (state != 0)
                {
                    string text = Module.LookupBase<string>(302577341);
                    ConfiguredTaskAwaitable<ApiResponse<Record2>> configuredTaskAwaitable = this.Owner.GetAsync<ApiResponse<Record2>>(text).ConfigureAwait(false);
                    configuredTaskAwaiter = configuredTaskAwaitable.GetAwaiter();
                    if (!configuredTaskAwaiter.IsCompleted)
                    {
                        this.State = 0;
                        this.Awaiter = configuredTaskAwaiter;
                        this.Builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<ApiResponse<Record2>>.ConfiguredTaskAwaiter, PageLoader.BatchCollectStateMachine>(ref configuredTaskAwaiter, ref this);
                        return;
                    }
                }
                else
                {
                    configuredTaskAwaiter = this.Awaiter;
                    this.Awaiter = default(ConfiguredTaskAwaitable<ApiResponse<Record2>>.ConfiguredTaskAwaiter);
                    this.State = -1;
                }
                ApiResponse<Record2> response = configuredTaskAwaiter.GetResult();
                // A null Data throws here and faults the task. The Count check only skips AddRange
                // for an empty reply, and the result is then an empty list.
                if (response.Data.Count > 0)
                {
                    this.Records.AddRange(response.Data);
                }
                // The caller receives this separate list, not the response's own Data list.
                result = this.Records;
            }
            catch (Exception e) {
                this.State = -2;
                // Records is cleared on both exits so the stored machine no longer holds the list,
                // while the local result still carries it to the builder.
                this.Records = null;
                this.Builder.SetException(e);
                return;
            }
            this.State = -2;
            this.Records = null;
            this.Builder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
            this.Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Fetches search hits and completes with the response's Data, or with a fresh empty list when
    /// there are none.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct BatchLoadStateMachine: IAsyncStateMachine {
        public int State;
        public AsyncTaskMethodBuilder<List<SearchHit>> Builder;
        public PageLoader Owner;

        private ConfiguredTaskAwaitable<ApiResponse<SearchHit>>.ConfiguredTaskAwaiter Awaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext() {
            int state = this.State;
            List<SearchHit> result;
            try {
                ConfiguredTaskAwaitable<ApiResponse<SearchHit>>.ConfiguredTaskAwaiter configuredTaskAwaiter;
                if (state != 0)
                {
                    string text = Module.LookupUrl<string>(-53135742);
                    ConfiguredTaskAwaitable<ApiResponse<SearchHit>> configuredTaskAwaitable = this.Owner.GetAsync<ApiResponse<SearchHit>>(text).ConfigureAwait(false);
                    configuredTaskAwaiter = configuredTaskAwaitable.GetAwaiter();
                    if (!configuredTaskAwaiter.IsCompleted)
                    {
                        this.State = 0;
                        this.Awaiter = configuredTaskAwaiter;
                        this.Builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<ApiResponse<SearchHit>>.ConfiguredTaskAwaiter, PageLoader.BatchLoadStateMachine>(ref configuredTaskAwaiter, ref this);
                        return;
                    }
                }
                else
                {
                    configuredTaskAwaiter = this.Awaiter;
                    this.Awaiter = default(ConfiguredTaskAwaitable<ApiResponse<SearchHit>>.ConfiguredTaskAwaiter);
                    this.State = -1;
                }
                ApiResponse<SearchHit> response = configuredTaskAwaiter.GetResult();
                if (response.Data.Count > 0)
                {
                    // Here the result is the same Data instance from the response, not a copy.
                    result = response.Data;
                }
                else
                {
                    // An empty reply yields a new empty list rather than the response's own list.
                    // A null Data throws on Count above instead, so the task completes either with
                    // a list or with an exception.
                    result = new List<SearchHit>();
                }
            }
            catch (Exception e) {
                this.State = -2;
                this.Builder.SetException(e);
                return;
            }
            this.State = -2;
            this.Builder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
            this.Builder.SetStateMachine(stateMachine);
        }
    }

    private partial struct _RoYqLQUL5HcbTtqF8l7KPLkeTRT: IAsyncStateMachine {
        /// <summary>
        /// Looks up a single page by calling GetPagesByNamesAsync on _T6Rike586dPshA48njf6lmOLXjD
        /// with a one-element list built from Name.
        /// </summary>
        void IAsyncStateMachine.MoveNext() {
            int state = this.State;
            Page result;
            try {
                ConfiguredTaskAwaitable<List<Page>>.ConfiguredTaskAwaiter configuredTaskAwaiter;
                if (state != 0)
                {
                    List<string> names = new List<string> {
                        this.Name
                    };
                    ConfiguredTaskAwaitable<List<Page>> configuredTaskAwaitable = this._T6Rike586dPshA48njf6lmOLXjD.GetPagesByNamesAsync(names).ConfigureAwait(false);
                    configuredTaskAwaiter = configuredTaskAwaitable.GetAwaiter();
                    if (!configuredTaskAwaiter.IsCompleted)
                    {
                        this.State = 0;
                        this.Awaiter = configuredTaskAwaiter;
                        this.Builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<List<Page>>.ConfiguredTaskAwaiter, PageLoader._RoYqLQUL5HcbTtqF8l7KPLkeTRT>(ref configuredTaskAwaiter, ref this);
                        return;
                    }
                }
                else
                {
                    configuredTaskAwaiter = this.Awaiter;
                    this.Awaiter = default(ConfiguredTaskAwaitable<List<Page>>.ConfiguredTaskAwaiter);
                    this.State = -1;
                }
                List<Page> list = configuredTaskAwaiter.GetResult();
                // A null or empty list completes with null. When several pages come back, for
                // example three, only list[0] is returned and the other two are ignored.
                if (list != null && list.Count != 0)
                {
                    result = list[0];
                }
                else
                {
                    result = null;
                }
            }
            catch (Exception e) {
                this.State = -2;
                this.Builder.SetException(e);
                return;
            }
            this.State = -2;
            this.Builder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
            this.Builder.SetStateMachine(stateMachine);
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private partial struct FirstViewerFetch: IAsyncStateMachine {
        /// <summary>
        /// Name is the input value, and Owner is the loader whose requests this machine uses.
        /// </summary>
        public int State;
        public AsyncTaskMethodBuilder<PageItem2> Builder;
        public string Name;
        public PageLoader Owner;

        /// <summary>
        /// Holds the pending envelope request while the machine is suspended with State 0.
        /// </summary>
        private ConfiguredTaskAwaitable<ApiEnvelope<List<PageItem2>>>.ConfiguredTaskAwaiter Awaiter;
    }
}
