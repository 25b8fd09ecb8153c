/*
 * Holds three existence checks, which pass a name or key to GetCharityItemAsync and report whether
 * a non-null item came back, and StartRaid, which posts a raid request and turns known API errors
 * into a RaidResponse carrying the error message.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Serilog;
using System.Net;
using Twitch.Common.Models;
using Twitch.Common.Exceptions;
using Twitch.ClientApi.Models;

public partial class TwitchApiClient
{
    public async Task<bool> ItemExistsAsync(string key, bool flag, int attempts)
    {
        // The key, flag and attempts fill the first three arguments, and every other argument is
        // null.
        CharityItem item = await GetCharityItemAsync(key, flag, attempts, null, null, null, null, null, null, null).ConfigureAwait(false);
        return item != null;
    }

    public async Task<bool> ItemExistsByNameAsync(string name, bool flag)
    {
        // Here the flag is passed as the ninth argument.
        CharityItem item = await GetCharityItemAsync(name, null, null, null, null, null, null, null, flag, null).ConfigureAwait(false);
        return item != null;
    }

    public async Task<bool> ItemExistsFlaggedAsync(string name, bool flag)
    {
        // The flag is passed as the tenth argument.
        CharityItem item = await GetCharityItemAsync(name, null, null, null, null, null, null, null, null, flag).ConfigureAwait(false);
        return item != null;
    }

    public async Task<RaidResponse> StartRaid(string fromChannel, string toChannel)
    {
        string url = ApiUrl + "/raids?from_id=" + fromChannel + "&to_id=" + toChannel;
        RaidResponse response = null;

        try
        {
            var results = await PostAsync<ApiResponse<RaidResponse>>(url).ConfigureAwait(false);
            // Only the first element of the response's Data list is used.
            response = results.Data[0];
            response.Success = true;
        }
        catch (TwitchApiError error)
        {
            // A TwitchApiError with a status other than 400 or 409 leaves response null, so the
            // caller receives null.
            if (error.ErrorCode == HttpStatusCode.BadRequest)
            {
                Log.Error("toChannel: " + toChannel + " " + error.Message + "\n" + "Incorrect Request: Missing or invalid parameters");
                response = new RaidResponse();
                response.Error = error.Message;
            }
            else if (error.ErrorCode == HttpStatusCode.Conflict)
            {
                Log.Error("Raid address already taken");
                response = new RaidResponse();
                response.Error = error.Message;
            }
        }
        return response;
    }
}
