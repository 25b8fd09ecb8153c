/*
 * Wraps Twitch API lookups in small async helpers that build a request path from the caller's
 * text, pass it to shared fetch methods of the partial class, and reduce the reply to one value.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

public partial class ApiClient {
    public async Task<int> GetFollowerCount(string key) {
        var path = Module.q<string>(780092080) + key + Module.s<string>(1425908816);
        var response = await GetData<PagedResponse<List<ChannelFollower>>>(path).ConfigureAwait(false);
        // A missing Total gives 0 instead of null, so an absent count reads as zero followers.
        return response.Total ?? 0;
    }
    public async Task<List<ChannelPointsRedemption>> GetRedemptions(string prefix, string middle, string suffix) {
        return await FetchRedemptions(prefix, middle, suffix, Module.r<string>(886889465)).ConfigureAwait(false);
    }
    public async Task<BroadcasterProfile> GetProfile(string suffix) {
        var path = Module.r<string>(1349420365) + suffix;
        return await RequestBroadcasterProfile(path).ConfigureAwait(false);
    }
    public async Task<BroadcasterProfile> GetProfileByName(string tail) {
        var path = Module.p<string>(576362599) + tail;
        return await RequestBroadcasterProfile(path).ConfigureAwait(false);
    }
    public async Task<Chatter> GetUser(string userName) {
        var users = await _GetUsers(new List<string>{userName}).ConfigureAwait(false);
        // A null or empty list gives null, so callers must null-check; otherwise only the first
        // entry is returned.
        return users == null || users.Count == 0 ? null : users[0];
    }
}
