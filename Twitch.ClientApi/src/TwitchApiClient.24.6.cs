/*
 * Two async state machines for TwitchApiClient handle user lookups. Each MoveNext call resumes at
 * the stored state and awaits an owner method with ConfigureAwait(false). If that task is still
 * pending, it parks the awaiter in a field and returns; otherwise it hands a result or exception
 * to its builder. The first machine awaits a user list for one TwitchUser and logs either its
 * count or its absence. The second awaits an envelope for a channel, fetches users for the
 * envelope's distinct names group by group, merges them by Name and sets each user's Role from the
 * envelope key that matched it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Serilog;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
	private partial struct UserCollectStateMachine : IAsyncStateMachine
	{
		[DebuggerHidden]
		void IAsyncStateMachine.MoveNext()
		{
			int num = _IgO8D9iCZJBkQVLeXml2g1lNtI1;
			TwitchApiClient owner = Owner;
			List<TwitchUser> obj;
			try
			{
				ConfiguredTaskAwaitable<List<TwitchUser>>.ConfiguredTaskAwaiter currentAwaiter;
				// Any state other than 0 starts the call. State 0 resumes after a pending await
				// and clears the parked awaiter so its task can be released.
				if (num != 0)
				{
					currentAwaiter = owner._Q4hsHvoGfAoc7P1jmeiy77eDnPH(User).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
					if (!currentAwaiter.IsCompleted)
					{
						num = (_IgO8D9iCZJBkQVLeXml2g1lNtI1 = 0);
						awaiter = currentAwaiter;
						Builder.AwaitUnsafeOnCompleted(ref currentAwaiter, ref this);
						return;
					}
				}
				else
				{
					currentAwaiter = awaiter;
					awaiter = default(ConfiguredTaskAwaitable<List<TwitchUser>>.ConfiguredTaskAwaiter);
					num = (_IgO8D9iCZJBkQVLeXml2g1lNtI1 = -1);
				}
				List<TwitchUser> list = currentAwaiter.GetResult();
				// A null list is logged and passed on as a null result, not converted to an empty
				// list.
				if (list != null)
				{
					Log.Debug("rlQWpsjuy2KkasFJWa3JEK", GetUserName(User), list.Count);
					obj = list;
				}
				else
				{
					LogMessage(JoinNames("hwesW1Z9ZUaZaQ8kjEZ20", GetUserName(User), "AfGqV5iXN0Jw66Kw1xts0"));
					obj = null;
				}
			}
			catch (Exception exception)
			{
				// State -2 marks the machine finished, so a later MoveNext would not resume any
				// await.
				_IgO8D9iCZJBkQVLeXml2g1lNtI1 = -2;
				Builder.SetException(exception);
				return;
			}
			_IgO8D9iCZJBkQVLeXml2g1lNtI1 = -2;
			Builder.SetResult(obj);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		internal static string GetUserName(TwitchUser user)
		{
			return user.Name;
		}

		internal static string JoinNames(string prefix, string name, string suffix)
		{
			return prefix + name + suffix;
		}

		internal static void LogMessage(string message)
		{
			Log.Debug(message);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct UserIndexStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<List<TwitchUser>> Builder;

		public TwitchApiClient Owner;

		public string ChannelName;

		private ApiEnvelope snapshot;

		private List<TwitchUser> mergedUsers;

		private ConfiguredTaskAwaitable<ApiEnvelope>.ConfiguredTaskAwaiter snapshotAwaiter;

		private List<TwitchUser> collectedUsers;

		private IEnumerator<IEnumerable<string>> chunkEnumerator;

		private ConfiguredTaskAwaitable<IEnumerable<TwitchUser>>.ConfiguredTaskAwaiter chunkAwaiter;

		[DebuggerHidden]
		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			TwitchApiClient owner = Owner;
			List<TwitchUser> obj;
			try
			{
				// Set to false when there is nothing to fetch, so control goes straight to
				// returning mergedUsers.
				bool collectUsers = true;
				// State 1 means the machine was suspended inside the group loop, so the envelope
				// step is skipped on resume.
				if (num != 1)
				{
					ConfiguredTaskAwaitable<ApiEnvelope>.ConfiguredTaskAwaiter currentAwaiter;
					if (num != 0)
					{
						currentAwaiter = owner._FsVTnp1HtJAcUKaBq02iPJgaLMI(ChannelName).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
						if (!currentAwaiter.IsCompleted)
						{
							num = (State = 0);
							snapshotAwaiter = currentAwaiter;
							Builder.AwaitUnsafeOnCompleted(ref currentAwaiter, ref this);
							return;
						}
					}
					else
					{
						currentAwaiter = snapshotAwaiter;
						snapshotAwaiter = default(ConfiguredTaskAwaitable<ApiEnvelope>.ConfiguredTaskAwaiter);
						num = (State = -1);
					}
					snapshot = currentAwaiter.GetResult();
					// With a null envelope, mergedUsers is never assigned and the task result is
					// null. With a count of 0, the result is a new empty list.
					if (snapshot == null)
					{
						LogMessage(JoinNames("n1Vv2seYH9KofGSfcOB4d", ChannelName, "kL1g6tpL4B7WWRvsBHA3a"));
						collectUsers = false;
					}
					else
					{
						Log.Debug("rlQWpsjuy2KkasFJWa3JEK", ChannelName, snapshot._uc0OHF8wIEkJIhZGEZt6M11ggQc);
						mergedUsers = new List<TwitchUser>();
						if (snapshot._uc0OHF8wIEkJIhZGEZt6M11ggQc > 0)
						{
							collectedUsers = new List<TwitchUser>();
							// Names from every value list are flattened and deduplicated, so a
							// name listed under two keys is fetched only once.
							IEnumerable<string> names = snapshot._Ux9kqmzI64CKFaXZQybbZdp5qrn.Values.SelectMany((List<string> kvp) => kvp).Distinct();
							chunkEnumerator = BatchHelper._dLgd3zPshXFJcqSDD50BC4fOjPlA(names, 100).GetEnumerator();
						}
						else
						{
							collectUsers = false;
						}
					}
				}
				if (collectUsers)
				{
					try
					{
						while (true)
						{
							ConfiguredTaskAwaitable<IEnumerable<TwitchUser>>.ConfiguredTaskAwaiter currentChunkAwaiter;
							if (num == 1)
							{
								currentChunkAwaiter = chunkAwaiter;
								chunkAwaiter = default(ConfiguredTaskAwaitable<IEnumerable<TwitchUser>>.ConfiguredTaskAwaiter);
								num = (State = -1);
							}
							else
							{
								if (!AdvanceEnumerator(chunkEnumerator))
								{
									break;
								}
								IEnumerable<string> current = chunkEnumerator.Current;
								currentChunkAwaiter = owner._SJXAhxzdjyA4llwdgk6Oc0SvH9r(current).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
								if (!currentChunkAwaiter.IsCompleted)
								{
									num = (State = 1);
									chunkAwaiter = currentChunkAwaiter;
									Builder.AwaitUnsafeOnCompleted(ref currentChunkAwaiter, ref this);
									return;
								}
							}
							IEnumerable<TwitchUser> enumerable = currentChunkAwaiter.GetResult();
							// A null result for a group adds nothing; the loop moves on to the
							// next group.
							if (enumerable != null)
							{
								collectedUsers.AddRange(enumerable);
							}
						}
					}
					finally
					{
						// num is 1 only when returning to wait for a group, and the enumerator
						// must survive that suspension. It is disposed only when the loop ends or
						// throws.
						if (num < 0 && chunkEnumerator != null)
						{
							DisposeResource(chunkEnumerator);
						}
					}
					chunkEnumerator = null;
					// Nulls are dropped and users are keyed by Name. Two distinct users sharing a
					// Name make ToDictionary throw, and the outer catch then faults the task.
					Dictionary<string, TwitchUser> dictionary = collectedUsers.Distinct().Where((TwitchUser x) => x != null).ToDictionary((TwitchUser i) => i.Name, (TwitchUser t) => t);
					Dictionary<string, TwitchUser>.ValueCollection.Enumerator enumerator = dictionary.Values.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							RoleMatchContext context = new RoleMatchContext();
							context._jLEuA3KgrwYeFRRkItcy8llvb53A = enumerator.Current;
							// The first envelope key whose entry the context's predicate accepts
							// decides the role.
							string matchedKey = snapshot._Ux9kqmzI64CKFaXZQybbZdp5qrn.Where(context._OytxMdzdnvjDm0nNwqbKFNPem1d).Select((KeyValuePair<string, List<string>> kvp) => kvp.Key).FirstOrDefault();
							ViewerRole role = ViewerRole.Viewer;
							// The key is lower-cased before it is compared. If no key matched, or
							// the key equals none of the three literals, the user keeps the
							// default Viewer role.
							string roleKey = (matchedKey != null) ? ToLowerKey(matchedKey) : null;
							if (StringEquals(roleKey, "kRGjvHQCOuJBAHahtTlxj"))
							{
								role = ViewerRole.GlobalMod;
							}
							else if (StringEquals(roleKey, "lEeaLPp0fQB4drVZa81Mg"))
							{
								role = ViewerRole.Staff;
							}
							else if (StringEquals(roleKey, "p2Tg5OBRqI6vs6Tv970"))
							{
								role = ViewerRole.Moderator;
							}
							AssignRole(context._jLEuA3KgrwYeFRRkItcy8llvb53A, role);
						}
					}
					finally
					{
						// The same guard as above: the dictionary enumerator is disposed only when
						// the machine is not suspended.
						if (num < 0)
						{
							enumerator.Dispose();
						}
					}
					mergedUsers.AddRange(dictionary.Values);
					collectedUsers = null;
				}
				obj = mergedUsers;
			}
			catch (Exception exception)
			{
				// The envelope and the list are cleared on both exit paths so the finished machine
				// holds no references to them.
				State = -2;
				snapshot = null;
				mergedUsers = null;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			snapshot = null;
			mergedUsers = null;
			Builder.SetResult(obj);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		internal static string JoinNames(string prefix, string name, string suffix)
		{
			return prefix + name + suffix;
		}

		internal static void LogMessage(string message)
		{
			Log.Debug(message);
		}

		internal static bool AdvanceEnumerator(System.Collections.IEnumerator enumerator)
		{
			return enumerator.MoveNext();
		}

		internal static void DisposeResource(IDisposable resource)
		{
			resource.Dispose();
		}

		internal static string ToLowerKey(string key)
		{
			return key.ToLowerInvariant();
		}

		internal static bool StringEquals(string left, string right)
		{
			return left == right;
		}

		/// <summary>
		/// The user object is changed in place, so the users added to mergedUsers carry their new
		/// roles.
		/// </summary>
		internal static void AssignRole(TwitchUser user, ViewerRole role)
		{
			user.Role = role;
		}
	}
}
