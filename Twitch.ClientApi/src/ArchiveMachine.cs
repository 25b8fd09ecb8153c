/*
 * Runs ApiClient.SearchAsync for a key and completes its bool task with whether the search gave
 * back a non-null SearchResult. The key goes in the first argument and the isEnabled flag in the
 * tenth, with every other search argument null. Any exception from the search faults the task
 * instead of yielding false.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

public partial class ApiClient
{
    [StructLayout(LayoutKind.Auto)]
    private struct ArchiveMachine : IAsyncStateMachine
    {
        /// <summary>
        /// Zero means the machine is suspended waiting on the search. Any other value on entry
        /// starts a new search, and -2 marks the task as finished, whether with a result or an
        /// exception.
        /// </summary>
        public int state;
        public AsyncTaskMethodBuilder<bool> builder;
        public ApiClient owner;
        public string key;
        public bool isEnabled;
        /// <summary>
        /// Holds the pending search only while suspended; it is reset to default on resume so the
        /// finished task is not kept alive.
        /// </summary>
        private ConfiguredTaskAwaitable<SearchResult>.ConfiguredTaskAwaiter awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int num = state;
            ApiClient apiClient = owner;
            bool value;
            try
            {
                ConfiguredTaskAwaitable<SearchResult>.ConfiguredTaskAwaiter searchAwaiter;
                if (num != 0)
                {
                    searchAwaiter = apiClient.SearchAsync(key, null, null, null, null, null, null, null, null, isEnabled).ConfigureAwait(false).GetAwaiter();
                    if (!searchAwaiter.IsCompleted)
                    {
                        // The awaiter is stored in the field before registering the continuation,
                        // so the resumed MoveNext can read it back from there.
                        num = (state = 0);
                        awaiter = searchAwaiter;
                        builder.AwaitUnsafeOnCompleted(ref searchAwaiter, ref this);
                        return;
                    }
                }
                else
                {
                    searchAwaiter = awaiter;
                    awaiter = default(ConfiguredTaskAwaitable<SearchResult>.ConfiguredTaskAwaiter);
                    num = (state = -1);
                }
                SearchResult searchResult = searchAwaiter.GetResult();
                value = searchResult != null;
            }
            catch (Exception exception)
            {
                state = -2;
                builder.SetException(exception);
                return;
            }
            state = -2;
            builder.SetResult(value);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }
    }
}
