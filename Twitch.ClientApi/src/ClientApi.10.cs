/*
 * Wraps the class's fetch helpers in small lookups: each method builds a URL or argument from
 * fixed strings and caller input, awaits a helper without resuming on the caller's context, and
 * reshapes the reply into a flag or a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class ClientApi
{
    public async Task<bool> ItemExistsAsync(string key, int itemId)
    {
        List<string> names = await this.GetNamesAsync(key, new List<int>
        {
            itemId
        }).ConfigureAwait(false);
        // True only when exactly one name comes back, so both zero matches and several matches
        // give false.
        return names.Count == 1;
    }

    public async Task<List<string>> GetDistinctNamesAsync(IEnumerable<int> ids, string prefix = null)
    {
        // Leading '&' characters are trimmed so the joined id list does not begin with one.
        string idList = string.Join<int>(Module.o<string>(1511484285), ids).TrimStart(new char[]
        {
            '&'
        });
        string url = Module.p<string>(631638132) + prefix + Module.o<string>(-2098699859) + idList;
        List<UserInfo> users = await this.FetchListAsync<UserInfo>(url, -1).ConfigureAwait(false);
        // Users sharing a name yield that name once.
        return users.Select(user => user.Name).Distinct<string>().ToList<string>();
    }

    public async Task<List<ChannelEntry>> FetchByPathAsync(string path)
    {
        string url = Module.s<string>(-501282285) + path;
        Envelope<ChannelEntry> envelope = await this.FetchAsync<Envelope<ChannelEntry>>(url).ConfigureAwait(false);
        List<ChannelEntry> entries = new List<ChannelEntry>();
        // A null or empty Data gives back the fresh empty list rather than null.
        if (envelope.Data != null)
        {
            if (envelope.Data.Count > 0)
            {
                entries = envelope.Data;
            }
        }
        return entries;
    }

    public async Task<List<ChangeRecord>> FetchChangeRecordsAsync(string baseUrl, string endpoint, string query)
    {
        List<ChangeRecord> records = await this.QueryChangeRecordsAsync(baseUrl, endpoint, query, Module.o<string>(867654190)).ConfigureAwait(false);
        return records;
    }
}
