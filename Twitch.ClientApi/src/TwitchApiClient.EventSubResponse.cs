/*
 * Fetches JSON from the path held in EventSubPath and deserializes it as an EventSub response.
 */
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    private const string EventSubPath = "EVENTSUB_PATH";

    public async Task<EventSubResponse> GetEventSubResponseAsync()
    {
        return await GetJsonAsync<EventSubResponse>(EventSubPath).ConfigureAwait(false);
    }
}
