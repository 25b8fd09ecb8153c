/*
 * Builds request paths from a fixed prefix plus a caller-supplied name, fetches them through
 * Client_Generic_Get, and unwraps the first entry of the response's data list, returning null when
 * no usable entry comes back.
 */
using System.Threading.Tasks;
using Serilog;

public partial class PageLoader
{
    private async Task<UserInfo> Client_Generic_Helix_Get(string url)
    {
        Log.Debug("Client_Generic_Helix_Get -> {url}", url);

        var result = await Client_Generic_Get<ApiResponse3<UserInfo>>(url).ConfigureAwait(false);
        // An empty data list yields null instead of an indexing exception; any entries after the
        // first are ignored.
        if (result.data.Count <= 0)
            return null;

        return result.data[0];
    }

    public async Task<Viewer> LoadPathAsync(string fileName)
    {
        var url = "viewer-path/" + fileName;
        return await Client_Generic_Helix_Get(url).ConfigureAwait(false);
    }

    public async Task<Viewer> LoadFileAsync(string fileName)
    {
        var url = "viewer-file/" + fileName;
        return await Client_Generic_Helix_Get(url).ConfigureAwait(false);
    }

    public async Task<PageContent> LoadPageAsync(string pageName)
    {
        var url = "page/" + pageName;
        var result = await Client_Generic_Get<ApiResponse3<PageContent>>(url).ConfigureAwait(false);
        // Unlike the helper above, two or more entries also give null, so a page name must match
        // exactly one entry.
        if (result.data.Count != 1)
        {
            Log.Debug("LoadPageAsync -> {url}", url);
            return null;
        }

        return result.data[0];
    }
}
