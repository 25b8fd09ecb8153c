/*
 * Forwards flag checks, charity data and shield-mode status requests to Credentials, passing the
 * current User's Id where a user is needed.
 */
using System.Threading.Tasks;

public partial class ShieldModeService : TwitchServiceBase {
    public async Task DisconnectAsync(string flagName)
    {
        await this.Credentials.CheckFlagAsync(flagName, true).ConfigureAwait(false);
    }

    public async global::System.Threading.Tasks.Task CheckFlagWithLimitAsync(string flagName)
    {
        await this.Credentials.CheckFlagWithLimitAsync(flagName, false, 0);
    }

    public async Task CheckFlagWithCountAsync(string flagName, int limit)
    {
        // Same call as CheckFlagWithLimitAsync, but with true and the caller's limit instead of
        // false and 0.
        await this.Credentials.CheckFlagWithLimitAsync(flagName, true, limit);
    }

    private async Task<global::Twitch.Common.Models.Api.CharityData> GetCharityAsync()
    {
		// When not connected, null is returned without querying Credentials, so callers must
		// handle null.
		if (!this.IsConnected)
		{
			return null;
		}
		global::Twitch.Common.Models.Api.CharityData result = await this.Credentials.FetchCharityAsync(this.User.Id).ConfigureAwait(continueOnCapturedContext: false);
		return result;
    }

    public async Task<global::Twitch.Common.Models.Api.ShieldModeStatus> GetShieldModeStatusAsync(string key)
    {
        // Unlike GetCharityAsync, no IsConnected check guards this fetch.
        return await this.Credentials.FetchShieldStatusAsync(key, this.User.Id);
    }
}
