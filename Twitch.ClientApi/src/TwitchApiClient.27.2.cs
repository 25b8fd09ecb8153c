/*
 * Three query wrappers call SearchChannels with a flag in different argument positions and report
 * only whether a non-null response came back. A raid looks up the target user by name to get its
 * id, then sends a request whose URL joins that id with the current user name. The first data item
 * is marked successful and returned. Bad request and conflict errors return a RaidResponse that
 * carries the error message, and other API error codes return null.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.ClientApi;
using Twitch.ClientApi.Models;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<bool> FlagQuery(string query, bool flag, int limit)
    {
        // The flag and limit fill the second and third parameters; all later ones are null.
        var response = await SearchChannels(query, flag, limit, null, null, null, null, null, null, null).ConfigureAwait(false);
        return response != null;
    }

    public async Task<bool> ReversedFlagQuery(string query, bool flag)
    {
        // The flag goes in the ninth parameter.
        var response = await SearchChannels(query, null, null, null, null, null, null, null, flag, null).ConfigureAwait(false);
        return response != null;
    }

    public async Task<bool> FlagQueryRetry(string query, bool flag)
    {
        // The flag goes in the tenth and last parameter.
        var response = await SearchChannels(query, null, null, null, null, null, null, null, null, flag).ConfigureAwait(false);
        return response != null;
    }

    public async Task<RaidResponse> RaidChannel(string targetUserName, string currentUserName)
    {
        var targetUser = await GetUser(targetUserName).ConfigureAwait(false);
        return await SendRaidRequest(targetUser.Id, currentUserName).ConfigureAwait(false);
    }

    private async Task<RaidResponse> SendRaidRequest(string targetUserId, string userName)
    {
        // The URL is the RAID constant, the target id, the TO constant and the user name, in that
        // order.
        var url = Constants.RAID + targetUserId + Constants.TO + userName;

        RaidResponse response = null;
        try
        {
            var raidRequest = await SendRequest<TwitchDataResponse<RaidResponse>>(url).ConfigureAwait(false);
            response = raidRequest.Data[0];
            response.Success = true;
        }
        catch (TwitchApiError err)
        {
            // Success stays at its default on both handled error paths, and only Error is set.
            if (err.ErrorCode == HttpStatusCode.BadRequest)
            {
                Serilog.Log.Error($"A bad request status was returned when attempting to raid '{userName}'. This could happen if the user does not exist, or if they are suspended. {err.Message}" +
                    $" The CLIENT-ID https request header may be missing or invalid.");
                response = new RaidResponse();
                response.Error = err.Message;
            }
            else if (err.ErrorCode == HttpStatusCode.Conflict)
            {
                Serilog.Log.Error("You are already raiding, attempt to cancel your current raid before raiding someone else. or if you cant find your current raid, try again.");
                response = new RaidResponse();
                response.Error = err.Message;
            }
        }
        return response;
    }
}
