using System.Threading.Tasks;

public partial class TwitchApiClient
{
    /// <summary>
    /// Raids the target channel.
    /// </summary>
    /// <param name="channelId">The channel id.</param>
    /// <param name="suffix">The target channel id.</param>
    /// <returns><c>true</c> on raid start.</returns>
    public async Task<bool> Raid(string channelId, string suffix)
    {
        // Form the request url.
        var url = Module.o<string>(-94255560) + channelId + Module.r<string>(-1616384557) + suffix;

        // Send the request and return the result.
        return await this.Post(url).ConfigureAwait(false);
    }
}
