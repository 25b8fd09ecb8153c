/*
 * Turns a filtered user query into TwitchUser objects, reduces shield mode status to a yes/no
 * answer, and wraps SendRequestAsync with fixed second and fourth arguments for typed and boolean
 * requests.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient {
    public async Task<IEnumerable<TwitchUser>> GetUsersByFilterAsync(string filter) {
        // The filter goes between the two Module.o values unchanged, so callers must supply it
        // already in the form the request expects.
        string text = string.Concat(Module.o<string>(1657964237), filter, Module.o<string>(-1707857640));
        List<UserRecord> list = await GetListAsync<UserRecord>(text, -1).ConfigureAwait(false);
        List<TwitchUser> list3 = new List<TwitchUser>();
        foreach (UserRecord current in list) {
            TwitchUser twitchUser = new TwitchUser();
            twitchUser.Id = current.Id;
            twitchUser.Name = current.Login;
            twitchUser.Display = current.Display;
            // Every user built here gets the Viewer role, whatever the record holds.
            twitchUser.Role = ViewerRole.Viewer;
            TwitchUser item = twitchUser;
            list3.Add(item);
        }
        return list3;
    }

    public async Task<bool> GetShieldModeActiveAsync(string channelName, string userName) {
        ShieldModeStatus shieldModeStatus = await GetShieldModeStatusAsync(channelName, userName).ConfigureAwait(false);
        // A null status counts as inactive instead of throwing.
        return shieldModeStatus != null && shieldModeStatus.IsActive;
    }

    private async Task<T> SendPathRequestAsync<T>(string path, JObject parameters) {
        return await SendRequestAsync<T>(path, Module.r<string>(1969737821), parameters, Module.p<string>(-755009309)).ConfigureAwait(false);
    }

    private async Task<bool> SendFlagRequestAsync(string path, JObject payload) {
        // Unlike SendPathRequestAsync, the result type is fixed to bool, and the second and fourth
        // arguments come from different Module calls.
        return await SendRequestAsync<bool>(path, Module.p<string>(-1648403465), payload, Module.r<string>(-992745222)).ConfigureAwait(false);
    }
}
