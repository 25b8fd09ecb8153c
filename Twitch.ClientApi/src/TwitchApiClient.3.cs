/*
 * Supplies part of TwitchApiClient as a set of Task-returning entry points that never await
 * anything themselves. Each one copies its arguments and the current client into a fresh
 * state-machine struct, sets that struct's state to -1, starts it through an
 * AsyncTaskMethodBuilder and returns the builder's task. The actual work runs in each state
 * machine's MoveNext, which Start first runs synchronously on the caller's thread. The only thing
 * shared between these methods is the client instance handed to each machine.
 */
using SysCollectionsGeneric = global::System.Collections.Generic;
using NewtonsoftJsonLinq = global::Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models.Api;
using System.Net.Http;
using Twitch.Common.Models;
using Twitch.Common.Models.Enums;
using System.Runtime.CompilerServices;
public partial class TwitchApiClient
{
    /// <summary>
    /// The attribute links the method to its state-machine type for reflection and debuggers. The
    /// three strings go into documentId, name and body in that order, so swapping arguments at a
    /// call site changes which field each one lands in.
    /// </summary>
    [AsyncStateMachine(typeof(UpdateDocumentStateMachine))]
    public Task<ChannelEntry2> GetChannelAsync(string first, string second, string third)
    {
        // default() gives a zeroed struct. Every field the machine reads has to be assigned below
        // before Start, because Start calls MoveNext right away.
        UpdateDocumentStateMachine stateMachine = default(UpdateDocumentStateMachine);
        // The builder is created before anything else that uses it, since both Start and Task go
        // through this field.
        stateMachine.builder = AsyncTaskMethodBuilder<ChannelEntry2>.Create();
        stateMachine.owner = this;
        stateMachine.documentId = first;
        stateMachine.name = second;
        stateMachine.body = third;
        // -1 is the initial state value in the builder pattern, marking the machine as not yet
        // resumed from any await.
        stateMachine.state = -1;
        // Start takes the struct by reference and runs MoveNext until the first await that is not
        // already complete. At that point the builder keeps its own boxed copy, so later changes
        // to this local have no effect.
        stateMachine.builder.Start(ref stateMachine);
        // The returned task completes with the machine's result or faults with whatever exception
        // MoveNext reports to the builder.
        return stateMachine.builder.Task;
    }

