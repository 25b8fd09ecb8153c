/*
 * Checks channel subscriptions and user roles by building request URLs and delegating to
 * ExistsAsync or another UserHasRolesAsync overload.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using System.Net;
using System.Net.Http;
using Serilog;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api.Interfaces;

public partial class Client
{
    #region Authentication

    public async Task<bool> IsSubscribedToChannelAsync(string channelName)
    {
        string url = "" + channelName;
        try
        {
            // Only a ClientRequestException is caught, so any other exception from ExistsAsync
            // reaches the caller.
            return await ExistsAsync(url).ConfigureAwait(false);
        }
        catch (ClientRequestException e)
        {
            // A 404 reply means not subscribed; any other request failure is logged and also
            // yields false.
            if (e.GetStatusCode() == HttpStatusCode.NotFound)
                return false;
            Log.Error("Not authorized with current scope");
        }

        return false;
    }

    public async Task<bool> IsSubscribedToChannelAsync(string userID, string channelName)
    {
        // Unlike the one-argument overload, this one catches no request failures.
        string url = $"https://api.twitch.tv/kraken/users/{userID}/subscriptions/{channelName}";
        return await ExistsAsync(url).ConfigureAwait(false);
    }

    public async Task<bool> UserHasRolesAsync(string userName)
    {
        // Passes an empty role list.
        return await UserHasRolesAsync(userName, new List<string>());
    }

    #endregion
}
