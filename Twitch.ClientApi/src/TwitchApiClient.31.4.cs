/*
 * Follows a user, looks up a game and checks it against a channel, and sends a batch of names.
 * Each method builds a request path from a fixed string plus a caller value and passes variables
 * to DoGQLOperationV1Async or the generic SearchGameInfoAsync. A TwitchApiError becomes false or
 * null instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;


public partial class TwitchApiClient
{
    /// <summary>
    /// The target id goes into the path, while myId travels in the variables object; the result is
    /// the operation's own boolean.
    /// </summary>
    public async Task<bool> FollowUserAsync(string myId, string pTargetId)
    {
        string basePath = rogA7("1Y=Z(U6iLL\"\x08\\\x03\x09MDB\x1D\x1F(NV7*\x002QD\x1B<>}Co`") + pTargetId;
        JObject variables = new JObject();
        variables.Add(rogA7("\x1F7A==MD*P\x06\x0D'"), myId);
        
        try
        {
            return await DoGQLOperationV1Async<bool>(basePath, variables).ConfigureAwait(false);
        }
        catch (TwitchApiError)
        {
            return false;
        }
    }

    public async Task<GameInfo?> SearchGameInfoAsync(string name, string channelName)
    {
        try
        {
            string gamePath = rogA7("8H27CB<3\x0D-3;)B%_^}Cy");
            // URL-encoding keeps spaces in the game name from breaking the path, so "Half Life"
            // becomes "Half+Life".
            string encodedName = WebUtility.UrlEncode(name);

            // Only the first match is used.
            List<GameInfo> options = await SearchGameInfoAsync<GameInfo>(gamePath + encodedName, -1).ConfigureAwait(false);

            if(options.Count > 0)
            {
                GameInfo gameInfo = options.First();
                // A game that was found is still discarded, with a warning and a null result, when
                // this channel check fails.
                bool success = await SearchGameSubbedAsync(channelName, gameInfo.Id).ConfigureAwait(false);

                if (!success)
                {
                    Log.Warning(rogA7("7E=)())_<=-N7\0-x5..:x\x07'\x1D*@x>!=E*Cu*\\*C%G(G.x(\x0F<78?<8\x082'\x1C?l+O") + name);
                    return null;
                }

                return gameInfo;
            }
            return null;
        }
        catch (TwitchApiError)
        {
            return null;
        }
    }

    public async Task<bool> SendNamesAsync(List<string> names, string query)
    {
        // More than 10 names are rejected before any validation or request; exactly 10 passes.
        if (names.Count > 10)
        {
            Log.Error(string.Format("", names.Count));
            return false;
        }

        // A single invalid name rejects the whole batch, so nothing partial is sent.
        List<string> invalidNames = names.Where(IsInvalidName).ToList();
        if (invalidNames.Count > 0)
        {
            Log.Error(string.Format("", invalidNames.Count, string.Join("", invalidNames)));
            return false;
        }

        string namesPath = "" + query;
        JObject variables = new JObject();
        variables.Add("", JArray.FromObject(names));

        try
        {
            return await DoGQLOperationV1Async<bool>(namesPath, variables).ConfigureAwait(false);
        }
        catch (TwitchApiError) { return false; }
    }
}
