/*
 * Runs ApiClient.SearchAsync with the key, the isEnabled flag and the limit as its first three
 * arguments, leaving the rest null. It completes its bool task with true only when a non-null
 * SearchResult comes back. Exceptions from the search fault the task instead of giving false.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

public partial class ApiClient
{
    private partial struct SearchExistsStateMachine : IAsyncStateMachine
    {
        void IAsyncStateMachine.MoveNext()
        {
            int num = state;
            ApiClient apiClient = owner;
            bool result;
            try
            {
                ConfiguredTaskAwaitable<SearchResult>.ConfiguredTaskAwaiter searchAwaiter;
                if (num != 0)
                {
                    searchAwaiter = apiClient.SearchAsync(key, isEnabled, limit, null, null, null, null, null, null, null).ConfigureAwait(false).GetAwaiter();
                    if (!searchAwaiter.IsCompleted)
                    {
                        // State 0 marks suspension on the search. The awaiter is saved to the
                        // field so the resumed MoveNext can fetch the result.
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
                    // Set to -1 on resume so the machine counts as running again until it finishes
                    // with -2.
                    num = (state = -1);
                }
                SearchResult searchResult = searchAwaiter.GetResult();
                result = searchResult != null;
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
    }
}
