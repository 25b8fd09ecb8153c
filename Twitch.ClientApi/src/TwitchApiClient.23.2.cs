/*
 * Turns results from the client's lower-level request helpers into simpler values: a logged user
 * batch, users looked up by login, a shield-mode flag, and a typed JSON response. Every helper
 * call uses ConfigureAwait(false), so the code after it does not return to the caller's context.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
	private async Task<List<TwitchUser>> GetUserBatchAsync(TwitchUser currentUser)
	{
		List<TwitchUser> users = await FetchUsersAsync(currentUser).ConfigureAwait(false);
		// A null fetch result is passed on as null rather than an empty list, so callers must
		// check for null.
		if (users == null)
		{
			Log.Debug(Module.o<string>(623459010) + currentUser.Name + Module.p<string>(80634076));
			return null;
		}
		Log.Debug(Module.q<string>(2080311515), currentUser.Name, users.Count);
		return users;
	}

	public async Task<IEnumerable<TwitchUser>> GetUsersAsync(string login)
	{
		List<IdentifiedRecord> records = await GetListAsync<IdentifiedRecord>(Module.s<string>(1649711057) + login + Module.r<string>(1973024112), -1).ConfigureAwait(false);
		List<TwitchUser> users = new List<TwitchUser>();
		foreach (IdentifiedRecord record in records)
		{
			// Every looked-up user is given the global viewer role, whatever the record holds.
			TwitchUser user = new TwitchUser
			{
				Id = record.Id,
				Name = record.Login,
				Display = record.Display,
				Role = ViewerRole.GLOBAL
			};
			users.Add(user);
		}
		return users;
	}

	private async Task<bool> IsShieldModeActiveAsync(string channelId, string query)
	{
		ShieldModeStatus status = await GetShieldModeStatusAsync(channelId, query).ConfigureAwait(false);
		// A missing status counts as shield mode being off.
		if (status != null)
		{
			return status.IsActive;
		}
		return false;
	}

	private async Task<T> SendJsonRequestAsync<T>(string channelName, JObject payload)
	{
		return await SendRequestAsync<T>(channelName, Module.q<string>(-1910346389), payload, Module.o<string>(-423573854)).ConfigureAwait(false);
	}
}