    [AsyncStateMachine(typeof(GetChannelFromJsonStateMachine))]
    public Task<ChannelEntry2> GetChannelFromJsonAsync(string first, string second, string third, NewtonsoftJsonLinq::JObject json)
    {
        GetChannelFromJsonStateMachine stateMachine = default(GetChannelFromJsonStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<ChannelEntry2>.Create();
        stateMachine.Owner = this;
        stateMachine.First = first;
        stateMachine.Second = second;
        stateMachine.Third = third;
        // JObject is a reference type, so the caller's object itself is stored rather than a copy.
        stateMachine.Json = json;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(PredictionSummaryListFetch))]
    public Task<ChannelEntry2> GetStreamAsync(string first, string second, string third)
    {
        // The same builder sequence is used here, with the three strings stored as UrlPart1,
        // UrlPart2 and UrlPart3 in argument order.
        PredictionSummaryListFetch stateMachine = default(PredictionSummaryListFetch);
        stateMachine.Builder = AsyncTaskMethodBuilder<ChannelEntry2>.Create();
        stateMachine.Owner = this;
        stateMachine.UrlPart1 = first;
        stateMachine.UrlPart2 = second;
        stateMachine.UrlPart3 = third;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(ChannelListLoader))]
    public Task<SysCollectionsGeneric::List<ChannelEntry2>> GetChannelsAsync(string category, string filter, string sort)
    {
        // category, filter and sort map one-to-one onto the machine fields of the same names.
        ChannelListLoader stateMachine = default(ChannelListLoader);
        stateMachine.Builder = AsyncTaskMethodBuilder<SysCollectionsGeneric::List<ChannelEntry2>>.Create();
        stateMachine.Owner = this;
        stateMachine.Category = category;
        stateMachine.Filter = filter;
        stateMachine.Sort = sort;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(ChannelListStateMachine2))]
    public Task<SysCollectionsGeneric::List<ChannelEntry2>> SearchChannelsAsync(string filterOne, string filterTwo, string filterThree)
    {
        ChannelListStateMachine2 stateMachine = default(ChannelListStateMachine2);
        stateMachine.Builder = AsyncTaskMethodBuilder<SysCollectionsGeneric::List<ChannelEntry2>>.Create();
        // This machine stores the client under Client rather than Owner.
        stateMachine.Client = this;
        stateMachine.FilterOne = filterOne;
        stateMachine.FilterTwo = filterTwo;
        stateMachine.FilterThree = filterThree;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(PagesLoadStateMachine))]
    public Task<SysCollectionsGeneric::List<ChannelEntry2>> GetFollowedChannelsAsync(string name, string kind, string label)
    {
        // name, kind and label are stored unchanged, and no checks for null or empty values happen
        // here.
        PagesLoadStateMachine stateMachine = default(PagesLoadStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<SysCollectionsGeneric::List<ChannelEntry2>>.Create();
        stateMachine.Owner = this;
        stateMachine.Name = name;
        stateMachine.Kind = kind;
        stateMachine.Label = label;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(PredictionSummaryAwaitFetch))]
    public Task<SysCollectionsGeneric::List<ChannelEntry2>> GetTopChannelsAsync(string first, string second, string third, string fourth)
    {
        // This is the only channel method with four strings, placed in PathPart1 to PathPart4 in
        // order.
        PredictionSummaryAwaitFetch stateMachine = default(PredictionSummaryAwaitFetch);
        stateMachine.Builder = AsyncTaskMethodBuilder<SysCollectionsGeneric::List<ChannelEntry2>>.Create();
        stateMachine.Owner = this;
        stateMachine.PathPart1 = first;
        stateMachine.PathPart2 = second;
        stateMachine.PathPart3 = third;
        stateMachine.PathPart4 = fourth;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(GameListLoader))]
    public Task<SysCollectionsGeneric::List<GameInfo>> GetTopGamesAsync()
    {
        // There are no arguments to copy, so only the builder, the client and the starting state
        // are set before Start.
        GameListLoader stateMachine = default(GameListLoader);
        stateMachine.Builder = AsyncTaskMethodBuilder<SysCollectionsGeneric::List<GameInfo>>.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(SearchGamesStateMachine))]
    public Task<SysCollectionsGeneric::List<GameInfo>> SearchGamesAsync(string query)
    {
        // The query string is stored as given, and any null check is left to the machine.
        SearchGamesStateMachine stateMachine = default(SearchGamesStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<SysCollectionsGeneric::List<GameInfo>>.Create();
        stateMachine.Owner = this;
        stateMachine.Query = query;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(GameInfoLookupStateMachine))]
    public Task<GameInfo> GetGameByNameAsync(string gameName)
    {
        // gameName is the only input. The task's result is a single GameInfo rather than a list.
        GameInfoLookupStateMachine stateMachine = default(GameInfoLookupStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<GameInfo>.Create();
        stateMachine.Owner = this;
        stateMachine.GameName = gameName;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(GameListLookupStateMachine))]
    public Task<SysCollectionsGeneric::List<GameInfo>> GetGamesByIdsAsync(SysCollectionsGeneric::List<string> gameNames)
    {
        // The caller's list object itself is stored, not a copy of its contents.
        GameListLookupStateMachine stateMachine = default(GameListLookupStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<SysCollectionsGeneric::List<GameInfo>>.Create();
        stateMachine.Owner = this;
        stateMachine.GameNames = gameNames;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(GetPollPageStateMachine))]
    public Task<AnalyticsReport> GetVideoAsync(int count)
    {
        // count is copied by value into the machine, and the client is stored under Client as in
        // SearchChannelsAsync.
        GetPollPageStateMachine stateMachine = default(GetPollPageStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<AnalyticsReport>.Create();
        stateMachine.Client = this;
        stateMachine.Count = count;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(ClipBatchStateMachine))]
    public Task<AnalyticsReport> GetVideoChatAsync(int id)
    {
        // The integer id is copied by value. Like GetVideoAsync, the result type is
        // AnalyticsReport.
        ClipBatchStateMachine stateMachine = default(ClipBatchStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<AnalyticsReport>.Create();
        stateMachine.Owner = this;
        stateMachine.Id = id;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    [AsyncStateMachine(typeof(FetchItemByIdStateMachine))]
    public Task<AnalyticsReport> GetVideoChunksAsync(int id)
    {
        // This follows the same setup as GetVideoChatAsync, with id copied into a machine of a
        // different type.
        FetchItemByIdStateMachine stateMachine = default(FetchItemByIdStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<AnalyticsReport>.Create();
        stateMachine.Owner = this;
        stateMachine.Id = id;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// This method is private, so it can only be called from within TwitchApiClient. Its machine
    /// uses lowercase field names, like the one behind GetChannelAsync.
    /// </summary>
    [AsyncStateMachine(typeof(PageMessageStateMachine))]
    private Task<AnalyticsReport> LoadVideoPartAsync(string prefix, int version)
    {
        // prefix and version must both be set before Start, because the first MoveNext may read
        // them synchronously.
        PageMessageStateMachine stateMachine = default(PageMessageStateMachine);
        stateMachine.builder = AsyncTaskMethodBuilder<AnalyticsReport>.Create();
        stateMachine.owner = this;
        stateMachine.prefix = prefix;
        stateMachine.version = version;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    [AsyncStateMachine(typeof(GetPollsStateMachine))]
    public Task<SysCollectionsGeneric::List<Poll>> GetPollsAsync(string channel)
    {
        // The channel string is the only input, and the result is a list of Poll built entirely
        // inside the machine.
        GetPollsStateMachine stateMachine = default(GetPollsStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<SysCollectionsGeneric::List<Poll>>.Create();
        stateMachine.Owner = this;
        stateMachine.Channel = channel;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }
}
