/*
 * Builds request URLs from stored fragments and caller values, then fetches either one response
 * through SendRequest or a paged list through GetPagedList. BuildEntryMap also turns each fetched
 * token into an EmoteSet keyed by Id.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    private async Task<T> RequestText<T>(string name)
    {
        return await SendRequest<T>(name, Module.q<string>(-2029159338), null, Module.s<string>(-1767532538)).ConfigureAwait(false);
    }

    private async Task<Dictionary<string, EmoteSet>> BuildEntryMap(string key)
    {
		string url = Module.o<string>(-1008289608) + key + Module.q<string>(1064739849);
		var tokens = await GetPagedList<UserAccessToken>(url, -1).ConfigureAwait(false);
		Dictionary<string, EmoteSet> map = new Dictionary<string, EmoteSet>();
		foreach (UserAccessToken token in tokens)
		{
			EmoteSet entry = new EmoteSet();
			entry.Id = token.Id;
			// A null or empty ExpiresAt means never expiring, so parsing happens only otherwise;
			// Convert.ToDateTime throws on unparseable text.
			entry.NeverExpires = string.IsNullOrEmpty(token.ExpiresAt);
			if (!entry.NeverExpires)
			{
				entry.ExpiresAt = Convert.ToDateTime(token.ExpiresAt);
			}
			// For a duplicate Id, the first token wins, and later ones are skipped instead of
			// making Add throw.
			if (!map.ContainsKey(entry.Id))
			{
				map.Add(entry.Id, entry);
			}
		}
		return map;
    }

    private async Task<ApiResponse> FetchStamped(int version, string prefix)
    {
		// UtcNow is read on each call, so every URL carries a fresh timestamp.
		string timestamp = string.Format(Module.r<string>(-77444538), System.DateTime.UtcNow);
		string url = string.Format(Module.r<string>(-69272601), version, prefix, timestamp);
		var response = await RequestText<ApiResponse>(url).ConfigureAwait(false);
		return response;
    }

    private async Task<List<ModeratorComment>> FetchNotes(string name)
    {
		// The name appears twice in the URL.
		string url = Module.s<string>(-256142781) + name + Module.o<string>(-870934003) + name;
		var notes = await GetPagedList<ModeratorComment>(url, -1).ConfigureAwait(false);
		return notes;
	}
}
