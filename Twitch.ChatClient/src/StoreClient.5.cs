/*
 * Reacts to parsed ViewerProfile records by reading keys from their Attributes dictionary, then
 * raising client events, copying values into fields, or starting asynchronous work. ApplyState
 * routes each profile: it reads a command attribute and passes the same profile to the matching
 * handler. Most event raisers check their handler field for null before building argument objects,
 * so unsubscribed events cost no parsing. ScheduleExpiry shares LastAccess and the pending request
 * list with the expiry work it queues.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

public partial class StoreClient : CacheBase
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RaisePageLoaded(ViewerProfile profile)
	{
		// Only this first key is optional, and a missing key leaves optionalValue null. The next
		// four keys are read with the indexer, so a profile lacking any of them throws
		// KeyNotFoundException before the handler is checked.
		profile.Attributes.TryGetValue(Module.q<string>(-971662308), out var optionalValue);

		string firstValue = profile.Attributes[Module.r<string>(-657014084)];
		string secondValue = profile.Attributes[Module.p<string>(-154367211)];
		int amount = el(profile.Attributes[Module.o<string>(-1253728920)]);
		int exponent = el(profile.Attributes[Module.q<string>(-694704929)]);
		double scaledAmount = amount / eu(10.0, exponent);
		if (this.pageLoadedHandler != null)
		{
			// The boolean flag below is true when any of IsSubscriber, IsModerator or
			// IsRoleResolved is set. A null UserName-source field for the last string is replaced
			// by an empty string.
			var args = new PageLoadedArgs
			{
				_ssvABaBmOAPcjN6Efjd8bnJD2zc = optionalValue,
				UserId = profile.Category,
				UserName = profile.Note,
				DisplayName = profile._A8BPFqWH9HHCCCEcIjab6EfTamn,
				Role = profile.Role,
				_R3nEZG0DwsM8JaLR9c8suAo3EfA = profile.IsSubscriber || profile.IsModerator || profile.IsRoleResolved,
				_mIieXp89Dz1Evq7vwEYRZ7NNafo = profile._N0gCu1G5adBKeREF2P7i2ibjYPEA,
				_4v7eeA52Yn33ybMrUvoHHfpWx6A = secondValue,
				_uQhsCJyd4HGeVjepXInRs887VWs = amount,
				_fHDGao8x8NrLMhkbkIfyimvnrxK = firstValue,
				_b1NQLTpOrpDUaAcHE5EWJAIWk8O = exponent,
				_1G2mJOJWuKoiBekP3exdCWxm1c = scaledAmount,
				_0wNDDqEs0IONjAULtiHa0CTxraD = profile.Badges,
				_abeHZItLwSasO4fvlWsl4xLNVMc = profile.Notices,
				_QM97EJPb3nKEkT3Jll0ZvWX9tVo = profile._uT578ULadNcxBnthoQEO1Mp2leh ?? string.Empty,
				_XnP8EFC4hGwPgcTrNu5NIXAxREe = profile.Level
			};
			this.pageLoadedHandler(this, args);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ApplyState(ViewerProfile profile)
	{
		// A profile without the command key is ignored. Commands are compared in order and the
		// first match wins, so each command reaches at most one handler.
		if (profile.Attributes.ContainsKey(Module.s<string>(934776499)))
		{
			string command = profile.Attributes[Module.s<string>(934776499)];
			if (command == Module.s<string>(1871295292))
			{
				RaiseUserNoticeReceived(profile);
			}
			else if (command == Module.q<string>(1021320680))
			{
				RaiseWhisperReceived(profile);
			}
			else if (command == Module.p<string>(565330611))
			{
				RaisePageLoaded(profile);
			}
			else if (command == Module.r<string>(-385466757))
			{
				ProcessPendingUpdates(profile);
			}
			else if (command == Module.p<string>(1719514952))
			{
				RaiseClearChat(profile);
			}
			else if (command == Module.r<string>(490410166))
			{
				RaiseUserStateChanged(profile);
			}
			else if (command == Module.o<string>(-1752563165))
			{
				_PdrvuL3rb9DkEspgRv8Qwd8zfhS(profile);
			}
			else if (command != Module.p<string>(-2083467541)
				&& command != Module.p<string>(-1364529758)
				&& command != Module.p<string>(1057315414))
			{
				ew(command);
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void TouchEntry(ViewerProfile profile)
	{
		profile.Attributes.TryGetValue(Module.s<string>(934776499), out var value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ParseEntryValues(ViewerProfile profile)
	{
		string first;
		// All four keys are optional, and a missing key leaves its field unchanged. For the two
		// numeric keys, a failed int.TryParse, such as "abc" or "3000000000" (beyond
		// int.MaxValue), also keeps the previous value.
		if (profile.Attributes.TryGetValue(Module.p<string>(-588853730), out first))
		{
			_HscCOZ7eIlgfLBVi6GyD6glWmWr = en(first, Module.o<string>(63218762));
		}
		string second;
		if (profile.Attributes.TryGetValue(Module.o<string>(-666674850), out second))
		{
			_kz20D7UV0xT7VzCvUhOya5R2mCf = en(second, Module.r<string>(857527453));
		}
		string third;
		if (profile.Attributes.TryGetValue(Module.s<string>(77788654), out third))
		{
			int thirdNumber;
			if (int.TryParse(third, out thirdNumber))
			{
				_kH0iFuCumsrxmGr8JHZah2rEARw = thirdNumber;
			}
		}
		string fourth;
		if (profile.Attributes.TryGetValue(Module.p<string>(73345808), out fourth))
		{
			int fourthNumber;
			if (int.TryParse(fourth, out fourthNumber))
			{
				_fv8FJmlwCxcXkW0lPnB0K19EzZ = fourthNumber;
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void BeginRefresh(ViewerProfile profile)
	{
		// The flag is set first, so it is already true when the following call runs.
		_bESqwVCdjVlTifYrVnyHxyYwNCB = true;
		ey(CacheBase._9gBskvcDnQH2yrukNKHSFKkATaI, ex(Module.o<string>(1786758362), logContext, Module.r<string>(-2007023260)));
	}

	[AsyncStateMachine(typeof(StoreClient.LoadStateMachine))]
	private void StartLoadAsync(ViewerProfile profile)
	{
		// State -1 marks the machine as not started, and Start runs it synchronously up to its
		// first await. Unlike DispatchAsync and ExecuteAsync, this method stores neither the
		// instance nor the profile in the machine.
		StoreClient.LoadStateMachine stateMachine = default(StoreClient.LoadStateMachine);
		// An AsyncVoidMethodBuilder returns no Task, so callers cannot await this work or observe
		// its completion.
		stateMachine.Builder = AsyncVoidMethodBuilder.Create();
		stateMachine.State = -1;
		stateMachine.Builder.Start<StoreClient.LoadStateMachine>(ref stateMachine);
	}

	[AsyncStateMachine(typeof(StoreClient.DispatchStateMachine))]
	private void DispatchAsync(ViewerProfile profile)
	{
		StoreClient.DispatchStateMachine stateMachine = default(StoreClient.DispatchStateMachine);
		stateMachine.Builder = AsyncVoidMethodBuilder.Create();
		stateMachine.Importer = this;
		stateMachine.Options = profile;
		stateMachine.State = -1;
		stateMachine.Builder.Start<StoreClient.DispatchStateMachine>(ref stateMachine);
	}

	private DateTime LastAccess
	{
		get
		{
			return this.lastAccessStamp;
		}
		set
		{
			this.lastAccessStamp = value;
		}
	}

	/// <summary>
	/// The wait is measured in milliseconds and starts at 50. For example, a call 20 ms after the
	/// previous one gives Counter 30, so queued requests are still handled about 50 ms after the
	/// earlier call. A gap of 50 ms or more keeps the full 50. Each call gets a fresh ExpiryState
	/// and a new cancellation value.
	/// </summary>
	private void ScheduleExpiry(UserChannelEventArgs args)
	{
		StoreClient.ExpiryState expiryState = new StoreClient.ExpiryState();
		expiryState.Host = this;
		this.er(cancellation);
		cancellation = this.dw();
		expiryState.Counter = 50;
		DateTime utcNow = DateTime.UtcNow;
		TimeSpan elapsed = utcNow.Subtract(this.LastAccess);
		if (elapsed.TotalMilliseconds < (double)expiryState.Counter)
		{
			expiryState.Counter -= (int)elapsed.TotalMilliseconds;
		}
		// The request is queued before StartAsync is handed off, so the started work can already
		// see it.
		pendingRequests.Add(args);
		es(new Func<Task>(expiryState.StartAsync));
		// LastAccess is updated last, so the elapsed-time check above compares against the
		// previous call.
		this.LastAccess = utcNow;
	}

	[AsyncStateMachine(typeof(StoreClient.ExecuteStateMachine))]
	private void ExecuteAsync(ViewerProfile profile)
	{
		StoreClient.ExecuteStateMachine stateMachine = default(StoreClient.ExecuteStateMachine);
		stateMachine.Builder = AsyncVoidMethodBuilder.Create();
		stateMachine.Owner = this;
		stateMachine.Options = profile;
		stateMachine.State = -1;
		stateMachine.Builder.Start<StoreClient.ExecuteStateMachine>(ref stateMachine);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void CopyEntries(ViewerProfile profile)
	{
		// When the ez check is false, one key is removed from the caller's own profile. The
		// remaining pairs are then written into macros, and each one overwrites any existing entry
		// with the same key.
		if (!ez(profile.Category, eb(this.credentials)))
		{
			profile.Attributes.Remove(Module.p<string>(2059944422));
			foreach (KeyValuePair<string, string> keyValuePair in profile.Attributes)
			{
				this.macros[keyValuePair.Key] = keyValuePair.Value;
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RaiseEvents(ViewerProfile profile)
	{
		// With the first key present, a second key decides between entryChangedHandler, which
		// receives a parsed duration, and settingUpdatedHandler. Without the first key,
		// stateRefreshedHandler gets EventArgs.Empty. A branch raises nothing when its handler is
		// null.
		if (profile.Attributes.ContainsKey(Module.r<string>(1316497153)))
		{
			string userId = profile.Attributes[Module.p<string>(-361900750)];
			if (profile.Attributes.ContainsKey(Module.o<string>(-56786973)))
			{
				if (this.entryChangedHandler != null)
				{
					int duration = el(profile.Attributes[Module.r<string>(-1922898306)]);
					string userName = profile._uT578ULadNcxBnthoQEO1Mp2leh;
					var payload = new DurationPayload
					{
						UserId = userId,
						UserName = userName,
						Duration = duration
					};
					this.entryChangedHandler(this, payload);
				}
			}
			else if (this.settingUpdatedHandler != null)
			{
				string text = profile._uT578ULadNcxBnthoQEO1Mp2leh;
				var settingArgs = new SettingUpdatedArgs
				{
					UserId = userId,
					UserName = text
				};
				this.settingUpdatedHandler(this, settingArgs);
			}
		}
		else if (this.stateRefreshedHandler != null)
		{
			this.stateRefreshedHandler(this, EventArgs.Empty);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RaiseMessageDeleted(ViewerProfile profile)
	{
		if (this.requestIssuedHandler != null)
		{
			string targetMessageId;
			// The event fires only when a handler is subscribed and the target id is present. The
			// user-name key is then read with the indexer, so it must also exist.
			if (profile.Attributes.TryGetValue(Module.r<string>(-595779142), out targetMessageId))
			{
				string userName = profile.Attributes[Module.o<string>(-1128793584)];
				var deletedArgs = new _J75Dww7L8mnm2koigCOJN2B7EAZ
				{
					UserName = userName,
					TargetMessageId = targetMessageId,
					Message = profile._uT578ULadNcxBnthoQEO1Mp2leh
				};
				this.requestIssuedHandler(this, deletedArgs);
			}
		}
	}
}
