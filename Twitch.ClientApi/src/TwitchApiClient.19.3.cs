/*
 * Each method builds a request URL by placing Prefix between constant segments read from Module,
 * awaits a shared fetch helper with ConfigureAwait(false), and reduces what comes back. The two
 * wrapper-based lookups and the stream lookup return a single item, or null when the returned list
 * is empty. The moderator lookup instead copies every returned record into a new TwitchUser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _PhPdlT8MRzTdflgY5AOq2WCL6xH4;
using _5C5G7IUwXhui8LAAInGUF0BRQ6K;
using _eXrVYp1yHwA29bZMhlf7CeIstRH;
using _GUCe5PKdjizba8BLwiUjL6w7fy7;
using _js1BNHljrQfeei7kxZVHaDfyAcl;
using _PFcwhLQd6tXOvwrkj3jlbr7iswI;
using _QgEoNSRMmEFp9EgONhvOxcfQUiy;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<_wtJxjhp66Thk39ncurstsk8hi9c> GetLastVodAsync(string Prefix)
    {
        string url = Module.o<string>(2047815401) + Prefix + Module.q<string>(-178856714);
        var response = await _XhJGHffCNs2ykCrdBaN69tlNqck<_LcOT9WOAhnITlLccoXbS5yGjoVQ<List<_wtJxjhp66Thk39ncurstsk8hi9c>>>(url).ConfigureAwait(false);
        // FirstOrDefault gives null when the wrapped list holds no items, so callers must handle a
        // null result.
        return response._cADH9gJNs94q0sHjPa2ELc6vtWA.FirstOrDefault();
    }

    public async Task<ChannelRecord> GetChannelAsync(string Prefix)
    {
        string url = Module.r<string>(1200180882) + Prefix + Module.r<string>(1009995049);
        var response = await _XhJGHffCNs2ykCrdBaN69tlNqck<_LcOT9WOAhnITlLccoXbS5yGjoVQ<List<ChannelRecord>>>(url).ConfigureAwait(false);
        return response._cADH9gJNs94q0sHjPa2ELc6vtWA.FirstOrDefault();
    }

    public async Task<StreamData> GetStreamDataAsync(string Prefix)
    {
        string url = Module.r<string>(-2127513375) + Prefix;
        var streams = await _xMraZ3jfu62psC8uCF8U3yFEj0AA<StreamData>(url, -1).ConfigureAwait(false);
        // An empty list maps to null, which avoids an out-of-range exception on index 0.
        return streams.Count == 0 ? null : streams[0];
    }

    public async Task<IEnumerable<TwitchUser>> GetModeratorsAsync(string Prefix)
    {
        string url = Module.s<string>(-1282633834) + Prefix + Module.r<string>(501284898);
        var records = await _xMraZ3jfu62psC8uCF8U3yFEj0AA<UserRecord>(url, -1).ConfigureAwait(false);
        var users = new List<Twitch.Common.Models.TwitchUser>();
        foreach (var record in records)
        {
            // Role is set to MOD for every record, whatever the response contains.
            TwitchUser user = new TwitchUser
            {
                Id = record.Id,
                Name = record._cnbdhskCfMS1wvm6FThLGttKoef,
                Display = record.Display,
                Role = ViewerRole.MOD
            };
            users.Add(user);
        }

        return users;
    }
}
