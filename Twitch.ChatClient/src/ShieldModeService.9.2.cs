/*
 * Hand-built async state machines carry several ShieldModeService operations. Each MoveNext shown
 * here runs until an await is still pending, then stores the awaiter and a state number and
 * returns, and the builder re-enters it when that task completes. State -1 means running, 0 means
 * parked at the single await, and -2 means finished, with the outcome handed to the builder
 * through SetResult or SetException. The listen machine either leaves a channel or raises a
 * subscription event, the two check machines relay boolean answers from Context, and the whisper
 * machine validates and sends a raw command and then reports a user-state change.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models;

public partial class ShieldModeService : ChatClientBase
{
    private partial struct ListenStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// Handles one incoming context: a message from the service's own user makes it leave the
        /// named channel, and a message from anyone else becomes a subscription event.
        /// </summary>
        void IAsyncStateMachine.MoveNext()
        {
            ShieldModeService owner = Owner;
            try
            {
                TaskAwaiter awaiter;
                if (State == 0)
                {
                    awaiter = Awaiter;
                    Awaiter = default(TaskAwaiter);
                    State = -1;
                    awaiter.GetResult();
                }
                else
                {
                    // Only the text before the first space is taken as the channel, so "foo bar"
                    // gives "foo"; text with no space is used whole.
                    string channel = Context.Text.Split(new char[1] { ' ' })[0];
                    // The name match ignores case. A match takes the leave path and never reaches
                    // the subscription branch.
                    if (string.Equals(Context.UserName, owner.UserName, StringComparison.OrdinalIgnoreCase))
                    {
                        awaiter = owner.LeaveChannelAsync(channel).GetAwaiter();
                        // A leave that has already completed continues without suspending, so the
                        // state stays unchanged and the method finishes in this same call.
                        if (!awaiter.IsCompleted)
                        {
                            State = 0;
                            Awaiter = awaiter;
                            // On resumption MoveNext runs again with State 0, takes the first
                            // branch, and calls GetResult, which rethrows any failure from the
                            // leave into the catch below.
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                        awaiter.GetResult();
                    }
                    else if (owner.SubscriptionReceived != null)
                    {
                        // This runs only when a handler is attached. The subscription carries the
                        // sender's name and the full text, not just the channel token.
                        Subscription subscription = new Subscription();
                        TwitchUser user = new TwitchUser();
                        user.Name = Context.UserName;
                        subscription.User = user;
                        subscription.Message = Context.Text;
                        owner.OnSubscriptionReceived(subscription);
                    }
                }
            }
            catch (Exception exception)
            {
                // Setting -2 before faulting the builder marks the machine as finished, so it is
                // not resumed again.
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

    /// <summary>
    /// Forwards the Context user check and completes with its boolean unchanged. A failure of the
    /// check faults the returned task.
    /// </summary>
    private struct UserNameCheckStateMachine : IAsyncStateMachine
    {
        public int StateIndex;
        public AsyncTaskMethodBuilder<bool> BoolBuilder;
        public ShieldModeService Parent;
        public string UserName;
        public string ChannelName;
        /// <summary>
        /// Keeps the pending awaiter across a suspension. It is reset on resume so the struct no
        /// longer refers to the finished task.
        /// </summary>
        private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter SavedAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            bool result = default(bool);
            ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
            int num = StateIndex;
            ShieldModeService parent = Parent;
            try
            {
                if (num != 0)
                {
                    // ConfigureAwait(false) lets the continuation run without returning to the
                    // caller's captured context.
                    ConfiguredTaskAwaitable<bool> configuredTaskAwaitable = parent.Context.CheckUserAsync(UserName, ChannelName).ConfigureAwait(continueOnCapturedContext: false);
                    awaiter = configuredTaskAwaitable.GetAwaiter();
                    if (!awaiter.IsCompleted)
                    {
                        num = (StateIndex = 0);
                        SavedAwaiter = awaiter;
                        BoolBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                        return;
                    }
                }
                else
                {
                    awaiter = SavedAwaiter;
                    SavedAwaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
                    num = (StateIndex = -1);
                }
                result = awaiter.GetResult();
            }
            catch (Exception exception)
            {
                StateIndex = -2;
                BoolBuilder.SetException(exception);
                return;
            }
            StateIndex = -2;
            BoolBuilder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            BoolBuilder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Has the same shape as the user-name check but relays CheckAccessAsync, so both checks share
    /// the same state and fault handling.
    /// </summary>
    private struct AccessCheckStateMachine : IAsyncStateMachine
    {
        public int StateIndex;
        public AsyncTaskMethodBuilder<bool> BoolBuilder;
        public ShieldModeService Parent;
        public string UserName;
        public string ChannelName;
        private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter SavedAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            bool result = default(bool);
            ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
            int num = StateIndex;
            ShieldModeService parent = Parent;
            try
            {
                if (num != 0)
                {
                    ConfiguredTaskAwaitable<bool> configuredTaskAwaitable = parent.Context.CheckAccessAsync(UserName, ChannelName).ConfigureAwait(continueOnCapturedContext: false);
                    awaiter = configuredTaskAwaitable.GetAwaiter();
                    if (!awaiter.IsCompleted)
                    {
                        num = (StateIndex = 0);
                        SavedAwaiter = awaiter;
                        BoolBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                        return;
                    }
                }
                else
                {
                    awaiter = SavedAwaiter;
                    SavedAwaiter = default(ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter);
                    num = (StateIndex = -1);
                }
                result = awaiter.GetResult();
            }
            catch (Exception exception)
            {
                StateIndex = -2;
                BoolBuilder.SetException(exception);
                return;
            }
            StateIndex = -2;
            BoolBuilder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            BoolBuilder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Sends FirstText to the first joined channel as a raw command, with SecondText optionally
    /// placed in front, and reports a user-state change only after the send succeeds.
    /// </summary>
    private struct SendWhisperStateMachine : IAsyncStateMachine
    {
        public int StateIndex;
        public AsyncTaskMethodBuilder VoidBuilder;
        public ShieldModeService Parent;
        public string FirstText;
        public string SecondText;
        private TaskAwaiter SavedAwaiter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAsyncStateMachine.MoveNext()
        {
            ShieldModeService parent = Parent;
            try
            {
                TaskAwaiter awaiter;
                // This flag becomes true only after SendRawAsync completes without throwing,
                // either inline or after a resume, so the status change is never raised for text
                // that was not sent.
                bool sent = false;
                if (StateIndex == 0)
                {
                    awaiter = SavedAwaiter;
                    SavedAwaiter = default(TaskAwaiter);
                    StateIndex = -1;
                    awaiter.GetResult();
                    sent = true;
                }
                else if (parent.Channels.Count != 0)
                {
                    // Text over 500 characters is logged with its length and dropped. A text of
                    // exactly 500 characters passes this check.
                    if (FirstText.Length > 500)
                    {
                        Log.Error(string.Format(Module.r<string>(488137299), parent.Name, (object)FirstText.Length, FirstText));
                    }
                    else if (string.IsNullOrEmpty(FirstText))
                    {
                        Log.Error(Module.r<string>(-465771682) + parent.Name + Module.p<string>(1138152151));
                    }
                    else
                    {
                        // Only the first entry of Channels is used, even when several channels are
                        // joined.
                        string channel = parent.Channels.First();
                        string command = Module.p<string>(-820177723) + channel + Module.o<string>(-1313722108) + FirstText;
                        // A non-empty SecondText is placed before the assembled command. For null
                        // or empty SecondText the command is left as built.
                        if (!string.IsNullOrEmpty(SecondText))
                        {
                            command = Module.o<string>(142824538) + SecondText + Module.s<string>(-674579352) + command;
                        }
                        awaiter = parent.SendRawAsync(command).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            StateIndex = 0;
                            SavedAwaiter = awaiter;
                            VoidBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                        awaiter.GetResult();
                        sent = true;
                    }
                }
                // When there are no channels, or the text was rejected, sent stays false and the
                // task still completes normally without any status event.
                if (sent)
                {
                    IrcMessage message = parent.CreateUserState(FirstText, SecondText);
                    // A null result from CreateUserState means no event is raised.
                    if (message != null)
                    {
                        parent.RaiseStatusChanged(message);
                    }
                }
            }
            catch (Exception exception)
            {
                StateIndex = -2;
                VoidBuilder.SetException(exception);
                return;
            }
            StateIndex = -2;
            VoidBuilder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            VoidBuilder.SetStateMachine(stateMachine);
        }
    }

    private partial struct PendingCheckStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// These fields follow the same pattern as the other machines: a state number, the
        /// non-generic builder, the owning service, the key being checked, and the bool awaiter
        /// held across a suspension.
        /// </summary>
        public int State;
        public AsyncTaskMethodBuilder Builder;
        public ShieldModeService Owner;
        public string Key;
        private TaskAwaiter<bool> SavedAwaiter;
    }
}
