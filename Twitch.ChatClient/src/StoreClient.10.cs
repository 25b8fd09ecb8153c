/*
 * Async steps of StoreClient, each written as an IAsyncStateMachine struct. Its MoveNext runs
 * until the first await that is not complete, stores the awaiter and State, and returns; the
 * builder calls MoveNext again when the task finishes. Two of the structs lowercase a key and send
 * a command through SendCommandAsync: one only when IsSubscribed reports the key as not
 * subscribed, the other only when it reports it as subscribed. ExecuteStateMachine raises
 * ProfileChanged for a ViewerProfile. When the profile's category equals the credentials name, it
 * also rebuilds the owner's aliases from fetched records and its macros from the profile
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Serilog;

public partial class StoreClient : CacheBase
{
    private partial struct LoadPageStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// Sends a command for Key only when the owner is not subscribed to it; if the key is
        /// already subscribed, the task completes at once without a command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            // State 0 means the method is resuming after the command's task finished; any other
            // value takes the first-run path.
            int state = State;
            StoreClient owner = Owner;
            try
            {
                TaskAwaiter awaiter;
                if (state == 0)
                {
                    awaiter = pageAwaiter;
                    // Clearing the stored awaiter drops the reference to the finished task once it
                    // has been moved to a local.
                    pageAwaiter = default(TaskAwaiter);
                    State = -1;
                    // GetResult rethrows a failed send, so the catch below faults the returned
                    // task instead of completing it.
                    awaiter.GetResult();
                }
                else
                {
                    // The lowercased key is written back to the field, so the log line, the
                    // subscription check and the command all use the same form. ToLower uses the
                    // current culture.
                    Key = Key.ToLower();
                    if (!owner.IsSubscribed(Key))
                    {
                        CacheBase.Logger.Debug(Module.r<string>(-1701140915) + owner.logContext + Module.o<string>(-70668677) + Key);
                        awaiter = owner.SendCommandAsync(Module.p<string>(-399219554) + Key).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            // State and the awaiter are saved before AwaitUnsafeOnCompleted,
                            // because the builder may resume this struct from a boxed copy that
                            // holds only what is in the fields at this point.
                            State = 0;
                            pageAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                        // A send that has already completed continues on the same call without
                        // suspending.
                        awaiter.GetResult();
                    }
                }
            }
            catch (Exception exception)
            {
                // -2 marks the machine finished; the exception is handed to the builder rather
                // than thrown to the caller of MoveNext.
                State = -2;
                Builder.SetException(exception);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct SavePageStateMachine2 : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder Builder;

        public string Key;

        public StoreClient Owner;

        private TaskAwaiter pageAwaiter;

        /// <summary>
        /// Mirrors the load path with the check inverted: the command goes out only when
        /// IsSubscribed already reports the lowercased key as subscribed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            StoreClient owner = Owner;
            try
            {
                TaskAwaiter awaiter;
                if (state == 0)
                {
                    awaiter = pageAwaiter;
                    pageAwaiter = default(TaskAwaiter);
                    State = -1;
                    awaiter.GetResult();
                }
                else
                {
                    Key = Key.ToLower();
                    if (owner.IsSubscribed(Key))
                    {
                        CacheBase.Logger.Debug(Module.o<string>(1786758362) + owner.logContext + Module.p<string>(206241739) + Key);
                        awaiter = owner.SendCommandAsync(Module.s<string>(2144552872) + Key).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            State = 0;
                            pageAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                        awaiter.GetResult();
                    }
                }
            }
            catch (Exception exception)
            {
                State = -2;
                Builder.SetException(exception);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct LoadStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncVoidMethodBuilder Builder;

        /// <summary>
        /// Finishes on its first step; there is no await, so the async void builder completes at
        /// once.
        /// </summary>
        void IAsyncStateMachine.MoveNext()
        {
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct ExecuteStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncVoidMethodBuilder Builder;

        public StoreClient Owner;

        public ViewerProfile Options;

        private ConfiguredTaskAwaitable<List<RecordItem>>.ConfiguredTaskAwaiter pendingAwaiter;

        /// <summary>
        /// Runs with an AsyncVoidMethodBuilder, so no caller gets a task that can observe
        /// completion or the exceptions set below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            StoreClient owner = Owner;
            try
            {
                ConfiguredTaskAwaitable<List<RecordItem>>.ConfiguredTaskAwaiter awaiter;
                if (state == 0)
                {
                    awaiter = pendingAwaiter;
                    pendingAwaiter = default(ConfiguredTaskAwaitable<List<RecordItem>>.ConfiguredTaskAwaiter);
                    State = -1;
                    ApplyRecords(owner, awaiter.GetResult());
                }
                else
                {
                    // The event gets a fresh ResourcePair holding only the profile's Category and
                    // Note, not its Attributes.
                    if (owner.ProfileChanged != null)
                    {
                        ResourcePair pair = new ResourcePair
                        {
                            Category = Options.Category,
                            Note = Options.Note
                        };
                        owner.ProfileChanged(owner, pair);
                    }
                    // Aliases and macros are rebuilt only for a profile whose Category equals the
                    // credentials name; any other profile only raises the event.
                    if (Options.Category == owner.credentials.GetName())
                    {
                        string value;
                        if (Options.Attributes.TryGetValue(Module.s<string>(-903422946), out value))
                        {
                            // RemoveEmptyEntries drops blanks, so an attribute value of "a,,b,"
                            // yields the two ids "a" and "b".
                            List<string> ids = value.Split(new char[1]
                            {
                                ','
                            }, StringSplitOptions.RemoveEmptyEntries).ToList();
                            // ConfigureAwait(false) lets the continuation, including ApplyRecords,
                            // run on a thread-pool thread instead of the captured context.
                            awaiter = owner.recordService.GetRecordsAsync(ids).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                State = 0;
                                pendingAwaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                            ApplyRecords(owner, awaiter.GetResult());
                        }
                        else
                        {
                            CopyAttributes(owner);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                State = -2;
                Builder.SetException(exception);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }

        /// <summary>
        /// Replaces the owner's aliases with each record's key and value, and the first record with
        /// a given key wins. For keys x, y, x the aliases become {x, y} and duplicates becomes {x}.
        /// That gives a count of 1, so the plural argument is empty and the error names x.
        /// </summary>
        private void ApplyRecords(StoreClient owner, List<RecordItem> records)
        {
            if (owner.verboseLogging)
            {
                Log.Verbose(string.Format(Module.p<string>(319718229), owner.logContext, owner.pathPrefix, records.Count));
            }
            // Clearing first means aliases hold only the latest fetch, with no entries carried
            // over from an earlier profile.
            owner.aliases.Clear();
            HashSet<string> duplicates = new HashSet<string>();
            foreach (RecordItem record in records)
            {
                if (owner.aliases.ContainsKey(record.GetKey()))
                {
                    duplicates.Add(record.GetKey());
                }
                else
                {
                    owner.aliases.Add(record.GetKey(), record.GetValue());
                }
            }
            if (duplicates.Count > 0)
            {
                Log.Error(string.Format(Module.o<string>(539219200), new object[4]
                {
                    owner.logContext,
                    duplicates.Count,
                    (duplicates.Count > 1) ? Module.p<string>(489932964) : string.Empty,
                    string.Join(Module.r<string>(521027637), duplicates)
                }));
            }
            // The attribute is removed from the profile before the copy, so it does not reach the
            // macros.
            Options.Attributes.Remove(Module.o<string>(-1563148910));
            CopyAttributes(owner);
        }

        /// <summary>
        /// Rebuilds owner.macros from the profile's current attributes; the indexer overwrites
        /// instead of throwing, and an empty attribute set leaves macros empty.
        /// </summary>
        private void CopyAttributes(StoreClient owner)
        {
            owner.macros.Clear();
            foreach (KeyValuePair<string, string> attribute in Options.Attributes)
            {
                owner.macros[attribute.Key] = attribute.Value;
            }
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private partial struct DispatchStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncVoidMethodBuilder Builder;

        public ViewerProfile Options;

        public StoreClient Importer;

        private TaskAwaiter Awaiter;
    }
}
