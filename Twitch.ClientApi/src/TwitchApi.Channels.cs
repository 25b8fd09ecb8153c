using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Gets the channel via the API
    /// </summary>
    /// <param name="Prefix">The first query part.</param>
    /// <param name="Suffix">The second query part.</param>
    public async Task<ApiItem2> GetChannel(string Prefix, string Suffix)
    {
        var url = $"https://api.twitch.tv/helix/channels?{Prefix}{Suffix}";

        var users = await this.GetPagedListAsync<ApiItem2>(url, -1).ConfigureAwait(false);

        // Exactly one match is required. Zero or several results both give null, and the
        // null-conditional also turns a null result into null.
        if (users?.Count == 1)
        {
            return users[0];
        }

        return null;
    }

    /// <summary>
    /// Gets the list of channels from the API.
    /// </summary>
    /// <param name="Url">The channel query.</param>
    /// <param name="IsExcluded">if set to <c>true</c>, only the channels found in the list of followed channels are flagged;
    /// otherwise every channel is flagged.</param>
    public async Task<List<ApiItem2>> GetChannels(string Url, bool IsExcluded = false)
    {
        var url = string.Format("https://api.twitch.tv/helix/users?{0}", Url, !IsExcluded);
        var users = await this.GetPagedListAsync<ApiItem2>(url, -1).ConfigureAwait(false);

        // When there are no users there is nothing to flag, so the follow lookup is skipped and a
        // new empty list is returned.
        if (users.Count <= 0)
        {
            return new List<ApiItem2>();
        }

        // get all following
        if (IsExcluded)
        {
            var allFollowed = await this.GetChannelsFollowedAll(Url);
            // If nothing is followed, every flag keeps its existing value. Otherwise each user's
            // Id is matched against the followed set.
            if (allFollowed.Any())
            {
                foreach (var user in users)
                {
                    if (allFollowed.Contains(user.Id))
                    {
                        user.IsFollowed = true;
                    }
                }
            }
        }
        else
        {
            // Without exclusion, every returned channel is marked as followed and no follow lookup
            // is made.
            foreach (var user in users)
            {
                user.IsFollowed = true;
            }
        }

        return users;
    }
}
