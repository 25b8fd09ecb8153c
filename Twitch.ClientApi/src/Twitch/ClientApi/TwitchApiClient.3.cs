/*
 * Builds relative "users" query URLs and fetches Twitch users through the class's generic GetAsync
 * and GetListAsync helpers. GetUsers passes its built URL to GetUsersByUrl, and each lookup
 * returns null when nothing usable comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Twitch.Common.Models;
using Serilog;
namespace Twitch.ClientApi
{
    public partial class TwitchApiClient
    {
        public async Task<IEnumerable<TwitchUser>> GetUsers(IEnumerable<string> userIds)
        {
            // Each id becomes its own login parameter, joined with "&", and any leading '&' is
            // trimmed so the query does not start with an empty value.
            var concatenatedUserIds = string.Join("&", userIds.Select(id => "login=" + id)).TrimStart('&');
            // For ids ["a","b"] this gives "users?login=a&login=b", while an empty sequence gives
            // just "users?".
            var endpoint = $"users?{concatenatedUserIds}";
            return await GetUsersByUrl(endpoint).ConfigureAwait(false);
        }

        public async Task<IEnumerable<TwitchUser>> GetUsersByUrl(string requestUrl)
        {
            Log.Debug("Getting Twitch users from {url}.", requestUrl);
            var result = await GetAsync<HelixResponseList<ApiResponse>>(requestUrl).ConfigureAwait(false);
            // An empty Data list gives null rather than an empty sequence, so callers must check
            // for null.
            if (result.Data.Count > 0)
                return result.Data;
            return null;
        }

        public async Task<HelixUser> GetUser(string id)
        {
            var url = "users?id=" + id;
            Log.Debug("Getting Twitch user with id {id}.", url);
            var batch = await GetAsync<HelixResponseList<HelixUser>>(url).ConfigureAwait(false);
            // Zero matches and several matches both give null, so only a single match is returned.
            return batch.Data.Count == 1 ? batch.Data[0] : null;
        }

        public async Task<HelixUserInfo> GetUserBy(string field, string query)
        {
            // Field "login" with query "x" gives "users?login=x".
            var url = "users?" + field + "=" + query;
            var batch = await GetListAsync<HelixUserInfo>(url, -1).ConfigureAwait(false);
            return batch.Count == 1 ? batch[0] : null;
        }
    }
}
