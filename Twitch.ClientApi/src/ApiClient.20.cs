/*
 * Fetches single records through the client's generic GetData and GetList helpers, unwrapping one
 * item from each response or returning null when it doesn't match. The viewer lookups only build a
 * path and reuse the broadcaster profile fetch.
 */
using System.Threading.Tasks;
using Serilog;

public partial class ApiClient {
    public async Task<BroadcasterProfile> GetBroadcasterProfileAsync(string path) {
        var response = await GetData<DataResponse<BroadcasterProfile>>(path).ConfigureAwait(false);

        // Any non-empty result succeeds; only the first item is returned and extras are dropped.
        if(response.Data.Count > 0) {
            return response.Data[0];
        }

        Log.Debug("{queryName} failed, trying to recreate persisted query", path);

        // Null signals no match, so callers must check for it.
        return null;
    }

    public async Task<Viewer> GetViewerByKeyAsync(string key) {
        var path = "" + key;

        return await GetBroadcasterProfileAsync(path).ConfigureAwait(false);
    }

    public async Task<Viewer> GetViewerByNameAsync(string name) {
        var path = "" + name;

        return await GetBroadcasterProfileAsync(path).ConfigureAwait(false);
    }

    public async Task<PageEntry> GetPageEntryAsync(string name) {
        var value = "" + name;

        var response = await GetData<DataResponse<PageEntry>>(value).ConfigureAwait(false);

        // Exactly one item is required here, so zero or several items both give null.
        if(response.Data.Count == 1) {
            return response.Data[0];
        }

        Log.Debug("", value);

        return null;
    }

    public async Task<ChannelFollower> GetChannelFollowerAsync(string prefix, string suffix) {
        var url = "" + prefix + "" + suffix;

        var list = await GetList<ChannelFollower>(url, -1).ConfigureAwait(false);
        // A follower list of zero or more than one entry yields null.
        return list.Count == 1 ? list[0] : null;
    }
}
