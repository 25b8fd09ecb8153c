/*
 * Each method builds a query URL by joining fixed text with the caller's values and hands it to
 * FetchListAsync, which returns a list. GetUserStream and LoadSingleRecord then reduce that list
 * to a single item or null.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class TwitchHelix
{
	public async Task<List<ChangeRecord>> GetUserData(string part1, string part2, string part3, string part4)
	{
		// The arguments are placed between the parameter names exactly as given, so each value
		// shapes the query string directly.
		var url = string.Concat(new[] { "https://api.twitch.tv/helix/users?",
									 "client_id=", part1, "&",
									 "login=", part2, "&",
									 "id=", part3, "&",
									 "name=", part4, "&",
									 "force_verify=", "true" });
		return await FetchListAsync<ChangeRecord>(url, -1).ConfigureAwait(false);
	}

	public async Task<List<ItemList>> GetUserFollowers(string prefix, string userId)
	{
		string url = string.Concat(new[] { "https://api.twitch.tv/helix/users/follows?",
											 "client_id=", prefix, "&",
											 "to_id=", userId });
		return await FetchListAsync<ItemList>(url, -1).ConfigureAwait(false);
	}

	public async Task<ItemList?> GetUserStream(string Key, string Name)
	{
		string url = string.Concat(new[] { "https://api.twitch.tv/helix/users?",
											 "client_id=", Key, "&",
											 "force_verify=", "true", "&",
											 "name=", Name });
		var items = await FetchListAsync<ItemList>(url, -1).ConfigureAwait(false);
		// An empty list gives null; otherwise the first item is returned and any others are
		// dropped.
		if (items.Count > 0)
		{
			return items[0];
		}
		return null;
	}

	public async Task<ChangeRecord?> LoadSingleRecord(string firstPart, string secondPart, string thirdPart)
	{
		// The fixed URL pieces come from Module calls and alternate with the three arguments.
		string url = string.Concat(new[] { Module.q<string>(156996540), firstPart,
											 Module.s<string>(16129754), secondPart,
											 Module.s<string>(-1826422301), thirdPart });
		var records = await FetchListAsync<ChangeRecord>(url, -1).ConfigureAwait(false);
		// Exactly one record is required, so zero records and two or more both yield null.
		if (records.Count == 1)
		{
			return records[0];
		}
		return null;
	}
}
