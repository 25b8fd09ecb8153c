using System.Threading.Tasks;
using Twitch.ClientApi.Models;
using Twitch.Common.Models;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
    #region Helpers
    /// <summary>
    /// Sends the assembled path through SendMessage and returns its success flag; the prefix
    /// appears twice in the path, so callers pass it once.
    /// </summary>
    private async Task<bool> GetSessionInfo(string prefix, string suffix)
    {
        var url = Module.r<string>(-357282397) + prefix + Module.q<string>(150848177) + prefix + Module.p<string>(-307569469) + suffix;

        return await SendMessage(url).ConfigureAwait(false);
    }

    private async Task<bool> RaidMessage(string endpoint, JObject payload)
    {
        // The endpoint is inserted twice, between fixed path pieces, so one name fills both slots.
        var relativeUrl = Module.q<string>(-436361442) + endpoint + Module.s<string>(-392705373) + endpoint;

        return await SendMessage<bool>(relativeUrl, payload).ConfigureAwait(false);
    }

    private async Task<bool> FormatRequestAsync(string firstValue, string secondValue, string thirdValue, int firstNumber, int secondNumber)
    {
        // The format string takes five arguments in order: three strings, then two integers; a
        // format with more placeholders throws FormatException.
        var relativeUrl = string.Format(Module.o<string>(937571707), firstValue, secondValue, thirdValue, firstNumber, secondNumber);

        return await SendJsonAsync<bool>(relativeUrl, null).ConfigureAwait(false);
    }
    #endregion

    #region Raids
    /// <summary>
    /// Initiates a raid to target channel
    /// </summary>
    /// <param name="login">Username whose user ID is sent with the raid request</param>
    /// <param name="targetLogin">Channel to raid to</param>
    /// <returns>A raid response, or null if the user was not found</returns>
    public async Task<RaidResponse> StartRaidAsync(string login, string targetLogin)
    {
        var ownerClaim = await GetUserClaimFromNameAsync(login).ConfigureAwait(false);

        // An unknown login yields null rather than an exception, so callers must check the result.
        if (ownerClaim == null)
        {
            return null;
        }

        return await StartRaidByUserIdAsync(targetLogin, ownerClaim.Id.ToString()).ConfigureAwait(false);
    }
    #endregion
}
