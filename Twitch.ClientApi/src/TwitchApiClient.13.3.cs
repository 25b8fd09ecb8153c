/*
 * Three lookups fetch data through the shared GetItemsAsync and GetAsync helpers and reduce each
 * response to what the caller needs. PickupPoints marks login entries as selected: every entry
 * when favoritesOnly is false, otherwise only entries whose Id is among the channel's favorites.
 * The other two methods return a single item, or null.
 */
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<ApiLoginEntry>> PickupPoints(string channelName, bool favoritesOnly = false)
    {
        string url = string.Format("https://www.twitch.tv/{0}", channelName, !favoritesOnly);

        var channels = await GetItemsAsync<ApiLoginEntry>(url, -1).ConfigureAwait(false);

        // An empty fetch returns a fresh empty list, and the favorites lookup is skipped.
        if (channels.Count <= 0)
        {
            return new List<ApiLoginEntry>();
        }

        // Without the favorites filter, every entry is marked selected and the favorites are never
        // fetched.
        if (!favoritesOnly)
        {
            foreach(var channel in channels)
            {
                channel.IsSelected = true;
            }
            return channels;
        }

        var favorites = await GetFavoriteChannelsAsync(channelName);

        // With favorites, only entries whose Id matches one are set to selected; the rest keep the
        // IsSelected value they came with.
        if (favorites.Any())
        {
            foreach(var channel in channels)
            {
                if (favorites.Contains(channel.Id))
                {
                    channel.IsSelected = true;
                }
            }
        }

        return channels;
    }

    public async Task<CharityData> GetCharityDataForChannel(string channelId)
    {
        var json = await GetItemsAsync<CharityData>("" + channelId, -1).ConfigureAwait(false);
        // This gives null when the fetch yields null or an empty list.
        return json?.FirstOrDefault();
    }

    public async Task<ChannelModel> GetCommunityPointsDataAsync(string channelName)
    {
        var response = await GetAsync<ResultsResponse<ChannelModel>>($"channel/{channelName}/channel_points{channelName}").ConfigureAwait(false);
        var json = response;
        // Exactly one result is accepted; zero or several results log a warning and give null.
        if (json.Results.Count == 1)
        {
            return json.Results.First();
        }
        else
        {
            Log.Warning($"Anomaly in Get Points for Channel {channelName}");
            return null;
        }
    }
}
