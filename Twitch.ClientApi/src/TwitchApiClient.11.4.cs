/*
 * Wraps the class's request helpers in typed calls. One fetches expiring users and turns them into
 * a dictionary keyed by id, one sends to a URL built from a version, a suffix and the current UTC
 * time, and one fetches moderation notes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

// ReSharper disable InconsistentNaming

public partial class TwitchApiClient
{
    private async Task<T> GetValueAsync<T>(string Key)
    {
        return await RequestAsync<T>(Key, Module.q<string>(1541159302), null, Module.q<string>(1806421840))
            .ConfigureAwait(false);
    }

    public async Task<Dictionary<string, Record>> GetGainFollowedGamesAsync(string Label)
    {
        List<ExpiringUser> users =
            await GetListAsync<ExpiringUser>(
                Module.s<string>(-220388154) + Label +
                Module.r<string>(1225733486), -1).ConfigureAwait(false);

        Dictionary<string, Record> records = new Dictionary<string, Record>();

        foreach (ExpiringUser user in users)
        {
            var record = new Record();
            record.Id = user.Id;
            // A null or empty ExpiresAt marks the record permanent and leaves ExpiresOn at its
            // default. Otherwise Convert.ToDateTime parses the text and throws FormatException if
            // it cannot.
            record.IsPermanent =
                string.IsNullOrEmpty(user.ExpiresAt);
            if (!record.IsPermanent)
                record.ExpiresOn =
                    System.Convert.ToDateTime(user.ExpiresAt);

            // On a duplicate id the first record is kept and later ones are skipped, since
            // Dictionary.Add would throw on the repeated key.
            if (records.ContainsKey(record.Id))
                continue;

            records.Add(record.Id, record);
        }

        return records;
    }

    public async Task<AnalyticsPage> ToggleGameNotifyAsync(int Version, string Suffix)
    {
        // The UTC time is formatted first so it can fill the third slot of the URL template, after
        // Version and Suffix.
        string stamp = string.Format(Module.p<string>(-1187948729), DateTime.UtcNow);

        string url = string.Format(
            Module.o<string>(-1798212888), Version, Suffix, stamp);

        return await SendAsync<AnalyticsPage>(url)
            .ConfigureAwait(false);
    }

    public async Task<List<ModerationNote>> GetModerationNotesAsync(string Prefix)
    {
        // Prefix is placed into the URL twice, once between each pair of strings.
        List<ModerationNote> notes = await GetListAsync<ModerationNote>(
                Module.r<string>(-1410111315) + Prefix +
                Module.p<string>(-329172741) + Prefix, -1)
            .ConfigureAwait(false);
        return notes;
    }
}
