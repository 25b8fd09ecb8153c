/*
 * Runs ApiClient.SearchAsync for a key and completes its bool task with true only when the search
 * returns a non-null SearchResult. The key is the first argument and isEnabled sits in the ninth
 * position, with all other search arguments null. Exceptions thrown by the search fault the task
 * rather than producing false.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

public partial class ApiClient
{
    [StructLayout(LayoutKind.Auto)]
    private struct ContainsStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// A value of 0 on entry means the machine is resuming after the search; any other value
        /// starts the search. -2 is set once the task is completed or faulted.
        /// </summary>
        public int state;
        public AsyncTaskMethodBuilder<bool> builder;
        public ApiClient owner;
        public string key;
        public bool isEnabled;
        /// <summary>
        /// Filled only across the suspension and cleared to default on resume, so the completed
        /// search is not retained.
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
                    searchAwaiter = apiClient.SearchAsync(key, null, null, null, null, null, null, null, isEnabled, null).ConfigureAwait(false).GetAwaiter();
                    if (!searchAwaiter.IsCompleted)
                    {
                        // The awaiter is saved to the field before the continuation is registered,
                        // because the resumed call reads the search result from it.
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
