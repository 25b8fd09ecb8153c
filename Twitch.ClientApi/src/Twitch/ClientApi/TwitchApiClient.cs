/*
 * Each probe method calls SearchUsersAsync with a different argument slot filled and reports
 * whether it returned non-null. StartRaid builds a request path from Module strings, the prefix
 * and the channel name, then GETs it. It returns the first data item marked successful, or an
 * error response for BadRequest and Conflict.
 */
using System;
using System.Net.Http;
using System.Resources;
using System.Threading.Tasks;
using Twitch.ClientApi.Models;
using Twitch.Common.Exceptions;
using Twitch.Common.Helpers;
using Twitch.Common.Models;
using Serilog;
using System.Net;
using System.Linq;
using System.Net.Http.Headers;

namespace Twitch.ClientApi
{
    public partial class TwitchApiClient
    {
        /// <summary>
        /// The key, refresh flag and limit fill the first three slots, and the rest are null.
        /// </summary>
        public async Task<bool> ProbeAsync(string cacheKey, bool forceRefresh, int limit)
        {
            var id = await SearchUsersAsync(cacheKey, forceRefresh, limit, null, null, null, null, null, null, null).ConfigureAwait(false);
            return id != null;
        }

        /// <summary>
        /// forceRefresh goes in the last slot here, but in the ninth in ProbeRetryAsync.
        /// </summary>
        public async Task<bool> ProbeFallbackAsync(string path, bool forceRefresh)
        {
            var id = await SearchUsersAsync(path, null, null, null, null, null, null, null, null, forceRefresh).ConfigureAwait(false);
            return id != null;
        }

        public async Task<bool> ProbeRetryAsync(string path, bool forceRefresh)
        {
            var id = await SearchUsersAsync(path, null, null, null, null, null, null, null, forceRefresh, null).ConfigureAwait(false);
            return id != null;
        }

        public async Task<RaidResponse> StartRaid(string urlPrefix, string channelName)
        {
            var saa = string.Concat(Module.p<string>(-503849531), urlPrefix,
                Module.r<string>(757928157), channelName);
            // Stays null for any other TwitchApiError code, so callers must handle a null return.
            RaidResponse bGet = null;
            try
            {
                var response = await GetAsync<ApiResponse3<RaidResponse>>(saa).ConfigureAwait(false);
                // Only the first element of Data is used.
                bGet = response.Data[0];
                bGet.Success = true;
            }
            catch (TwitchApiError tae)
            {
                // The API message is logged with the channel name and copied into Error, and
                // Success keeps its default.
                if (tae.ErrorCode == HttpStatusCode.BadRequest)
                {
                    Log.Error(string.Concat(Module.p<string>(820527069), channelName, Module.q<string>(1905272817), tae.Message, Module.q<string>(2043233548)));

                    bGet = new RaidResponse();
                    bGet.Error = tae.Message;
                }
                else if (tae.ErrorCode == HttpStatusCode.Conflict)
                {
                    // Logs a fixed message but still returns the API message in Error.
                    Log.Error(Module.s<string>(1901063705));

                    bGet = new RaidResponse();
                    bGet.Error = tae.Message;
                }
            }

            return bGet;
        }
    }
}
