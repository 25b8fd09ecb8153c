/*
 * Wraps chat-settings updates and raid starts for callers that need a simple outcome. The three
 * boolean methods each fill positional slots of UpdateChatSettingsAsync, leave the rest null, and
 * return true when it gives back a non-null result. BeginRaidAsync posts to a channel raid
 * endpoint and turns two HTTP error codes into a RaidResponse carrying the message.
 */
using System.Net;
using System.Threading.Tasks;
using Serilog;
using Twitch.ClientApi.Models;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{
    public async Task<bool> UpdateModeAsync(string key, bool enabled, int attempts)
    {
        // Fills the first two settings slots from enabled and attempts; every other slot stays
        // null.
        return (await UpdateChatSettingsAsync(
            key,
            enabled,
            attempts,
            null,
            null,
            null,
            null,
            null,
            null,
            null
        ).ConfigureAwait(false)) != null;
    }

    public async Task<bool> StoreAsync(string key, bool enabled)
    {
        // Only the ninth slot is set here, and only the tenth in RemoveAsync below.
        return (await UpdateChatSettingsAsync(
            key,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            enabled,
            null
        ).ConfigureAwait(false)) != null;
    }

    public async Task<bool> RemoveAsync(string key, bool enabled)
    {
        return (await UpdateChatSettingsAsync(
            key,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            enabled
        ).ConfigureAwait(false)) != null;
    }

    public async Task<RaidResponse> BeginRaidAsync(
        string firstPart,
        string secondPart
    )
    {
        // With firstPart "123" and secondPart "abc" this yields
        // "channels/123/raid?user_login=abc".
        var endpoint = "channels/"
            + firstPart
            + "/raid?user_login="
            + secondPart;
        RaidResponse result = null;
        try
        {
            var response = await PostAsync<ApiResponse<RaidResponse>>(endpoint)
                .ConfigureAwait(false);

            result = response.Data[0];
            result.Success = true;
        }
        catch (TwitchApiError e)
        {
            // Only BadRequest and Conflict produce a response with Error set; any other status
            // leaves result null, and other exception types propagate.
            switch (e.ErrorCode)
            {
                case HttpStatusCode.BadRequest:
                    Log.Error("Bad request: " + secondPart + ", " + e.Message + ".");
                    result = new RaidResponse();
                    result.Error = e.Message;
                    break;
                case HttpStatusCode.Conflict:
                    Log.Error("Conflict");
                    result = new RaidResponse();
                    result.Error = e.Message;
                    break;
            }
        }
        return result;
    }
}
