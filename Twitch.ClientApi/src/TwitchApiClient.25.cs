/*
 * Fetches the chat users for a given user, logging the request and, only when the result is
 * non-null, its count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models;

partial class TwitchApiClient
{
    private async Task<List<TwitchUser>> GetChatters(TwitchUser user)
    {
        Log.Debug("Requesting chat users of " + user.Name + ".");
        List<TwitchUser> chatters = await FetchChatUsers(user).ConfigureAwait(false);
        // A null result is returned as is, before the count log would dereference it.
        if (chatters == null)
        {
            return null;
        }
        Log.Debug("{Name} Chat Users: {Count}", user.Name, chatters.Count);
        return chatters;
    }
}
