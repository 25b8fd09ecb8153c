using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class PageLoader
{
  /// <summary>
  /// The attribute links this method to the type that holds its body, so debuggers and stack traces
  /// show those frames under this method's name.
  /// </summary>
  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.TaggedRequestStateMachine))]
  public Task<ItemResponse> ExtensionGetInstalledAsync(
    string authToken,
    string clientId,
    string deviceId)
  {
    PageLoader.TaggedRequestStateMachine stateMachine = new PageLoader.TaggedRequestStateMachine();
    stateMachine.owner = this;
    // authToken goes into id, clientId into category and deviceId into name. The body reads the
    // values only from these fields, so swapping two assignments would silently swap the
    // arguments.
    stateMachine.id = authToken;
    stateMachine.category = clientId;
    stateMachine.name = deviceId;
    stateMachine.builder = AsyncTaskMethodBuilder<ItemResponse>.Create();
    // -1 marks the machine as not yet started. The first step of the body branches on this value,
    // so it has to be set before Start.
    stateMachine.state = -1;
    // Start runs the body on the calling thread up to its first await that has not completed.
    // Every field must therefore be assigned above this line, or the body would read a default
    // value.
    stateMachine.builder.Start<PageLoader.TaggedRequestStateMachine>(ref stateMachine);
    // The task comes from the builder, so it finishes or faults when the body does, not when this
    // method returns.
    return stateMachine.builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.QueryListStateMachine))]
  public Task<ItemResponse> ExtensionViewBitsAsyncAsync(
    string authToken,
    string clientId,
    string deviceId,
    JObject jsonRequest)
  {
    PageLoader.QueryListStateMachine stateMachine = new PageLoader.QueryListStateMachine();
    stateMachine.owner = this;
    // This is the same kickoff with a fourth value. jsonRequest is kept in request as the JObject
    // reference itself.
    stateMachine.scope = authToken;
    stateMachine.resource = clientId;
    stateMachine.identifier = deviceId;
    stateMachine.request = jsonRequest;
    stateMachine.builder = AsyncTaskMethodBuilder<ItemResponse>.Create();
    stateMachine.state = -1;
    stateMachine.builder.Start<PageLoader.QueryListStateMachine>(ref stateMachine);
    return stateMachine.builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.ItemRequestStateMachine))]
  public Task<ItemResponse> ExtensionViewPurchasesAsync(
    string authToken,
    string clientId,
    string deviceId)
  {
    PageLoader.ItemRequestStateMachine stateMachine = new PageLoader.ItemRequestStateMachine();
    // The three strings go into FirstPart, SecondPart and ThirdPart in parameter order.
    stateMachine.Owner = this;
    stateMachine.FirstPart = authToken;
    stateMachine.SecondPart = clientId;
    stateMachine.ThirdPart = deviceId;
    stateMachine.Builder = AsyncTaskMethodBuilder<ItemResponse>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.ItemRequestStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.QueryRecordsStateMachine))]
  public Task<List<ItemResponse>> ExtensionsGetInstalledLogsAsync(
    string authToken,
    string clientId,
    string deviceId)
  {
    PageLoader.QueryRecordsStateMachine stateMachine = new PageLoader.QueryRecordsStateMachine();
    stateMachine.Owner = this;
    // authToken, clientId and deviceId are stored in Host, Key and Token, in that order.
    stateMachine.Host = authToken;
    stateMachine.Key = clientId;
    stateMachine.Token = deviceId;
    stateMachine.Builder = AsyncTaskMethodBuilder<List<ItemResponse>>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.QueryRecordsStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.FetchListStateMachine3))]
  public Task<List<ItemResponse>> ExtensionsGetInstalledLogsFromAccessApiAsync(
    string authToken,
    string clientId,
    string deviceId)
  {
    PageLoader.FetchListStateMachine3 stateMachine = new PageLoader.FetchListStateMachine3();
    // This machine uses prefixed members: FetchListOwner, FetchListBuilder and FetchListState. The
    // unprefixed names used elsewhere would not compile here.
    stateMachine.FetchListOwner = this;
    stateMachine.FirstPart = authToken;
    stateMachine.SecondPart = clientId;
    stateMachine.ThirdPart = deviceId;
    stateMachine.FetchListBuilder = AsyncTaskMethodBuilder<List<ItemResponse>>.Create();
    stateMachine.FetchListState = -1;
    stateMachine.FetchListBuilder.Start<PageLoader.FetchListStateMachine3>(ref stateMachine);
    return stateMachine.FetchListBuilder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.ConcatListStateMachine2))]
  public Task<List<ItemResponse>> ExtensionsGetInstalledLogsCombinedAsync(
    string authToken,
    string clientId,
    string deviceId)
  {
    PageLoader.ConcatListStateMachine2 stateMachine = new PageLoader.ConcatListStateMachine2();
    stateMachine.Owner = this;
    stateMachine.PartOne = authToken;
    stateMachine.PartTwo = clientId;
    stateMachine.PartThree = deviceId;
    stateMachine.Builder = AsyncTaskMethodBuilder<List<ItemResponse>>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.ConcatListStateMachine2>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.ConcatListStateMachine))]
  public Task<List<ItemResponse>> ExtensionUpdateLogsAsync(
    string authToken,
    string clientId,
    string deviceId,
    string jsonRequest)
  {
    PageLoader.ConcatListStateMachine stateMachine = new PageLoader.ConcatListStateMachine();
    stateMachine.Owner = this;
    // jsonRequest stays a plain string in TrailerPart, unlike the JObject taken by
    // ExtensionViewBitsAsyncAsync.
    stateMachine.HeaderPart = authToken;
    stateMachine.BodyPart = clientId;
    stateMachine.FooterPart = deviceId;
    stateMachine.TrailerPart = jsonRequest;
    stateMachine.Builder = AsyncTaskMethodBuilder<List<ItemResponse>>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.ConcatListStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.FetchListStateMachine))]
  public Task<List<Page>> ClipMetadataGetAllAsync()
  {
    // No arguments are stored, so the body gets everything it needs through Owner.
    PageLoader.FetchListStateMachine stateMachine = new PageLoader.FetchListStateMachine();
    stateMachine.Owner = this;
    stateMachine.Builder = AsyncTaskMethodBuilder<List<Page>>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.FetchListStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.ListItemsStateMachine2))]
  public Task<List<Page>> ClipMetadataSearchAsync(string query)
  {
    PageLoader.ListItemsStateMachine2 stateMachine = new PageLoader.ListItemsStateMachine2();
    stateMachine.owner = this;
    // query is kept in queryText, the only input besides the owner.
    stateMachine.queryText = query;
    stateMachine.builder = AsyncTaskMethodBuilder<List<Page>>.Create();
    stateMachine.state = -1;
    stateMachine.builder.Start<PageLoader.ListItemsStateMachine2>(ref stateMachine);
    return stateMachine.builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.LoadPageByNameStateMachine))]
  public Task<Page> ClipMetadataGetOneAsync(string slug)
  {
    PageLoader.LoadPageByNameStateMachine stateMachine = new PageLoader.LoadPageByNameStateMachine();
    stateMachine.Owner = this;
    stateMachine.Name = slug;
    stateMachine.Builder = AsyncTaskMethodBuilder<Page>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.LoadPageByNameStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.SplitAndLoadStateMachine))]
  public Task<List<Page>> ClipMetadataGetTwoAsync(List<string> slugs)
  {
    PageLoader.SplitAndLoadStateMachine stateMachine = new PageLoader.SplitAndLoadStateMachine();
    stateMachine.Owner = this;
    // The list reference itself is stored, not a copy of the list.
    stateMachine.Names = slugs;
    stateMachine.Builder = AsyncTaskMethodBuilder<List<Page>>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.SplitAndLoadStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.FetchSummaryStateMachine))]
  public Task<LeaderboardResponse> ChannelGetAsyncAsync(int userId)
  {
    PageLoader.FetchSummaryStateMachine stateMachine = new PageLoader.FetchSummaryStateMachine();
    stateMachine.Owner = this;
    // userId is stored in the field named Limit, and the body sees it only under that name.
    stateMachine.Limit = userId;
    stateMachine.Builder = AsyncTaskMethodBuilder<LeaderboardResponse>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.FetchSummaryStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.ReadRecordStateMachine))]
  public Task<LeaderboardResponse> ChannelGetAsyncGraphQLAsync(int userId)
  {
    PageLoader.ReadRecordStateMachine stateMachine = new PageLoader.ReadRecordStateMachine();
    stateMachine.Owner = this;
    // userId is stored in Id here, even though the method has the same signature as
    // ChannelGetAsyncAsync.
    stateMachine.Id = userId;
    stateMachine.Builder = AsyncTaskMethodBuilder<LeaderboardResponse>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.ReadRecordStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.LoadRecordStateMachine))]
  public Task<LeaderboardResponse> PartnerCheckEligibilityAsync(int userId)
  {
    PageLoader.LoadRecordStateMachine stateMachine = new PageLoader.LoadRecordStateMachine();
    stateMachine.Client = this;
    // Here the loader is held as Client and userId as Page, not as Owner and Id.
    stateMachine.Page = userId;
    stateMachine.Builder = AsyncTaskMethodBuilder<LeaderboardResponse>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.LoadRecordStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.FormatKeyStateMachine))]
  private Task<LeaderboardResponse> MeGetEmblemSettingsAsync(string oauth, int userId)
  {
    PageLoader.FormatKeyStateMachine stateMachine = new PageLoader.FormatKeyStateMachine();
    stateMachine.Owner = this;
    // oauth goes to Key and userId to Index.
    stateMachine.Key = oauth;
    stateMachine.Index = userId;
    stateMachine.Builder = AsyncTaskMethodBuilder<LeaderboardResponse>.Create();
    stateMachine.State = -1;
    stateMachine.Builder.Start<PageLoader.FormatKeyStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PageLoader.FetchListStateMachine2))]
  public Task<List<CachedItem>> CachedItemsGetAsync(string route)
  {
    PageLoader.FetchListStateMachine2 stateMachine = new PageLoader.FetchListStateMachine2();
    stateMachine.owner = this;
    // route is the only argument stored.
    stateMachine.route = route;
    stateMachine.builder = AsyncTaskMethodBuilder<List<CachedItem>>.Create();
    stateMachine.state = -1;
    stateMachine.builder.Start<PageLoader.FetchListStateMachine2>(ref stateMachine);
    return stateMachine.builder.Task;
  }
}
