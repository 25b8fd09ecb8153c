/*
 * Wraps Twitch HTTP endpoints in async methods. Each one builds a URL from the Strings helpers,
 * issues a GET through GetAsync or FetchAllAsync, and deserializes the reply with ReadJsonAsync
 * into a typed result. ProcessItemAsync and GetRelatedViewersAsync first gather channel names,
 * then pass them through ParseItemsAsync, which checks each channel. GetViewersAsync only turns
 * its input into a list for ParseItemsAsync. LoadItemsAsync, FindViewersAsync and SearchItemsAsync
 * all reach FindItemsAsync, which returns the StreamData of one profile.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Twitch.Data.ClientApi;
using Twitch.ClientApi.Json;
using Serilog;
using Twitch.Common;
using System.Linq;
using System.Collections.Generic;
using Twitch.Common.Json;
using Newtonsoft.Json;
using Twitch.Common.Data;

public partial class ApiClient
{
    public async Task<List<Viewer>> ParseItemsAsync( List<string> lines)
    {
        // All names are joined with the separator into one URL, so the whole list is requested in
        // a single FetchAllAsync call; that task is awaited in the loop header below.
        var pending = FetchAllAsync<RootChannelsObject>(string.Format( Strings.StreamsUrl( baseUrl), string.Join( Strings.Separator( Strings.SeparatorKey()), lines)), Strings.DataKey());
        var result = new List<Viewer>();
        foreach (var item in await pending)
        {
            // Each returned item gets a follow-up request built from its channel name, and the
            // item is kept only if reading that response does not throw HttpRequestException.
            var request = await BuildRequestAsync( item.Channel.Name);
            try
            {
                // The parsed value is discarded because the call serves only as a check; exception
                // types other than HttpRequestException propagate out of the method.
                await ReadJsonAsync<OauthValidateResponse>(request, false);
            }
            catch (HttpRequestException)
            {
                Log.Warning( "Failed to fetch data from Twitch API for checking if stream is live!");
                // A failed check drops only this item, and the rest of the batch still gets
                // checked.
                continue;
            }

            result.Add(item);
        }

        return result;
    }

    public async Task<IEnumerable<Viewer>> GetViewersAsync( IEnumerable<string> values)
    {
        return await ParseItemsAsync(values.ToList());
    }

    private async Task<BroadcasterProfile> FetchRecordAsync( string path)
    {
        var response = await GetAsync( Strings.ChannelUrl() + path);
        return await ReadJsonAsync<BroadcasterProfile>(response, false);
    }

    private async Task<IEnumerable<Viewer>> FindItemsAsync( string key)
    {
        var profile = await FetchRecordAsync(key);
        // LoadItemsAsync copies this sequence into a list, while FindViewersAsync and
        // SearchItemsAsync return it unchanged.
        return profile.StreamData;
    }

    public async Task<List<Viewer>> LoadItemsAsync( string channelName)
    {
        var viewers = await FindItemsAsync( channelName);
        return viewers.ToList();
    }

    public async Task<IEnumerable<Viewer>> FindViewersAsync( string key)
    {
        return await FindItemsAsync(key);
    }

    public async Task<IEnumerable<Viewer>> SearchItemsAsync( string channelName)
    {
        return await FindItemsAsync(channelName);
    }

    public async Task<IEnumerable<string>> GetChatterNamesAsync( string key)
    {
        var json = await GetJsonObjectAsync( Strings.ChattersUrl( key));
        // The value under the chatters key is cast directly, so the cast fails at run time if that
        // value does not implement IEnumerable<string>.
        return (IEnumerable<string>)json[Strings.ChattersKey()];
    }

    public async Task<PageSummary> GetSummaryAsync( string key)
    {
        var response = await GetAsync( Strings.SummaryUrl() + key);
        return await ReadJsonAsync<PageSummary>(response, false);
    }

    public async Task<List<UserBan>> ListEntriesAsync( string key)
    {
        var url = Strings.BansUrl( key);
        var response = await GetAsync( url);
        var data = await ReadJsonAsync<VodsObject>(response, false);
        return data.ToBans();
    }

    public async Task<List<Viewer>> ProcessItemAsync( Viewer input)
    {
        // Names collected from the input viewer are filtered by ParseItemsAsync, so only channels
        // whose check succeeds are returned.
        var names = await CollectNamesAsync( input);
        return await ParseItemsAsync(names);
    }

    public async Task<List<Viewer>> GetRelatedViewersAsync( Viewer channel)
    {
        var names = await CollectRelatedNamesAsync( channel);
        return await ParseItemsAsync(names);
    }

    public async Task<bool> ValidateEntryAsync( string name, int index)
    {
        var url = Strings.EmotesUrl( name, index);
        var response = await GetAsync(url);
        var emotes = await ReadJsonAsync<EmotesSubObject>(response, false);
        // Returns true only when the parsed emote set contains the same name that was used to
        // build the URL.
        return emotes.Contains(name);
    }

    /// <summary>
    /// Produces one string per range, in input order: 21, 22 and 23 select the first, second and
    /// third IMedia getter, so ranges [22, 21] give [second, first]. Any other value faults the
    /// task and discards the strings built so far.
    /// </summary>
    private async Task<List<string>> FilterNamesAsync( string name, IEnumerable<int> ranges)
    {
        List<string> result = new List<string>();
        foreach (var range in ranges)
        {
            switch (range)
            {
                case 21:
                    {
                        result.Add(((IMedia)this).GetFirstRange(name));
                        break;
                    }
                case 22:
                    {
                        result.Add(((IMedia)this).GetSecondRange(name));
                        break;
                    }
                case 23:
                    {
                        result.Add(((IMedia)this).GetThirdRange(name));
                        break;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("Invalid animation range " + range);
                    }
            }
        }

        return result;
    }

    public async Task<List<string>> SplitNamesAsync( string key)
    {
        var result = new List<string>();
        // A null cursor requests the first page, and the loop follows each page's cursor until a
        // page returns null, so names from all pages are concatenated.
        string cursor = null;
        do
        {
            var url = Strings.PageUrl( key, cursor);
            var response = await GetAsync(url);
            var page = await ReadJsonAsync<ChattersPage>(response, false);
            // For each entry, the id is passed to IUserCache.Remember before the name is added to
            // the result.
            foreach (var entry in page.Items())
            {
                ((IUserCache)this).Remember(entry.Id());
                result.Add(entry.Name());
            }

            cursor = page.Cursor();
        }
        while (cursor != null);
        return result;
    }

    public async Task<List<Viewer>> BuildItemsAsync( string key)
    {
        // The URL format is filled with the API version, and the key is appended after it.
        string url = string.Format( Strings.UsersUrlFormat(), Strings.ApiVersion()) + key;
        var response = await GetAsync(url);
        var data = await ReadJsonAsync<RootChannelsObject>(response, false);
        return data.ToViewers();
    }

    public async Task<ChannelReport> CreateReportAsync( string key)
    {
        var url = Strings.ReportUrl( key, Global.ClientId());
        var response = await GetAsync(url);
        return await ReadJsonAsync<ChannelReport>(response, false);
    }
}
