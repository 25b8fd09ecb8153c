/*
 * Each method builds a request string from its arguments, passes it with -1 to FetchItemsAsync,
 * and reshapes the fetched list. Results come back as one status, the raw poll list, distinct
 * entry names, or distinct users chosen through DelegateCache delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient {
	public async global::System.Threading.Tasks.Task<global::Twitch.Common.Models.Api.ShieldModeStatus> GetShieldModeStatusAsync ( string queryName, string queryKey ) {
		string url = "" + queryName + "" + queryKey;
		List<ShieldModeStatus> items = await FetchItemsAsync<ShieldModeStatus> ( url, -1 ).ConfigureAwait ( false );
		// Zero or several results both yield null rather than picking one, so callers must handle
		// null.
		if ( items.Count != 1 ) {
			return null;
		}
		return items[0];
	}

	public async global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<PollSummary>> GetPollSummariesAsync ( string key ) {
		string url = "" + key;
		List<PollSummary> items = await FetchItemsAsync<PollSummary> ( url, -1 ).ConfigureAwait ( false );
		return items;
	}

	public async global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<string>> GetDistinctNamesAsync ( string query ) {
		string url = "" + query + "";
		List<ChannelEntry> entries = await FetchItemsAsync<ChannelEntry> ( url, -1 ).ConfigureAwait ( false );
		// Distinct runs after projection, so two entries sharing a name give one string.
		return entries.Select<ChannelEntry, string> ( DelegateCache.Instance.GetEntryName ).Distinct ().ToList ();
	}

	public async global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::Twitch.Common.Models.TwitchUser>> GetTwitchUsersAsync ( string name ) {
		string url = "" + name + "";
		List<ChannelEntry> entries = await FetchItemsAsync<ChannelEntry> ( url, -1 ).ConfigureAwait ( false );
		// Entries failing HasUser are dropped before conversion; Distinct then merges users only
		// as far as TwitchUser's own equality allows.
		return entries
			.Where<ChannelEntry> ( DelegateCache.Instance.HasUser )
			.Select<ChannelEntry, TwitchUser> ( DelegateCache.Instance.ToTwitchUser )
			.Distinct ()
			.ToList ();
	}
}
