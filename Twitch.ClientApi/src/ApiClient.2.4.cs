/*
 * Builds request paths from strings returned by Module lookups and the caller's arguments, then
 * fetches data through the client's GetListAsync, GetAsync or QueryChangesAsync helpers; ban
 * entries are reshaped into a dictionary keyed by user id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class ApiClient
{
	public async Task<Dictionary<string, BanRecord>> GetBannedUsersAsync(string key)
	{
		string text = Module.p<string>(-1433189008);
		text = text + key + Module.q<string>(-1914094646);
		List<UserExpiryInfo> entries = await this.GetListAsync<UserExpiryInfo>(text, -1).ConfigureAwait(false);
		Dictionary<string, BanRecord> result = new Dictionary<string, BanRecord>();
		foreach (UserExpiryInfo entry in entries)
		{
			BanRecord record = new BanRecord();
			record.UserId = entry.UserId;
			// An empty or null expiry means a permanent ban, so ExpiresAt becomes
			// DateTime.MinValue and Banned is true; otherwise the text is parsed and Banned is
			// false.
			record.ExpiresAt = string.IsNullOrEmpty(entry.ExpiresAt) ? DateTime.MinValue : System.Convert.ToDateTime(entry.ExpiresAt);
			record.Banned = string.IsNullOrEmpty(entry.ExpiresAt);
			// When a user id repeats, the first entry is kept, so Add never throws on duplicates.
			if (result.ContainsKey(record.UserId))
			{
				continue;
			}
			result.Add(record.UserId, record);
		}
		return result;
	}

	public async Task<DataPageResponse> GetPageAsync(int index, string name)
	{
		string timestamp = Module.r<string>(1788484590);
		// The current UTC time fills this template, and the result becomes the URL's third format
		// argument.
		timestamp = string.Format(timestamp, DateTime.UtcNow);
		string url = Module.r<string>(-968830069);
		url = string.Format(url, index, name, timestamp);
		DataPageResponse page = await this.GetAsync<DataPageResponse>(url).ConfigureAwait(false);
		return page;
	}

	public async Task<List<ModeratorMessage>> GetModeratorMessagesAsync(string category)
	{
		string text = Module.p<string>(-457787059);
		text = text + category + Module.s<string>(1947030316) + category;
		List<ModeratorMessage> messages = await this.GetListAsync<ModeratorMessage>(text, -1).ConfigureAwait(false);
		return messages;
	}

	public async Task<List<ChangeRecord>> GetChangesAsync(string scope, int count, string locale, string tenant)
	{
		// Tenant is passed before locale here, the reverse of this method's parameter order.
		List<ChangeRecord> changes = await this.QueryChangesAsync(scope, tenant, locale, Module.p<string>(431511489)).ConfigureAwait(false);
		return changes;
	}
}
