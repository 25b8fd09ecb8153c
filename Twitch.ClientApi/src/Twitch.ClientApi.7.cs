/*
 * TwitchApiClient's async entry points each create a struct state machine, copy the instance and
 * their arguments into its fields, set its state to -1 and start it through
 * AsyncTaskMethodBuilder, returning the builder's task while the machine's MoveNext does the work.
 * Thin static wrappers for HttpClient, header, URI and JSON setup sit beside them.
 * CachedDelegates, CaseInsensitiveMatcher, UserMatcher and PageEntry hold the predicates and
 * projections used to filter and map users and subscription items. GetEntryStateMachine sends a
 * JSON object to a built address and yields the single ModerationNote returned, or null with a
 * warning otherwise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	/// <summary>
	/// Start runs MoveNext synchronously on the caller's thread until the first await that is not
	/// already complete, so the returned task may already be finished.
	/// </summary>
	[AsyncStateMachine(typeof(EventSubResponseStateMachine))]
	public Task<EventSubResponse> GetEventSubResponseAsync()
	{
		EventSubResponseStateMachine variable = default(EventSubResponseStateMachine);
		variable.Builder = AsyncTaskMethodBuilder<EventSubResponse>.Create();
		variable.Owner = this;
		variable.State = -1;
		variable.Builder.Start<EventSubResponseStateMachine>(ref variable);
		return variable.Builder.Task;
	}

	[AsyncStateMachine(typeof(ConcatStateMachine))]
	public Task<bool> ValidateTokenAsync(string token)
	{
		ConcatStateMachine variable = default(ConcatStateMachine);
		variable.Builder = AsyncTaskMethodBuilder<bool>.Create();
		variable.Owner = this;
		variable.Token = token;
		variable.State = -1;
		variable.Builder.Start<ConcatStateMachine>(ref variable);
		return variable.Builder.Task;
	}

	/// <summary>
	/// type, condition and version are stored in callbackUrl, formParams and eventType in that
	/// order, and the machine reads them only through those fields.
	/// </summary>
	[AsyncStateMachine(typeof(SendEventSubStateMachine))]
	public Task<EventSubResponse> SendEventSubRequestAsync(string sessionId, string type, Dictionary<string, string> condition, string version)
	{
		SendEventSubStateMachine variable = default(SendEventSubStateMachine);
		variable.builder = AsyncTaskMethodBuilder<EventSubResponse>.Create();
		variable.owner = this;
		variable.sessionId = sessionId;
		variable.callbackUrl = type;
		variable.formParams = condition;
		variable.eventType = version;
		variable.state = -1;
		variable.builder.Start<SendEventSubStateMachine>(ref variable);
		return variable.builder.Task;
	}

	/// <summary>
	/// moderatorId and userId are kept as Resource and Context, and Client rather than Owner holds
	/// the instance in this machine.
	/// </summary>
	[AsyncStateMachine(typeof(DeleteSubscriptionStateMachine))]
	public Task<bool> RemoveSubscriptionAsync(string broadcasterId, string moderatorId, string userId)
	{
		DeleteSubscriptionStateMachine variable = default(DeleteSubscriptionStateMachine);
		variable.Builder = AsyncTaskMethodBuilder<bool>.Create();
		variable.Client = this;
		variable.BroadcasterId = broadcasterId;
		variable.Resource = moderatorId;
		variable.Context = userId;
		variable.State = -1;
		variable.Builder.Start<DeleteSubscriptionStateMachine>(ref variable);
		return variable.Builder.Task;
	}

	[AsyncStateMachine(typeof(CreateSubscriptionStateMachine))]
	public Task<bool> CreateSubscriptionAsync(string broadcasterId, string moderatorId, string userId)
	{
		CreateSubscriptionStateMachine variable = default(CreateSubscriptionStateMachine);
		variable.Builder = AsyncTaskMethodBuilder<bool>.Create();
		variable.Owner = this;
		variable.ClientId = broadcasterId;
		variable.ModeratorId = moderatorId;
		variable.Login = userId;
		variable.State = -1;
		variable.Builder.Start<CreateSubscriptionStateMachine>(ref variable);
		return variable.Builder.Task;
	}

	/// <summary>
	/// Built once when the class initializes and shared by every TwitchApiClient instance.
	/// </summary>
	private static readonly JsonSerializer jsonSerializer = CreateJsonSerializer();

	/// <summary>
	/// Fills a primitive array from the static data blob the field handle points to; the array's
	/// length and element type must match that data.
	/// </summary>
	internal static void InitializeArray(Array array, RuntimeFieldHandle fieldHandle)
	{
		RuntimeHelpers.InitializeArray(array, fieldHandle);
	}

	internal static HttpClient CreateHttpClient()
	{
		return new HttpClient();
	}

	/// <summary>
	/// HttpClient rejects Timeout and BaseAddress changes after it has sent its first request, so
	/// these setters only work during setup.
	/// </summary>
	internal static void SetTimeout(HttpClient client, TimeSpan timeout)
	{
		client.Timeout = timeout;
	}

	internal static Uri CreateUri(string uriString)
	{
		return new Uri(uriString);
	}

	internal static void SetBaseAddress(HttpClient client, Uri address)
	{
		client.BaseAddress = address;
	}

	internal static HttpRequestHeaders GetDefaultRequestHeaders(HttpClient client)
	{
		return client.DefaultRequestHeaders;
	}

	/// <summary>
	/// Add validates the header name and value and appends to any values already stored under that
	/// name instead of replacing them.
	/// </summary>
	internal static void AddHeader(HttpHeaders headers, string name, string value)
	{
		headers.Add(name, value);
	}

	internal static void DisposeInvoker(HttpMessageInvoker invoker)
	{
		invoker.Dispose();
	}

	/// <summary>
	/// For example ("Bearer", token) renders as the header value "Bearer token"; SetAuthorization
	/// then replaces any earlier Authorization in the given collection.
	/// </summary>
	internal static AuthenticationHeaderValue CreateAuthenticationHeader(string scheme, string parameter)
	{
		return new AuthenticationHeaderValue(scheme, parameter);
	}

	internal static void SetAuthorization(HttpRequestHeaders headers, AuthenticationHeaderValue value)
	{
		headers.Authorization = value;
	}

	internal static JsonSerializer CreateJsonSerializer()
	{
		return new JsonSerializer();
	}

	/// <summary>
	/// The static Func slots are typed to match the instance methods below, and Instance supplies
	/// the receiver those methods need.
	/// </summary>
	[Serializable]
	private sealed class CachedDelegates
	{
		public static Func<ApiUser, string> IdSelector;

		public static Func<List<string>, IEnumerable<string>> ToEnumerable;

		public static Func<TwitchUser, bool> HasUser;

		public static Func<TwitchUser, string> UserIdSelector;

		public static Func<TwitchUser, TwitchUser> IdentityUser;

		public static Func<KeyValuePair<string, List<string>>, string> KeySelector;

		public static Func<SubscriptionItem, string> FollowerIdSelector;

		public static Func<SubscriptionItem, string> FollowerIdProjector;

		public static Func<SubscriptionItem, bool> IsNameValid;

		public static Func<SubscriptionItem, TwitchUser> ToTwitchUser;

		public static Func<BadgeItem, string> ChannelIdSelector;

		public static Func<string, bool> IsLongNameSelector;

		public static readonly CachedDelegates Instance = new CachedDelegates();

		internal string SelectId(ApiUser b)
		{
			return b.Id;
		}

		internal IEnumerable<string> AsEnumerable(List<string> b)
		{
			return b;
		}

		/// <summary>
		/// Compares b with null through !=, so under reference comparison every non-null user
		/// passes and a null entry is dropped.
		/// </summary>
		internal bool IsDifferentUser(TwitchUser b)
		{
			return CompareUsers(b, null);
		}

		internal string UserIdOf(TwitchUser b)
		{
			return ReadUserId(b);
		}

		internal TwitchUser Identity(TwitchUser b)
		{
			return b;
		}

		internal string GetKey(KeyValuePair<string, List<string>> b)
		{
			return b.Key;
		}

		/// <summary>
		/// Both follower selectors return UserId, so keying or deduplicating by either gives the
		/// same result.
		/// </summary>
		internal string GetFollowerId(SubscriptionItem b)
		{
			return b.UserId;
		}

		internal string GetFollowerKey(SubscriptionItem b)
		{
			return b.UserId;
		}

		internal bool HasCompleteNames(SubscriptionItem b)
		{
			// Returns true only when both the login name and the display name are non-empty; a
			// null or empty value in either makes it false.
			if (!IsNullOrEmptyString(b.UserName))
			{
				return !IsNullOrEmptyString(b.Display);
			}
			return false;
		}

		/// <summary>
		/// Every user built here is marked subscribed and gets the item's tier string unchanged;
		/// only id, display and login name are copied besides.
		/// </summary>
		internal TwitchUser ToUser(SubscriptionItem b)
		{
			TwitchUser twitchUser = CreateUser();
			SetId(twitchUser, b.UserId);
			SetDisplay(twitchUser, b.Display);
			SetName(twitchUser, b.UserName);
			SetSubscribed(twitchUser, value: true);
			SetSubscriptionTier(twitchUser, b.Tier);
			return twitchUser;
		}

		internal string GetChannelId(BadgeItem b)
		{
			return b.Id;
		}

		/// <summary>
		/// Strictly longer than 25: a 25-character name gives false, 26 gives true, and a null
		/// string throws NullReferenceException in GetLength.
		/// </summary>
		internal bool IsLongName(string b)
		{
			return GetLength(b) > 25;
		}

		internal static bool CompareUsers(TwitchUser b, TwitchUser other)
		{
			return b != other;
		}

		internal static string ReadUserId(TwitchUser b)
		{
			return b.Id;
		}

		internal static bool IsNullOrEmptyString(string value)
		{
			return string.IsNullOrEmpty(value);
		}

		internal static TwitchUser CreateUser()
		{
			return new TwitchUser();
		}

		internal static void SetId(TwitchUser twitchUser, string value)
		{
			twitchUser.Id = value;
		}

		internal static void SetDisplay(TwitchUser twitchUser, string value)
		{
			twitchUser.Display = value;
		}

		internal static void SetName(TwitchUser twitchUser, string value)
		{
			twitchUser.Name = value;
		}

		internal static void SetSubscribed(TwitchUser twitchUser, bool value)
		{
			twitchUser.Subscribed = value;
		}

		internal static void SetSubscriptionTier(TwitchUser twitchUser, string value)
		{
			twitchUser.SubscriptionTier = value;
		}

		internal static int GetLength(string b)
		{
			return b.Length;
		}
	}

	private sealed class CaseInsensitiveMatcher
	{
		public string TargetName;

		/// <summary>
		/// Ordinal and case-insensitive: "ABC" matches "abc", two nulls match, and null against any
		/// string does not.
		/// </summary>
		internal bool MatchesTarget(string b)
		{
			return CompareIgnoreCase(b, TargetName, StringComparison.OrdinalIgnoreCase);
		}

		internal static bool CompareIgnoreCase(string b, string other, StringComparison comparison)
		{
			return string.Equals(b, other, comparison);
		}
	}

	private sealed class UserMatcher
	{
		public TwitchUser TargetUser;

		/// <summary>
		/// Both methods use ==; without an overloaded operator that is reference identity, so an
		/// equal-valued copy of TargetUser does not match.
		/// </summary>
		internal bool IsTargetUser(TwitchUser b)
		{
			return AreSameUser(b, TargetUser);
		}

		internal bool IsSameTargetUser(TwitchUser b)
		{
			return AreSameUser(b, TargetUser);
		}

		internal static bool AreSameUser(TwitchUser b, TwitchUser other)
		{
			return b == other;
		}
	}

	private sealed class PageEntry
	{
		public TwitchUser SelectedUser;

		/// <summary>
		/// List.Contains uses ordinal, case-sensitive string equality, so "Abc" does not match
		/// "abc"; a null Value list throws.
		/// </summary>
		internal bool ContainsUserName(KeyValuePair<string, List<string>> b)
		{
			return b.Value.Contains(GetUserName(SelectedUser));
		}

		internal static string GetUserName(TwitchUser b)
		{
			return b.Name;
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct GetEntryStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// -1 while running, 0 while suspended on the send, -2 once the task holds a result or
		/// exception.
		/// </summary>
		public int state;

		public AsyncTaskMethodBuilder<ModerationNote> builder;

		public string endpoint;

		public string body;

		public TwitchApiClient owner;

		/// <summary>
		/// Holds the pending awaiter only between suspension and resumption, and is reset to
		/// default once read back.
		/// </summary>
		private ConfiguredTaskAwaitable<ApiResponse<ModerationNote>>.ConfiguredTaskAwaiter awaiter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IAsyncStateMachine.MoveNext()
		{
			ModerationNote result;
			int num = state;
			TwitchApiClient client = owner;
			try
			{
				ConfiguredTaskAwaitable<ApiResponse<ModerationNote>>.ConfiguredTaskAwaiter taskAwaiter;
				if (num != 0)
				{
					// With endpoint "x" the address is "x/x", since endpoint fills both the second
					// and fourth slots; body goes into the JSON object as its Authorization
					// property, not into a header.
					string address = BuildUrl("", endpoint, "/", endpoint);
					JObject jObject = CreateJObject();
					AddProperty(jObject, "Authorization", ToJToken(body));
					// ConfigureAwait(false) lets the continuation run without returning to any
					// captured synchronization context.
					taskAwaiter = client.SendRequestAsync<ApiResponse<ModerationNote>>(address, jObject).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					// When the send has already finished, control falls straight through to
					// GetResult without suspending.
					if (!taskAwaiter.IsCompleted)
					{
						// State is set before AwaitUnsafeOnCompleted so the resumed MoveNext takes
						// the else branch and restores the saved awaiter.
						num = (state = 0);
						awaiter = taskAwaiter;
						builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
						return;
					}
				}
				else
				{
					taskAwaiter = awaiter;
					awaiter = default(ConfiguredTaskAwaitable<ApiResponse<ModerationNote>>.ConfiguredTaskAwaiter);
					num = (state = -1);
				}
				ApiResponse<ModerationNote> response = taskAwaiter.GetResult();
				// Exactly one item is required: zero or two or more items both yield null after a
				// warning, and a null Data list throws into the catch, faulting the task.
				if (response.Data.Count == 1)
				{
					result = Enumerable.First(response.Data);
				}
				else
				{
					// The warning text joins endpoint and body with a slash and is passed to
					// Serilog as a message template, so braces in either are read as placeholders.
					LogWarning(BuildUrl("", endpoint, "/", body));
					result = null;
				}
			}
			catch (Exception exception)
			{
				// Any exception from building the request, the send or GetResult faults the
				// returned task instead of escaping MoveNext.
				state = -2;
				builder.SetException(exception);
				return;
			}
			state = -2;
			builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			builder.SetStateMachine(stateMachine);
		}

		internal static string BuildUrl(string first, string second, string third, string fourth)
		{
			return first + second + third + fourth;
		}

		internal static JObject CreateJObject()
		{
			return new JObject();
		}

		internal static JToken ToJToken(string value)
		{
			return value;
		}

		internal static void AddProperty(JObject jObject, string name, JToken value)
		{
			jObject.Add(name, value);
		}

		internal static void LogWarning(string message)
		{
			Log.Warning(message);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct SendPageStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<bool> Builder;

		public string Host;

		public string PageKey;

		public TwitchApiClient Owner;

		/// <summary>
		/// Typed for a Task&lt;bool&gt; awaiter, matching the bool result its Builder produces.
		/// </summary>
		private ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter awaiter;
	}
}
