/*
 * Four async PageLoader methods build request URLs from Module lookup values and caller arguments,
 * then await shared fetch helpers with ConfigureAwait(false). One method reshapes a fetched record
 * list into a dictionary keyed by user id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class PageLoader
{
    public async Task<T> GetValueAsync<T>(string url)
    {
        T result = await SendRequestAsync<T>(url, Module.LookupSeparator<string>(919390859), null, Module.LookupValue<string>(-1743455256)).ConfigureAwait(false);
        return result;
    }

    public async Task<Dictionary<string, UserExpiryInfo>> GetUserExpiriesAsync(
      string segment)
    {
        string url = Module.LookupUrl<string>(-918939366) + segment + Module.LookupUrl<string>(-652171196);
        // The -1 argument is passed through to FetchListAsync unchanged.
        List<ExpiringUserRecord> records = await FetchListAsync<ExpiringUserRecord>(url, -1).ConfigureAwait(false);
        Dictionary<string, UserExpiryInfo> entries = new Dictionary<string, UserExpiryInfo>();
        foreach (ExpiringUserRecord record in records)
        {
            UserExpiryInfo info = new UserExpiryInfo();
            info.UserId = record.UserId;
            // A null or empty ExpiresAt marks the entry permanent and leaves ExpiresAt at its
            // default, while other text goes to Convert.ToDateTime, which throws FormatException
            // if it cannot parse it.
            info.IsPermanent = string.IsNullOrEmpty(record.ExpiresAt);
            if (!info.IsPermanent)
                info.ExpiresAt = Convert.ToDateTime(record.ExpiresAt);
            // When a user id repeats, the first record is kept and later ones are skipped rather
            // than throwing.
            if (!entries.ContainsKey(info.UserId))
                entries.Add(info.UserId, info);
        }
        return entries;
    }

    public async Task<LeaderboardResponse> GetLeaderboardAsync(
      string name,
      int index,
      string key)
    {
        // The current UTC time is formatted into the URL, so repeated calls produce differing
        // URLs.
        string timestamp = string.Format(Module.LookupUrl<string>(251370376), (object)DateTime.UtcNow);
        string url = string.Format(Module.LookupPrefix<string>(1047546911), (object)index, key, timestamp);
        LeaderboardResponse response = await FetchAsync<LeaderboardResponse>(url).ConfigureAwait(false);
        return response;
    }

    public async Task<List<ModeratorNote>> GetModeratorNotesAsync(
      string id)
    {
        // The id is inserted twice, between separate looked-up URL pieces.
        string url = Module.LookupBase<string>(2106799462) + id + Module.LookupUrl<string>(-862332444) + id;
        List<ModeratorNote> notes = await FetchListAsync<ModeratorNote>(url, -1).ConfigureAwait(false);
        return notes;
    }
}
