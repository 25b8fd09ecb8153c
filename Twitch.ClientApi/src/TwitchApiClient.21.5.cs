/*
 * Each nested struct drives one asynchronous request against the owning TwitchApiClient by
 * advancing through MoveNext. On first entry it builds a request path and starts the owner's
 * fetch. If that fetch has not finished, it records State 0 and the awaiter and asks Builder to
 * call MoveNext again on completion. On resumption it takes the stored awaiter back, clears the
 * field, sets State to -1 and reads the result; any exception sets State to -2 and faults the
 * Builder's task, while success also sets -2 and completes it. NameListLoader and TeamInfoLoader
 * reshape the response, while GameInfoLoader and SearchResultLoader pass it through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using static System.String;

// ReSharper disable once CheckNamespace
public partial class TwitchApiClient
{
#pragma warning disable 1591

    private partial struct NameListLoader : IAsyncStateMachine
    {
        /// <summary>
        /// Reaches its result in at most two passes: one that starts the listing request and, if
        /// that request is still pending, one triggered by its completion that projects the names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            int state = this.State;
            TwitchApiClient owner = this._R7acT8mmox2JemIIIyOrSlWP1ud;
            List<string> result;
            try
            {
                ConfiguredTaskAwaitable<List<ChannelEntry>>.ConfiguredTaskAwaiter awaiter;
                // Any State other than 0 counts as a fresh start; 0 means a suspended await is
                // waiting to be resumed.
                if (state != 0)
                {
                    // Only leading '&' characters are trimmed, so a joined value of "&&x&y"
                    // becomes "x&y". An empty Ids gives an empty idList, and a null Ids makes Join
                    // throw, which reaches the task through the catch below.
                    string idList = TrimStartChars(Join(Module.o<string>(1609495617), this.Ids), new char[1] { '&' });
                    // Plain concatenation of four pieces, so a null piece simply contributes
                    // nothing.
                    string path = JoinSegments(Module.q<string>(923805835), this._y1J43C8AyGh9MO6BXSJvCSqcoxY, Module.s<string>(-1379090679), idList);
                    awaiter = owner.GetListAsync<ChannelEntry>(path, -1).ConfigureAwait(false).GetAwaiter();
                    if (!awaiter.IsCompleted)
                    {
                        // State and awaiter must be stored before AwaitUnsafeOnCompleted because
                        // the continuation resumes MoveNext from these fields, not from the locals
                        // of this pass; the early return leaves the task incomplete.
                        this.State = 0;
                        this.taskAwaiter = awaiter;
                        this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                        return;
                    }
                }
                else
                {
                    awaiter = this.taskAwaiter;
                    // Resetting the stored awaiter drops its reference to the finished task, so
                    // this machine does not keep that task alive.
                    this.taskAwaiter = default(ConfiguredTaskAwaitable<List<ChannelEntry>>.ConfiguredTaskAwaiter);
                    this.State = -1;
                }

                // GetResult rethrows a failure of the request, which the catch turns into a
                // faulted task.
                List<ChannelEntry> entries = awaiter.GetResult();
                // Duplicate names are removed, so entries named "a", "b", "a" yield a two-item
                // list. The selector delegate is created on first use and kept in
                // LambdaCache.EntryNameSelector for reuse. A null entry list makes Select throw.
                result = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(entries,
                        TwitchApiClient.LambdaCache.EntryNameSelector
                        ?? (TwitchApiClient.LambdaCache.EntryNameSelector =
                            new Func<ChannelEntry, string>(TwitchApiClient.LambdaCache.Instance.SelectEntryName)))));
            }
            catch (Exception exception)
            {
                // -2 marks the machine finished so it is never resumed again.
                this.State = -2;
                this.Builder.SetException(exception);
                return;
            }

            this.State = -2;
            this.Builder.SetResult(result);
        }

        /// <summary>
        /// Forwards to the builder, which needs the boxed machine reference to schedule
        /// continuations.
        /// </summary>
        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            this.Builder.SetStateMachine(stateMachine);
        }

        /// <summary>
        /// Calls TrimStart with the given array, so matching characters in the middle or at the end
        /// of the value are kept.
        /// </summary>
        internal static string TrimStartChars(string value, char[] trimChars)
        {
            return value.TrimStart(trimChars);
        }

        internal static string JoinSegments(string first, string second, string third, string fourth)
        {
            return first + second + third + fourth;
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct TeamInfoLoader : IAsyncStateMachine
    {
        /// <summary>
        /// 0 while an await is pending, -1 while running after resumption, and -2 once the task has
        /// been completed or faulted.
        /// </summary>
        public int State;

        public AsyncTaskMethodBuilder<List<TeamInfo>> Builder;

        public string Name;

        public TwitchApiClient Owner;

        /// <summary>
        /// Holds the pending team request between the suspending pass and the resuming one, and is
        /// reset to default afterwards.
        /// </summary>
        private ConfiguredTaskAwaitable<ApiResponse<TeamInfo>>.ConfiguredTaskAwaiter teamAwaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            int state = this.State;
            TwitchApiClient owner = this.Owner;
            List<TeamInfo> result;
            try
            {
                ConfiguredTaskAwaitable<ApiResponse<TeamInfo>>.ConfiguredTaskAwaiter awaiter;
                if (state != 0)
                {
                    // The team name is appended as is to a fixed leading piece, with nothing
                    // escaped or checked.
                    string path = Concat(Module.o<string>(-2036639735), this.Name);
                    awaiter = owner.GetAsync<ApiResponse<TeamInfo>>(path).ConfigureAwait(false).GetAwaiter();
                    if (!awaiter.IsCompleted)
                    {
                        this.State = 0;
                        this.teamAwaiter = awaiter;
                        this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                        return;
                    }
                }
                else
                {
                    awaiter = this.teamAwaiter;
                    this.teamAwaiter = default(ConfiguredTaskAwaitable<ApiResponse<TeamInfo>>.ConfiguredTaskAwaiter);
                    this.State = -1;
                }

                ApiResponse<TeamInfo> response = awaiter.GetResult();
                // A null or empty Data gives a fresh empty list, so a successful task always
                // yields a non-null list; a null response itself throws here and faults the task.
                if (response.Data != null && response.Data.Count > 0)
                {
                    result = response.Data;
                }
                else
                {
                    result = new List<TeamInfo>();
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

        internal static string Concat(string first, string second)
        {
            return first + second;
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct GameInfoLoader : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<List<GameInfo>> Builder;

        public TwitchApiClient Owner;

        private ConfiguredTaskAwaitable<List<GameInfo>>.ConfiguredTaskAwaiter gameAwaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            int state = this.State;
            TwitchApiClient owner = this.Owner;
            List<GameInfo> result;
            try
            {
                ConfiguredTaskAwaitable<List<GameInfo>>.ConfiguredTaskAwaiter awaiter;
                if (state != 0)
                {
                    // No inputs are involved, so the same path is requested on every run.
                    string path = Module.r<string>(1827311716);
                    awaiter = owner.GetListAsync<GameInfo>(path, -1).ConfigureAwait(false).GetAwaiter();
                    if (!awaiter.IsCompleted)
                    {
                        this.State = 0;
                        this.gameAwaiter = awaiter;
                        this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                        return;
                    }
                }
                else
                {
                    awaiter = this.gameAwaiter;
                    this.gameAwaiter = default(ConfiguredTaskAwaitable<List<GameInfo>>.ConfiguredTaskAwaiter);
                    this.State = -1;
                }

                // The list is returned as received, with no null or empty check, unlike
                // TeamInfoLoader.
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
    }

    [StructLayout(LayoutKind.Auto)]
    private struct SearchResultLoader : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<List<SearchHit>> Builder;

        public TwitchApiClient Owner;

        public string RequestPath;

        public string RequestQuery;

        public string RequestHeader;

        private ConfiguredTaskAwaitable<List<SearchHit>>.ConfiguredTaskAwaiter searchAwaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            int state = this.State;
            TwitchApiClient owner = this.Owner;
            List<SearchHit> result;
            try
            {
                ConfiguredTaskAwaitable<List<SearchHit>>.ConfiguredTaskAwaiter awaiter;
                if (state != 0)
                {
                    // RequestPath, RequestQuery and RequestHeader are handed unchanged to
                    // FetchSearchHitsAsync along with a fixed fourth argument.
                    awaiter = owner.FetchSearchHitsAsync(this.RequestPath, this.RequestQuery, this.RequestHeader, Module.p<string>(-785826143))
                        .ConfigureAwait(false)
                        .GetAwaiter();
                    if (!awaiter.IsCompleted)
                    {
                        this.State = 0;
                        this.searchAwaiter = awaiter;
                        this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                        return;
                    }
                }
                else
                {
                    awaiter = this.searchAwaiter;
                    this.searchAwaiter = default(ConfiguredTaskAwaitable<List<SearchHit>>.ConfiguredTaskAwaiter);
                    this.State = -1;
                }

                // The hits are passed through as received, so a null list from the fetch reaches
                // the caller as null.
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
    }

    [StructLayout(LayoutKind.Auto)]
    private partial struct CacheEntryFetch : IAsyncStateMachine
    {
        public int State;

        /// <summary>
        /// Completes with a single ChannelInfo rather than a list.
        /// </summary>
        public AsyncTaskMethodBuilder<ChannelInfo> Builder;

        public TwitchApiClient Owner;

        public string Key;

        /// <summary>
        /// Typed for a pending ApiResponse&lt;ChannelInfo&gt; await.
        /// </summary>
        private ConfiguredTaskAwaitable<ApiResponse<ChannelInfo>>.ConfiguredTaskAwaiter awaiter;
    }

#pragma warning restore 1591
}
