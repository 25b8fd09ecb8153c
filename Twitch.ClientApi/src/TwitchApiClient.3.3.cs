/*
 * Exposes a set of asynchronous calls on the partial TwitchApiClient class. None of them does the
 * work itself: each hands its arguments to its own state machine type and returns that machine's
 * task. Every method follows the same order: create the machine, create its
 * AsyncTaskMethodBuilder, store this client and the caller's arguments in its fields, set the
 * state to -1, start it, then return the builder's Task. These methods fix only the signatures,
 * the default values and which parameter goes into which field.
 */
using System;
using Twitch.Common.Models.Api;using System.Collections.Generic;using System.Runtime.CompilerServices;using System.Net.Http;using System.Threading.Tasks;public partial class TwitchApiClient
{ [AsyncStateMachine(typeof(EmoteFetchStateMachine))]public Task<List<TwitchApiEmote>> GetEmotesByIdsAsync(List<string> emoteIds)
{TwitchApiClient.EmoteFetchStateMachine stateMachine=new TwitchApiClient.EmoteFetchStateMachine();
// Each call gets a fresh builder, so each invocation has its own Task, separate from those of
// other calls.
stateMachine.Builder=AsyncTaskMethodBuilder<List<TwitchApiEmote>>.Create();
// The client reference is stored so the machine can still reach this instance after the method has
// returned.
stateMachine.Client=this;
stateMachine.EmoteIds=emoteIds;
// -1 is the not-started state that the machine holds when the builder's Start first calls its
// MoveNext.
stateMachine.State=-1;
// Start runs the machine on the calling thread until its first incomplete await, so every field
// must be set before this call. The Task read afterwards may already be complete if nothing
// awaited was pending.
stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(FetchStateMachine))]public Task<ItemDto> FetchResponseAsync(string path)
{TwitchApiClient.FetchStateMachine stateMachine=new TwitchApiClient.FetchStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<ItemDto>.Create();
// Same pattern, with the single path argument copied into Path before Start.
stateMachine.Owner=this;stateMachine.Path=path;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(FirstItemStateMachine2))]public Task<ApiItem> FetchSingleAsync(string urlPart)
{TwitchApiClient.FirstItemStateMachine2 stateMachine=new TwitchApiClient.FirstItemStateMachine2();
stateMachine.FirstItemBuilder=AsyncTaskMethodBuilder<ApiItem>.Create();
// This machine names its fields FirstItemBuilder, FirstItemClient, FirstItemUrlPart and
// FirstItemState rather than Builder, Owner and State, so edits here must use those names.
stateMachine.FirstItemClient=this;stateMachine.FirstItemUrlPart=urlPart;stateMachine.FirstItemState=-1;stateMachine.FirstItemBuilder.Start(ref stateMachine);return stateMachine.FirstItemBuilder.Task;}[AsyncStateMachine(typeof(GetUsersBatchStateMachine))]public Task<ApiItem> FetchSingleWithKeyAsync(string endpoint,string parameter)
{TwitchApiClient.GetUsersBatchStateMachine stateMachine=new TwitchApiClient.GetUsersBatchStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<ApiItem>.Create();
// Endpoint and parameter are stored unchanged as two separate fields.
stateMachine.Owner=this;stateMachine.Endpoint=endpoint;stateMachine.Parameter=parameter;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(TotalCountStateMachine))]public Task<int> CountItemsAsync(string endpoint)
{TwitchApiClient.TotalCountStateMachine stateMachine=new TwitchApiClient.TotalCountStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<int>.Create();
// The builder's type argument must match the method's result type, here int, or Builder.Task could
// not be returned as Task<int>.
stateMachine.Owner=this;stateMachine.Endpoint=endpoint;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(ListResultStateMachine))]public Task<List<ApiResponse>> ListItemsAsync(string login,bool flag=true)
{TwitchApiClient.ListResultStateMachine stateMachine=new TwitchApiClient.ListResultStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<List<ApiResponse>>.Create();
// Flag defaults to true, so callers that omit it still pass true into Flag.
stateMachine.Owner=this;stateMachine.Login=login;stateMachine.Flag=flag;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(FirstItemStateMachine))]public Task<ApiResponse> FetchItemAsync(string firstPart,string secondPart)
{TwitchApiClient.FirstItemStateMachine stateMachine=new TwitchApiClient.FirstItemStateMachine();
stateMachine.builder=AsyncTaskMethodBuilder<ApiResponse>.Create();
// This machine uses lowercase field names (builder, owner, firstPart, secondPart, state), unlike
// most of the others in this class.
stateMachine.owner=this;stateMachine.firstPart=firstPart;stateMachine.secondPart=secondPart;stateMachine.state=-1;stateMachine.builder.Start(ref stateMachine);return stateMachine.builder.Task;}[AsyncStateMachine(typeof(ChannelCheckState))]public Task<bool> ItemExistsAsync(string login,string oauthToken)
{TwitchApiClient.ChannelCheckState stateMachine=new TwitchApiClient.ChannelCheckState();
stateMachine.Builder=AsyncTaskMethodBuilder<bool>.Create();
// The login and oauthToken are copied as given, with no check here for null or empty values.
stateMachine.Owner=this;stateMachine.Login=login;stateMachine.OAuthToken=oauthToken;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(LoadCheerNamesStateMachine))]public Task<List<string>> ListNamesAsync(string channelName)
{TwitchApiClient.LoadCheerNamesStateMachine stateMachine=new TwitchApiClient.LoadCheerNamesStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<List<string>>.Create();
stateMachine.Owner=this;stateMachine.ChannelName=channelName;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(JsonPayloadBuilder))]public Task<ApiResponse> UpdateItemAsync(string predictionId,ApiResponse options)
{TwitchApiClient.JsonPayloadBuilder stateMachine=new TwitchApiClient.JsonPayloadBuilder();
stateMachine.builder=AsyncTaskMethodBuilder<ApiResponse>.Create();
// The fields client, options and predictionId receive this instance and both arguments. Their
// assignment order does not matter, since nothing runs until Start.
stateMachine.client=this;stateMachine.options=options;stateMachine.predictionId=predictionId;stateMachine.state=-1;stateMachine.builder.Start(ref stateMachine);return stateMachine.builder.Task;}[AsyncStateMachine(typeof(SetFlagsStateMachine))]public Task<ApiResponse> FetchWithOptionsAsync(string pathPart,string queryPart,Nullable<bool>firstFlag=null,Nullable<bool>secondFlag=null,Nullable<bool>thirdFlag=null)
{TwitchApiClient.SetFlagsStateMachine stateMachine=new TwitchApiClient.SetFlagsStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<ApiResponse>.Create();
// All three nullable flags default to null, so an omitted flag reaches the machine as null, not
// false.
stateMachine.Owner=this;stateMachine.PathPart=pathPart;stateMachine.QueryPart=queryPart;stateMachine.FirstFlag=firstFlag;stateMachine.SecondFlag=secondFlag;stateMachine.ThirdFlag=thirdFlag;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(BoolPayloadStateMachine))]public Task<ApiResponse> FetchWithFlagAsync(string url,string key,bool flag)
{TwitchApiClient.BoolPayloadStateMachine stateMachine=new TwitchApiClient.BoolPayloadStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<ApiResponse>.Create();
// FetchWithFlagAsync and FetchUncachedAsync take the same (url, key, flag) parameters and fill
// identically named fields, but they start different machine types. Any difference in their
// behavior therefore lies in those types.
stateMachine.Owner=this;stateMachine.Url=url;stateMachine.Key=key;stateMachine.Flag=flag;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(FlagPayloadStateMachine))]public Task<ApiResponse> FetchUncachedAsync(string url,string key,bool flag)
{TwitchApiClient.FlagPayloadStateMachine stateMachine=new TwitchApiClient.FlagPayloadStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<ApiResponse>.Create();
stateMachine.Owner=this;stateMachine.Url=url;stateMachine.Key=key;stateMachine.Flag=flag;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(FetchPagesStateMachine))]public Task<ApiResponse> ParseResponseAsync(string path,string query,Newtonsoft.Json.Linq.JObject request)
{TwitchApiClient.FetchPagesStateMachine stateMachine=new TwitchApiClient.FetchPagesStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<ApiResponse>.Create();
// The JObject request is stored by reference. Any change the caller makes to it before the machine
// reads it is therefore visible to the machine.
stateMachine.Owner=this;stateMachine.Path=path;stateMachine.Query=query;stateMachine.Request=request;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(PendingRequestStateMachine))]public Task<ApiItem2> QueryAsync(string requestUrl,string key,string name)
{TwitchApiClient.PendingRequestStateMachine stateMachine=new TwitchApiClient.PendingRequestStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<ApiItem2>.Create();
stateMachine.Owner=this;stateMachine.RequestUrl=requestUrl;stateMachine.Key=key;stateMachine.Name=name;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}[AsyncStateMachine(typeof(ThreePartPayloadStateMachine))]public Task<ApiItem2> QueryCachedAsync(string endpoint,string key,string name)
{TwitchApiClient.ThreePartPayloadStateMachine stateMachine=new TwitchApiClient.ThreePartPayloadStateMachine();
stateMachine.Builder=AsyncTaskMethodBuilder<ApiItem2>.Create();
// QueryAsync and QueryCachedAsync both return ApiItem2 from three strings, but they fill different
// first fields (RequestUrl versus Endpoint) on different machine types.
stateMachine.Owner=this;stateMachine.Endpoint=endpoint;stateMachine.Key=key;stateMachine.Name=name;stateMachine.State=-1;stateMachine.Builder.Start(ref stateMachine);return stateMachine.Builder.Task;}}
