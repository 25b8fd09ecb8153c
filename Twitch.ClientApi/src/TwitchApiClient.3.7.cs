/*
 * Exposes a set of asynchronous client operations, and every one of them is built the same way.
 * The public method creates a state machine value and copies this client and the caller's
 * arguments into its fields. It then sets the machine's starting state, creates an
 * AsyncTaskMethodBuilder for the result type and starts the machine. It returns the builder's
 * Task. The only thing shared between calls is the client instance each machine holds, so the
 * methods can be called in any order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common;
using System.Runtime.CompilerServices;

public partial class TwitchApiClient
{
  [AsyncStateMachine(typeof(PageLoadStateMachine))]
  public Task<PageSnapshot> LoadDocumentAsync(string key)
  {
    // The machine must be a value type, because assigning a field right after default would fail
    // on a null reference. Each call therefore gets its own fresh copy with every field zeroed.
    PageLoadStateMachine obj = default;
    // Every field must be assigned before Start, because Start begins running the machine at once
    // and reads these fields on its first step.
    obj.Owner = this;
    obj.Key = key;
    // The value -1 is the starting state that async state machines are entered with. It is set
    // before Start so the first step runs from the beginning.
    obj.State = -1;
    // Each call gets a fresh builder, and its Task is the one thing the caller ever sees of the
    // machine.
    obj.Builder = AsyncTaskMethodBuilder<PageSnapshot>.Create();
    // Start runs the machine synchronously on the calling thread until it first suspends or
    // finishes. It takes the machine by reference so the builder works on this instance and not on
    // a copy.
    obj.Builder.Start(ref obj);
    // The Task is read after Start. It may already be completed when the machine finished without
    // suspending.
    return obj.Builder.Task;
  }

  [AsyncStateMachine(typeof(SingleUserStateMachine))]
  public Task<PageSummary> ReadRecordAsync(string userLogin)
  {
    SingleUserStateMachine obj = default;
    // This machine names its fields in lowercase, but the steps are the same as in
    // LoadDocumentAsync.
    obj.owner = this;
    obj.userLogin = userLogin;
    obj.state = -1;
    obj.builder = AsyncTaskMethodBuilder<PageSummary>.Create();
    obj.builder.Start(ref obj);
    return obj.builder.Task;
  }

  [AsyncStateMachine(typeof(PageListStateMachine))]
  public Task<PageSummary> SaveRecordAsync(string key, string repo)
  {
    PageListStateMachine obj = default;
    obj.Owner = this;
    obj.Key = key;
    obj.Repo = repo;
    obj.State = -1;
    obj.Builder = AsyncTaskMethodBuilder<PageSummary>.Create();
    obj.Builder.Start(ref obj);
    return obj.Builder.Task;
  }

  [AsyncStateMachine(typeof(ItemListLoader))]
  public Task<List<ApiResponse3>> ListItemsAsync(string userName, bool includeHidden = true)
  {
    ItemListLoader obj = default;
    obj.Owner = this;
    obj.UserName = userName;
    // When the caller omits includeHidden, it arrives here as true.
    obj.IncludeHidden = includeHidden;
    obj.State = -1;
    obj.Builder = AsyncTaskMethodBuilder<List<ApiResponse3>>.Create();
    obj.Builder.Start(ref obj);
    return obj.Builder.Task;
  }

  [AsyncStateMachine(typeof(FirstItemFetcher))]
  public Task<ApiResponse3> FindItemAsync(string host, string path)
  {
    FirstItemFetcher obj = default;
    obj.Owner = this;
    obj.Host = host;
    obj.Path = path;
    obj.State = -1;
    obj.Builder = AsyncTaskMethodBuilder<ApiResponse3>.Create();
    obj.Builder.Start(ref obj);
    return obj.Builder.Task;
  }

  [AsyncStateMachine(typeof(SendConcatenatedStateMachine))]
  public Task<bool> ContainsKeyAsync(string channelName, string secondPart)
  {
    SendConcatenatedStateMachine obj = default;
    obj.Client = this;
    obj.ChannelName = channelName;
    // The client is stored in Client here rather than Owner. The two strings are copied in the
    // order they were passed.
    obj.SecondPart = secondPart;
    obj.State = -1;
    obj.Builder = AsyncTaskMethodBuilder<bool>.Create();
    obj.Builder.Start(ref obj);
    return obj.Builder.Task;
  }

  [AsyncStateMachine(typeof(ChannelNamesStateMachine))]
  public Task<List<string>> ListNamesAsync(string login)
  {
    ChannelNamesStateMachine obj = default;
    obj.client = this;
    obj.login = login;
    obj.state = -1;
    obj.builder = AsyncTaskMethodBuilder<List<string>>.Create();
    obj.builder.Start(ref obj);
    return obj.builder.Task;
  }

  [AsyncStateMachine(typeof(FindChannelStateMachine))]
  public Task<ApiResponse3> UpdateItemAsync(string pathSuffix, ApiResponse3 channel)
  {
    FindChannelStateMachine obj = default;
    obj.Client = this;
    obj.PathSuffix = pathSuffix;
    obj.Channel = channel;
    obj.State = -1;
    obj.Builder = AsyncTaskMethodBuilder<ApiResponse3>.Create();
    obj.Builder.Start(ref obj);
    return obj.Builder.Task;
  }

  [AsyncStateMachine(typeof(ConnectionCheckStateMachine))]
  public Task<ApiResponse3> QueryItemAsync(string url, string body, bool? firstFlag = null, bool? secondFlag = null, bool? thirdFlag = null)
  {
    ConnectionCheckStateMachine obj = default;
    obj.Client = this;
    obj.Url = url;
    obj.Body = body;
    // The three flags are nullable and default to null, so an omitted flag reaches the machine as
    // null rather than false.
    obj.FirstFlag = firstFlag;
    obj.SecondFlag = secondFlag;
    obj.ThirdFlag = thirdFlag;
    obj.State = -1;
    obj.Builder = AsyncTaskMethodBuilder<ApiResponse3>.Create();
    obj.Builder.Start(ref obj);
    return obj.Builder.Task;
  }

  [AsyncStateMachine(typeof(FetchResultStateMachine2))]
  public Task<ApiResponse3> GetItemAsync(string firstKey, string secondKey, bool flag)
  {
    FetchResultStateMachine2 obj = default;
    obj.owner = this;
    obj.firstKey = firstKey;
    obj.secondKey = secondKey;
    // The flag has no default value, so every caller must choose it explicitly.
    obj.flag = flag;
    obj.state = -1;
    obj.builder = AsyncTaskMethodBuilder<ApiResponse3>.Create();
    obj.builder.Start(ref obj);
    return obj.builder.Task;
  }

  [AsyncStateMachine(typeof(CacheWriteStateMachine))]
  public Task<ApiResponse3> CacheItemAsync(string endpoint, string resourceName, bool flag)
  {
    CacheWriteStateMachine obj = default;
    obj.owner = this;
    obj.endpoint = endpoint;
    obj.resourceName = resourceName;
    // The signature matches GetItemAsync, but the arguments go to a different machine type, so the
    // two methods are not interchangeable.
    obj.flag = flag;
    obj.state = -1;
    obj.builder = AsyncTaskMethodBuilder<ApiResponse3>.Create();
    obj.builder.Start(ref obj);
    return obj.builder.Task;
  }

  [AsyncStateMachine(typeof(PatchItemStateMachine))]
  public Task<ApiResponse3> PatchItemAsync(string endpoint, string id, JObject body)
  {
    PatchItemStateMachine obj = default;
    obj.Owner = this;
    obj.Endpoint = endpoint;
    obj.Id = id;
    // The machine holds the same JObject instance the caller passed in.
    obj.Body = body;
    obj.State = -1;
    obj.Builder = AsyncTaskMethodBuilder<ApiResponse3>.Create();
    obj.Builder.Start(ref obj);
    return obj.Builder.Task;
  }

  [AsyncStateMachine(typeof(PostBodyStateMachine))]
  public Task<ChannelEmoteInfo> ExecuteCommandAsync(string endpoint, string category, string payload)
  {
    PostBodyStateMachine obj = default;
    obj.owner = this;
    obj.endpoint = endpoint;
    obj.category = category;
    obj.payload = payload;
    obj.state = -1;
    obj.builder = AsyncTaskMethodBuilder<ChannelEmoteInfo>.Create();
    obj.builder.Start(ref obj);
    return obj.builder.Task;
  }

  [AsyncStateMachine(typeof(SendHeadersStateMachine))]
  public Task<ChannelEmoteInfo> ExecuteQueryAsync(string endpoint, string category, string payload)
  {
    // This method has the same three string parameters as ExecuteCommandAsync, but it starts a
    // separate machine type, so swapping one call for the other changes behaviour.
    SendHeadersStateMachine obj = default;
    obj.owner = this;
    obj.endpoint = endpoint;
    obj.category = category;
    obj.payload = payload;
    obj.state = -1;
    obj.builder = AsyncTaskMethodBuilder<ChannelEmoteInfo>.Create();
    obj.builder.Start(ref obj);
    return obj.builder.Task;
  }

  [AsyncStateMachine(typeof(FetchItemsStateMachine))]
  public Task<ChannelEmoteInfo> SendRequestAsync(string partOne, string partTwo, string partThree, JObject body)
  {
    FetchItemsStateMachine obj = default;
    obj.owner = this;
    obj.partOne = partOne;
    obj.partTwo = partTwo;
    obj.partThree = partThree;
    // The body is the only non-string argument; the three string parts are stored before it.
    obj.body = body;
    obj.state = -1;
    obj.builder = AsyncTaskMethodBuilder<ChannelEmoteInfo>.Create();
    obj.builder.Start(ref obj);
    return obj.builder.Task;
  }

  [AsyncStateMachine(typeof(DeleteItemStateMachine))]
  public Task<ChannelEmoteInfo> DeleteItemAsync(string urlPartOne, string urlPartTwo, string urlPartThree)
  {
    DeleteItemStateMachine obj = default;
    // The machine stores the client in Client. The three URL parts follow in the order they were
    // passed.
    obj.Client = this;
    obj.UrlPartOne = urlPartOne;
    obj.UrlPartTwo = urlPartTwo;
    obj.UrlPartThree = urlPartThree;
    obj.State = -1;
    obj.Builder = AsyncTaskMethodBuilder<ChannelEmoteInfo>.Create();
    obj.Builder.Start(ref obj);
    return obj.Builder.Task;
  }
}
