/*
 * Forwards flag and content requests to Context, fixing the boolean flag and attempt count so most
 * callers pass only a key, and reducing a content fetch to whether anything came back.
 */
using System.Threading.Tasks;

public partial class ShieldModeService : ChatClientBase
{
    #region Methods

    private async Task CheckPendingAsync(string key) {
        await this.Context.FetchFlagAsync(key, false, 0);
    }

    private async Task LoadFlagWithRetryAsync(string key, int attempts) {
        await this.Context.FetchFlagAsync(key, true, attempts);
    }

    private async Task LoadFlagAsync(string key) {
        // Not resuming on the captured context means code after this await may run on a pool
        // thread.
        await this.Context.TestFlagAsync(key, false).ConfigureAwait(false);
    }

    private async Task LoadForcedFlagAsync(string key) {
        await this.Context.TestFlagAsync(key, true).ConfigureAwait(false);
    }

    private async Task<bool> LoadContentAsync(string title, string category, string region, int count, string locale) {
        var result = await this.Context.FetchContentAsync(title, category, region, count, locale).ConfigureAwait(false);
        // Any non-null result counts as success; a null fetch yields false.
        return result != null;
    }

    #endregion
}
