/*
 * Queries Twitch endpoints for a channel login and reshapes the results: the latest stream entry,
 * the chatters on the viewers tab as users, and the first user or channel record. Each method
 * awaits its request with ConfigureAwait(false) and shares no state except the class's request
 * helpers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<StreamData> LastStream(string login)
    {
        var data = await FetchItemsAsync<StreamData>($"{Urls.TwitchUsers}?id={login}&first=1", -1)
                         .ConfigureAwait(false);

        // An empty result means no stream came back, so null is returned instead of indexing an
        // empty list.
        return data.Count == 0
                   ? null
                   : data[0];
    }

    public async Task<IEnumerable<TwitchUser>> Viewers(string login)
    {
        var data = await FetchItemsAsync<ChannelUser>($"{Urls.GetChatters}?login={login}&tab={Urls.ViewersTab}", -1)
                         .ConfigureAwait(false);

        var viewers = new List<TwitchUser>();

        foreach (var viewer in data)
        {
            // Each chatter maps one-to-one, with Login becoming Name and Role always set to
            // Viewer.
            viewers.Add(new TwitchUser
            {
                Id      = viewer.Id,
                Name    = viewer.Login,
                Display = viewer.Display,
                Role    = ViewerRole.Viewer
            });
        }

        return viewers;
    }

    private async Task<ChannelEntry> SupportLastStreamUser(string login)
    {
        var data = await GetResponse<ApiResponse<List<ChannelEntry>>>($"{Urls.TwitchUsers}?login={login}")
                         .ConfigureAwait(false);

        // FirstOrDefault yields null when the Data list is empty.
        return data.Data.FirstOrDefault();
    }

    private async Task<ChannelItem> SupportLastStreamChannel(string login)
    {
        var data = await GetResponse<ApiResponse<List<ChannelItem>>>($"{Urls.Channels}?broadcaster_login={login}&first=20")
                         .ConfigureAwait(false);

        return data.Data.FirstOrDefault();
    }
}
