/*
 * Holds the state of an asynchronous page fetch: the path and page key, the owning client, the
 * CallResult being built, and the awaiter kept while suspended.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public partial class ApiClient
{
    [StructLayout(LayoutKind.Auto)]
    private partial struct FetchPageStateMachine : IAsyncStateMachine
    {
        public int state;
        public AsyncTaskMethodBuilder<CallResult> builder;
        public string path;
        public string pageKey;
        public ApiClient client;
        private CallResult result;
        private ConfiguredTaskAwaitable<DataResponse<CallResult>>.ConfiguredTaskAwaiter awaiter;
    }
}
