/*
 * Routes each incoming chat command to the handler that matches its command text, then may log how
 * long the command took. The read, write and error handlers each copy fields from the shared
 * CommandContext into a new message or info object and raise the matching event only when a
 * subscriber exists. LoadAsync, ExistsAsync and HandleEventAsync each set up a state-machine
 * struct and start it through an async method builder; their work happens inside that state
 * machine. HandleMessage is the entry point that ties the handlers together, and the handlers read
 * only what the context and its Tags dictionary already hold.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using System.Threading.Tasks;

public partial class PageCache : IrcClientBase
{
    [AsyncStateMachine(typeof(LoadStateMachine))]
    public Task<PageResult> LoadAsync(string pageId, bool flag)
    {
        // State -1 marks the machine as not yet started; Start runs it on the calling thread until
        // its first incomplete await, and the returned Task completes with the PageResult once the
        // machine finishes.
        LoadStateMachine stateMachine = default(LoadStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<PageResult>.Create();
        stateMachine.Owner = this;
        stateMachine.PageId = pageId;
        stateMachine.Flag = flag;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(ValidatePageStateMachine))]
    public Task<bool> ExistsAsync(string key)
    {
        // Follows the same setup as LoadAsync, capturing only the key, and the Task<bool>
        // completes when the state machine sets its result.
        ValidatePageStateMachine stateMachine = default(ValidatePageStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Owner = this;
        stateMachine.Key = key;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(RunAsyncStateMachine))]
    private void HandleEventAsync(object sender, EventArgs e)
    {
        // This method has the (sender, EventArgs) signature of an event handler and returns no
        // task, so callers cannot await it or observe when its work ends.
        RunAsyncStateMachine stateMachine = default(RunAsyncStateMachine);
        stateMachine.Builder = AsyncVoidMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void HandleMessage(CommandContext context)
    {
        // The comparisons run in order and the first match wins, so at most one handler runs per
        // command; a command matching none skips straight to the latency logging below.
        string command = context.Command;
        if (EqualsText(command, Module.q<string>(1697316048)))
        {
            ProcessAsync(context);
        }
        else if (EqualsText(command, Module.o<string>(-1220859543)))
        {
            Shutdown(context);
        }
        else if (EqualsText(command, Module.q<string>(1402602243)))
        {
            HandleViewerJoin(context);
        }
        else if (EqualsText(command, Module.s<string>(-1425493634)))
        {
            BeginProcessing(context);
        }
        else if (EqualsText(command, Module.o<string>(1055502908)))
        {
            RaiseError(context);
        }
        else if (EqualsText(command, Module.r<string>(1737650746)))
        {
            ExecuteOperation(context);
        }
        else if (EqualsText(command, Module.p<string>(-1627177918)))
        {
            RaiseRead(context);
        }
        else if (EqualsText(command, Module.q<string>(1042898428)))
        {
            RaiseWrite(context);
        }
        else if (EqualsText(command, Module.o<string>(1919573798)))
        {
            DispatchMessage(context);
        }
        else if (EqualsText(command, Module.q<string>(-1635521821)))
        {
            Teardown();
        }
        else if (EqualsText(command, Module.p<string>(-652866083)))
        {
            RaiseEvents(context);
        }
        else if (EqualsText(command, Module.q<string>(1376606239)))
        {
            ParseFields(context);
        }
        else if (EqualsText(command, Module.s<string>(82412048)))
        {
            MergeSettings(context);
        }
        else if (EqualsText(command, Module.p<string>(-531478319)))
        {
            DispatchCommand(context);
        }
        else if (EqualsText(command, Module.o<string>(1315699949)))
        {
            RefreshAsync(context);
        }

        // Logging happens only when the context carries a timestamp and the client is
        // authenticated, whatever command branch ran above.
        if (context.Timestamp != default(DateTime) && IsAuthenticated)
        {
            DateTime now = GetClockNow();
            // The elapsed time is measured from StartTime to the current clock: a StartTime of
            // 10:00:00.000 and a now of 10:00:00.250 give 250 ms for the "Ping" text.
            TimeSpan elapsed = now - context.StartTime;
            string latency = FormatText("Ping", elapsed.TotalMilliseconds);
            string time;
            string nonce;
            // The "time" tag takes priority over "nonce"; if a message carries neither tag,
            // nothing is logged even though the latency was computed.
            if (context.Tags.TryGetValue("time", out time))
            {
                LogVerbose(IrcClientBase.Logger, ConcatParts(new string[]
                {
                    "[",
                    UserName,
                    Module.o<string>(-963101937),
                    time,
                    latency,
                    Module.r<string>(-339851040)
                }));
            }
            else if (context.Tags.TryGetValue("nonce", out nonce))
            {
                LogVerbose(IrcClientBase.Logger, ConcatParts(new string[]
                {
                    "[",
                    UserName,
                    Module.q<string>(-1340808016),
                    nonce,
                    latency,
                    Module.o<string>(-328962064)
                }));
            }
        }
    }

    private string GetValueOrEmpty(Dictionary<string, string> values, string key)
    {
        // TryGetValue leaves result as null when the key is absent, so callers get null for a
        // missing key.
        string result;
        values.TryGetValue(key, out result);
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseRead(CommandContext context)
    {
        // The handler is copied to a local before the null check, so a subscriber that
        // unsubscribes on another thread cannot make the later invocation hit null.
        EventHandler<ReadEventArgs> eventHandler = this.readHandler;
        if (eventHandler == null)
        {
            return;
        }
        string text;
        // If the message has no "msg-id" tag, MessageId stays null rather than raising an error.
        context.Tags.TryGetValue("msg-id", out text);
        ChatMessage2 message = new ChatMessage2();
        message.IsInternal = context.IsInternal;
        message.MessageId = text;
        message.UserId = context.UserId;
        message.Login = context.Login;
        message.Role = context.Role;
        // Founders count as subscribers here, so a founder who lacks the subscriber flag still
        // reports IsSubscriber as true.
        message.IsSubscriber = (context.IsSubscriber || context.IsFounder);
        message.DisplayName = context.DisplayName;
        message.Color = context.Color;
        message.Channel = context.Channel;
        message.Message = context.Message;
        message.IsHighlighted = context.IsHighlighted;
        message.IsMe = context.IsMe;
        message.IsCustomReward = context.IsCustomReward;
        // Anonymity is not read from a tag; it is derived by comparing the sender's user id to
        // AnonymousUserId.
        message.IsAnonymous = EqualsText(context.UserId, AnonymousUserId);
        message.IsReply = context.IsReply;
        message.Reply = context.Reply;
        message.Bits = context.Bits;
        message.IsFirstMessage = context.IsFirstMessage;
        message.Emotes = context.Emotes;
        message.CheerEmotes = context.CheerEmotes;
        message.Badges = context.Badges;
        message.MonthsSubscribed = context.MonthsSubscribed;
        message.IsTest = context.IsTest;
        eventHandler(this, new ReadEventArgs(message));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseWrite(CommandContext context)
    {
        // Same copy-then-check pattern as RaiseRead, but only a subset of the context's fields
        // goes into the smaller ChatMessage3.
        EventHandler<MessageEventArgs2> eventHandler = this.writeHandler;
        if (eventHandler == null)
        {
            return;
        }
        string messageId;
        context.Tags.TryGetValue("msg-id", out messageId);
        ChatMessage3 message = new ChatMessage3();
        message.MessageId = messageId;
        message.UserId = context.UserId;
        message.Login = context.Login;
        message.DisplayName = context.DisplayName;
        message.Message = context.Message;
        message.Emotes = context.Emotes;
        message.Badges = context.Badges;
        eventHandler(this, new MessageEventArgs2(message));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseError(CommandContext context)
    {
        EventHandler<RaidInfo> eventHandler = this.errorHandler;
        if (eventHandler != null)
        {
            // A missing "msg-param-viewerCount" tag yields null here rather than an exception, so
            // ParseInt decides what an absent value becomes.
            int viewerCount = ParseInt(this.GetValueOrEmpty(context.Tags, "msg-param-viewerCount"));
            // Unlike the tag above, this uses the indexer, so a message without
            // "msg-param-profileImageURL" throws KeyNotFoundException before the event is raised.
            string profileImage = context.Tags["msg-param-profileImageURL"];
            RaidInfo raid = new RaidInfo
            {
                UserId = context.UserId,
                Login = context.Login,
                DisplayName = context.DisplayName,
                ViewerCount = viewerCount,
                ProfileImage = profileImage,
                IsTest = context.IsTest
            };
            // The RaidInfo object itself is passed as the event argument, so subscribers get it
            // without any wrapper.
            eventHandler(this, raid);
        }
    }
}
