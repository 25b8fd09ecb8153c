/*
 * Exposes the client's asynchronous operations as Task-returning methods whose bodies run in
 * separate state-machine structs. Each entry point creates a default machine and gives it a fresh
 * task builder, a reference to this client and its own arguments. It then sets the machine's state
 * to -1 and starts it. Start runs the machine's first step on the caller's thread, so every field
 * must be filled in before that call. The method then returns the builder's task, which completes
 * when the machine sets a result or an exception; what each task yields depends entirely on its
 * machine.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
   /// <summary>
   /// The attribute names the machine type that holds this method's body, which lets debuggers and
   /// reflection-based tools link the two.
   /// </summary>
   [AsyncStateMachine(typeof(UserListStateMachine))]
   public Task<IEnumerable<TwitchUser>> GetUsersAsync(string path)
   {
      // The machine is a value type, so default gives a zeroed instance with no allocation; the
      // builder moves it to the heap only if a step suspends.
      UserListStateMachine stateMachine = default;
      // Create must come before Start, since a machine without a created builder would have
      // nowhere to report its result.
      stateMachine.Builder = AsyncTaskMethodBuilder<IEnumerable<TwitchUser>>.Create();
      // Holding the client lets the machine reach instance members of this partial class while it
      // runs.
      stateMachine.Client = this;
      stateMachine.Path = path;
      // -1 is the starting state handed to the machine's step logic; like the other fields, it
      // must be set before Start.
      stateMachine.State = -1;
      // Start takes the struct by reference and runs its first step synchronously; fields written
      // after this line would not reach a machine that a suspension has already copied to the
      // heap.
      stateMachine.Builder.Start<UserListStateMachine>(ref stateMachine);
      // Reading Task after Start is valid whether the machine finished synchronously or is still
      // pending; in the first case the returned task is already complete.
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(BuildUsersStateMachine))]
   public Task<IEnumerable<TwitchUser>> SearchUsersAsync(string login)
   {
      // Same setup as GetUsersAsync, with only the machine type and the stored argument differing;
      // the login string is passed on unchanged, including null.
      BuildUsersStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<IEnumerable<TwitchUser>>.Create();
      stateMachine.Owner = this;
      stateMachine.Login = login;
      stateMachine.State = -1;
      stateMachine.Builder.Start<BuildUsersStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(StringListFetcher))]
   public Task<IEnumerable<string>> GetUserNamesAsync(string query)
   {
      // This machine uses lowercase field names, but the order of assignments is the same as
      // elsewhere: builder first, Start last.
      StringListFetcher stateMachine = default;
      stateMachine.builder = AsyncTaskMethodBuilder<IEnumerable<string>>.Create();
      stateMachine.owner = this;
      stateMachine.query = query;
      stateMachine.state = -1;
      stateMachine.builder.Start<StringListFetcher>(ref stateMachine);
      return stateMachine.builder.Task;
   }

   [AsyncStateMachine(typeof(StreamFetchStateMachine))]
   public Task<StreamData> GetStreamAsync(string path)
   {
      StreamFetchStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<StreamData>.Create();
      stateMachine.Client = this;
      stateMachine.Path = path;
      stateMachine.State = -1;
      stateMachine.Builder.Start<StreamFetchStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   /// <summary>
   /// The result is a dictionary keyed by string, and its contents and key rules come entirely from
   /// the machine, since this method only copies label into it.
   /// </summary>
   [AsyncStateMachine(typeof(BuildIndexStateMachine))]
   public Task<Dictionary<string, Record>> GetChatBadgesAsync(string label)
   {
      BuildIndexStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<Dictionary<string, Record>>.Create();
      stateMachine.Owner = this;
      stateMachine.Label = label;
      stateMachine.State = -1;
      stateMachine.Builder.Start<BuildIndexStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(UserListLoader))]
   public Task<List<TwitchUser>> GetFollowersAsync(TwitchUser user)
   {
      UserListLoader stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<List<TwitchUser>>.Create();
      stateMachine.Owner = this;
      stateMachine.User = user;
      stateMachine.State = -1;
      stateMachine.Builder.Start<UserListLoader>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(UserQueryStateMachine))]
   public Task<ResponseItem> GetChannelAsync(string endpoint)
   {
      UserQueryStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<ResponseItem>.Create();
      stateMachine.Owner = this;
      stateMachine.Endpoint = endpoint;
      stateMachine.State = -1;
      stateMachine.Builder.Start<UserQueryStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(LoadUsersStateMachine))]
   public Task<List<TwitchUser>> GetTeamMembersAsync(string login)
   {
      LoadUsersStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<List<TwitchUser>>.Create();
      stateMachine.Owner = this;
      stateMachine.Login = login;
      stateMachine.State = -1;
      stateMachine.Builder.Start<LoadUsersStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(GetSubscribersStateMachine))]
   public Task<List<TwitchUser>> GetSubscribersAsync(TwitchUser user)
   {
      GetSubscribersStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<List<TwitchUser>>.Create();
      stateMachine.Owner = this;
      stateMachine.User = user;
      stateMachine.State = -1;
      stateMachine.Builder.Start<GetSubscribersStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   /// <summary>
   /// Both arguments are copied into the machine before Start, so the bool result can depend on the
   /// key and the numeric id together.
   /// </summary>
   [AsyncStateMachine(typeof(SingleItemChecker))]
   public Task<bool> IsFollowingAsync(string key, int id)
   {
      SingleItemChecker stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
      stateMachine.Owner = this;
      stateMachine.Key = key;
      stateMachine.Id = id;
      stateMachine.State = -1;
      stateMachine.Builder.Start<SingleItemChecker>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(DistinctNameLoader))]
   private Task<List<string>> GetNamesForIdsAsync(string prefix, IEnumerable<int> ids)
   {
      // Private, so only members of this class can start this machine; the ids sequence is stored
      // as given and not enumerated here, so it is enumerated only when the machine reads it.
      DistinctNameLoader stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<List<string>>.Create();
      stateMachine.Owner = this;
      stateMachine.Prefix = prefix;
      stateMachine.Ids = ids;
      stateMachine.State = -1;
      stateMachine.Builder.Start<DistinctNameLoader>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(GetGameNamesStateMachine))]
   public Task<List<string>> GetGameNamesAsync(string channelName)
   {
      GetGameNamesStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<List<string>>.Create();
      stateMachine.Owner = this;
      stateMachine.ChannelName = channelName;
      stateMachine.State = -1;
      stateMachine.Builder.Start<GetGameNamesStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(SearchChannelsStateMachine))]
   public Task<List<TwitchUser>> SearchChannelsAsync(string userName)
   {
      SearchChannelsStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<List<TwitchUser>>.Create();
      stateMachine.Owner = this;
      stateMachine.UserName = userName;
      stateMachine.State = -1;
      stateMachine.Builder.Start<SearchChannelsStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(BuildQueryStateMachine))]
   public Task<QueryResult> GetQueryResultAsync(string path)
   {
      BuildQueryStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<QueryResult>.Create();
      stateMachine.Client = this;
      stateMachine.Path = path;
      stateMachine.State = -1;
      stateMachine.Builder.Start<BuildQueryStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(CountPairLoader))]
   public Task<Tuple<int, int>> GetFollowCountsAsync(string key)
   {
      // The result is a pair of ints built by the machine; this method adds nothing to it.
      CountPairLoader stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<Tuple<int, int>>.Create();
      stateMachine.Owner = this;
      stateMachine.Key = key;
      stateMachine.State = -1;
      stateMachine.Builder.Start<CountPairLoader>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(CheermoteListBuildStateMachine))]
   public Task<List<Cheermote>> GetCheermotesAsync()
   {
      // With no parameters, the machine receives only the builder, the client and its starting
      // state.
      CheermoteListBuildStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<List<Cheermote>>.Create();
      stateMachine.Owner = this;
      stateMachine.State = -1;
      stateMachine.Builder.Start<CheermoteListBuildStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(GetEmotesStateMachine))]
   public Task<List<TwitchApiEmote>> GetGlobalEmotesAsync()
   {
      GetEmotesStateMachine stateMachine = default;
      stateMachine.Builder = AsyncTaskMethodBuilder<List<TwitchApiEmote>>.Create();
      stateMachine.Owner = this;
      stateMachine.State = -1;
      stateMachine.Builder.Start<GetEmotesStateMachine>(ref stateMachine);
      return stateMachine.Builder.Task;
   }

   [AsyncStateMachine(typeof(EmoteBatchFetcher))]
   public Task<List<TwitchApiEmote>> GetEmotesAsync(List<string> idBatches)
   {
      // The list reference itself is handed to the machine, not a copy, so changes the caller
      // makes to the list before the machine reads it will be seen.
      EmoteBatchFetcher stateMachine = default;
      stateMachine.builder = AsyncTaskMethodBuilder<List<TwitchApiEmote>>.Create();
      stateMachine.owner = this;
      stateMachine.idBatches = idBatches;
      stateMachine.state = -1;
      stateMachine.builder.Start<EmoteBatchFetcher>(ref stateMachine);
      return stateMachine.builder.Task;
   }
}
