/*
 * Looks up ad snooze state for a key. It appends the key to a fixed prefix to form a request path,
 * awaits ApiClient.GetAsync for a DataResponse of AdSnoozeState, and completes with the first item
 * of its Data list. A null or empty list, or an HttpResponseWrapper thrown by the request, gives
 * null. Any other exception faults the returned task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

public partial class ApiClient
{
    [StructLayout(LayoutKind.Auto)]
    private struct FindFirstStateMachine : IAsyncStateMachine
    {
        public int state;
        public AsyncTaskMethodBuilder<AdSnoozeState> builder;
        public string key;
        public ApiClient owner;
        private ConfiguredTaskAwaitable<DataResponse<AdSnoozeState>>.ConfiguredTaskAwaiter awaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            string text = default(string);
            int num = state;
            ApiClient apiClient = owner;
            AdSnoozeState result;
            try
            {
                // The path is built only on first entry. On resume the request has already been
                // sent, so text is not needed again.
                if (num != 0)
                {
                    text = Concatenate(Module.o<string>(783356347), key);
                }
                try
                {
                    ConfiguredTaskAwaitable<DataResponse<AdSnoozeState>>.ConfiguredTaskAwaiter responseAwaiter;
                    if (num != 0)
                    {
                        responseAwaiter = apiClient.GetAsync<DataResponse<AdSnoozeState>>(text).ConfigureAwait(false).GetAwaiter();
                        if (!responseAwaiter.IsCompleted)
                        {
                            num = (state = 0);
                            awaiter = responseAwaiter;
                            builder.AwaitUnsafeOnCompleted(ref responseAwaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        responseAwaiter = awaiter;
                        awaiter = default(ConfiguredTaskAwaitable<DataResponse<AdSnoozeState>>.ConfiguredTaskAwaiter);
                        num = (state = -1);
                    }
                    DataResponse<AdSnoozeState> response = responseAwaiter.GetResult();
                    List<AdSnoozeState> list = response.Data;
                    // FirstOrDefault returns null for an empty list, so a missing Data list and an
                    // empty one both end as null. A null response would throw here instead and
                    // fault the task through the outer catch.
                    result = ((list != null) ? list.FirstOrDefault() : null);
                }
                catch (HttpResponseWrapper)
                {
                    // An HTTP failure surfaced as HttpResponseWrapper is treated as having no
                    // snooze state, not as an error.
                    result = null;
                }
            }
            catch (Exception ex)
            {
                state = -2;
                builder.SetException(ex);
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

        /// <summary>
        /// Plain concatenation; a null value leaves just the prefix, because string + treats null
        /// as empty.
        /// </summary>
        internal static string Concatenate(string prefix, string value)
        {
            return prefix + value;
        }
    }
}
