using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
    /// <summary>
    /// Grants the moderator role in a channel to a user. A channel cannot be made a moderator of itself.
    /// </summary>
    /// <param name="broadcasterId">The channel in which the role is granted.</param>
    /// <param name="userId">The user who receives the role.</param>
    /// <returns>true if the request succeeded, otherwise false.</returns>
    public async Task<bool> AddModeratorAsync(string broadcasterId, string userId)
    {
        // The check runs before any request is built, so a self-grant never reaches the service.
        // The string comparison is ordinal, so IDs differing only in case count as different
        // users. Two null IDs are equal and are also refused.
        if (broadcasterId == userId)
            return false;

        string path = Module.p<string>(1165285947) + broadcasterId + Module.q<string>(1375908896) + userId;

        return await SendRequestAsync(path).ConfigureAwait(false);
    }

    /// <summary>
    /// Grants a role in a channel to a user. A channel cannot receive the role in its own channel.
    /// </summary>
    /// <param name="broadcasterId">The channel in which the role is granted.</param>
    /// <param name="userId">The user who receives the role.</param>
    /// <returns>true if the request succeeded, otherwise false.</returns>
    public async Task<bool> AddItemAsync(string broadcasterId, string userId)
    {
        if (broadcasterId == userId)
            return false;

        // Only the path prefix differs from AddModeratorAsync; the separator and the user ID are
        // appended the same way.
        string path = Module.r<string>(959644115) + broadcasterId + Module.q<string>(1375908896) + userId;

        return await SendRequestAsync(path).ConfigureAwait(false);
    }

    /// <summary>
    /// Replaces the list of values stored for a channel.
    /// </summary>
    /// <param name="broadcasterId">The channel whose list is replaced.</param>
    /// <param name="items">The new values.</param>
    /// <returns>The result reported by the service.</returns>
    public async Task<bool> SetItemsAsync(string broadcasterId, IEnumerable<string> items)
    {
        string path = Module.s<string>(2090795313) + broadcasterId;

        var body = new JObject();
        var values = new JArray();

        // An empty sequence still sends an empty array, which replaces the stored list with
        // nothing. A null sequence throws.
        foreach (string item in items)
            values.Add(item);

        body[Module.o<string>(561925861)] = values;

        return await PatchAsync<bool>(path, body).ConfigureAwait(false);
    }

    /// <summary>
    /// Switches a setting of an entry on or off.
    /// </summary>
    /// <param name="endpoint">The resource the entry belongs to.</param>
    /// <param name="key">The entry to update.</param>
    /// <param name="enabled">The new state of the setting.</param>
    /// <returns>The updated entry.</returns>
    public async Task<ApiItem2> SetEnabledAsync(string endpoint, string key, bool enabled)
    {
        // The body carries only this one flag.
        var body = new JObject
        {
            [Module.r<string>(610582982)] = enabled
        };

        return await PatchEntry(endpoint, key, body).ConfigureAwait(false);
    }
}
