/*
 * Async wrappers that pass page saves, existence checks and page checks to pageStore, adding the
 * name from credentials for saves and checks.
 */
using System.Threading.Tasks;

public partial class StoreClient : CacheBase
{
    public async Task<bool> SavePageAsync(string site, string section, string title)
    {
        return await pageStore.SavePageAsync(site, credentials.GetName(), section, title);
    }

    public async Task<bool> PageExistsAsync(string site, string section, string title)
    {
        var page = await pageStore.FetchPageAsync(site, section, 0, title).ConfigureAwait(false);
        // A page counts as existing only when the fetch returns something other than null; the
        // fetched page itself is thrown away.
        return page != null;
    }

    public async Task<bool> CheckPageAsync(string site)
    {
        return await pageStore.CheckPageAsync(site, credentials.GetName()).ConfigureAwait(false);
    }
}
