/*
 * Wraps Kraken v5 team, follower and name lookups, building each URL from Kraken, the path and
 * TwitchV5Params, and reducing the shared list or resource helpers' replies to simple values.
 */
using System;
using Serilog;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class TwitchApiClient {
   public async Task<List<string>> GetTeamsAsync(string part) {
      var items = await GetListAsync<NameEntry>(Kraken + "teams/" + part + TwitchV5Params, -1).ConfigureAwait(false);
      // Projects each entry to its name and drops duplicates.
      return items.Select(t => t.Name).Distinct().ToList();
   }

   public async Task<List<TwitchUser>> GetTeamUsersAsync(string query) {
      var items = await GetListAsync<NameEntry>(Kraken + "teams/" + query + TwitchV5Params, -1).ConfigureAwait(false);
      // Entries without users are skipped before Distinct.
      return items.Where(t => t.Users != null).Select(t => t.Users).Distinct().ToList();
   }

   public async Task<Tuple<int, int>> GetChannelFollowersAsync(string channel) {
      // limit=1 keeps the page small; absent Total or Count become 0.
      var response = await GetResourceAsync<ApiListResponse<List<NameEntry>>>(Kraken + "channels/" + channel + "/follows" + TwitchV5Params + "&limit=1").ConfigureAwait(false);
      return Tuple.Create(response.Total ?? 0, response.Count ?? 0);
   }

   public async Task<bool> IsStreamerAFollowerOfB(string key, int id) {
      var names = await GetNamesByIdsAsync(key, new List<int> { id }).ConfigureAwait(false);
      // True only when the one-id lookup returns exactly one name.
      return names.Count == 1;
   }
}
