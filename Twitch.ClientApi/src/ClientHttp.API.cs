/*
 * Fetches subscription, stream and channel data from the client API and reshapes the results for
 * callers. Each method builds a request URL and then awaits either TryGetClientApiData, which
 * returns one envelope, or GetPagedClientApiData, which returns a list. ConfigureAwait(false) lets
 * each continuation run without returning to the caller's context.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Serilog;

using Twitch.Common;
using Twitch.Common.Enums;

public partial class ClientHttp
{
    public async Task<List<ItemRecord>> GetUserSubscriptionsAsync() 
    {
        string url = Module.q<string>(201213443);

        var lss = await this.TryGetClientApiData<Envelope<ItemRecord>>(url).ConfigureAwait(false);
        // An envelope with no items gives back a new empty list rather than its own Items.
        if (lss.Items.Count > 0)
            return lss.Items;
        return new List<ItemRecord>();
    }

    public async Task<IEnumerable<Viewer>> GetChannelSubscriptionsAsync(string viewerName)
    {
        var url = $"{Module.o<string>(-1454869764)}{viewerName}/subscriptions";

        var productsSubscription = await this.GetPagedClientApiData<EntryRecord>(url, -1).ConfigureAwait(false);
        List<Viewer> viewers = new List<Viewer>();
        foreach (EntryRecord entry in productsSubscription)
        {
            // Every entry becomes a Viewer with the Subscriber role, whatever fields the entry
            // holds.
            Viewer viewer = new Viewer
            {
                Name = entry.Name,
                Login = entry.Login,
                DisplayName = entry.DisplayName,
                Role = ViewerRole.Subscriber
            };
            viewers.Add(viewer);
        }
        return viewers;
    }

    public async Task<Stream> GetChannelAsync(string streamName)
    {
        string url = Module.p<string>(-1508193412) + streamName;

        var channel = await this.GetPagedClientApiData<Stream>(url, -1).ConfigureAwait(false);
        // No result gives null; if there are several, only the first is returned.
        if(channel.Count == 0)
            return null;
        return channel[0];
    }

    public async Task<Channel> GetChannelEmotesAsync(string channelName) {
        string url = $"/api/channels/{channelName}/product";
        List<Channel> id = await this.GetPagedClientApiData<Channel>(url, -1).ConfigureAwait(false);
        // Only a single result is accepted, so zero or several results both give null.
        if (id.Count == 1)
            return id[0];
        return null;
    }
}
