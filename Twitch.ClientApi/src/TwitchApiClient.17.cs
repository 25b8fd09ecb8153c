using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<ChannelEntry2>?> GetChannelListAsync(string filterOne,
        string filterTwo,
        string filterThree)
    {
        List<ChannelEntry2> channels =
            await FetchChannelListAsync(filterOne, filterTwo,
                    filterThree, Module.o<string>(573968560))
                .ConfigureAwait(false);
        return channels;
    }

    public async Task<int> GetCountAsync(string infix)
    {
        string uri = Module.r<string>(-1171586141) + infix + Module.r<string>(213688193);
        ApiResponse<List<ChannelItem>> response =
            await SendGetAsync<ApiResponse<List<ChannelItem>>>(uri).ConfigureAwait(false);
        // A response with no total reads as a count of 0.
        return response.Total ?? 0;
    }

    public async Task<List<TwitchApiEmote>> GetEmotesAsync(List<string> ids)
    {
        // Ids are requested in batches of at most 25 per call.
        IEnumerable<IEnumerable<string>> chunkedUserIds = ListChunker.Chunk(ids, 25);
        List<TwitchApiEmote> emotes = new List<TwitchApiEmote>();
        string apiUrl = Module.q<string>(-945633454);
        using (IEnumerator<IEnumerable<string>> enumerator = chunkedUserIds.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                // An empty chunk is skipped and does not end the loop; an empty response below
                // does not stop further requests either.
                if (!enumerator.Current.Any())
                    continue;
                // A leading '&' is trimmed from the joined ids before they are appended to the
                // query.
                string data = string.Join(Module.r<string>(1879307317), enumerator.Current).TrimStart('&');
                string uri = apiUrl + Module.o<string>(2011259226) + data;

                var response =
                    await SendGetAsync<ApiResponse3<TwitchApiEmote>>(uri).ConfigureAwait(false);
                // A batch that returns no data does not end the loop, so later ids are still
                // requested. For 60 ids, chunks of 25, 25 and 10 are all sent.
                if (response.Data.Count > 0)
                {
                    emotes.AddRange(response.Data);
                    continue;
                }

                continue;
            }
        }

        return emotes;
    }

    public async Task<EventSubResponse?> GetEventSubAsync()
    {
        string uri = Module.o<string>(-1827194228);
        return await SendGetAsync<EventSubResponse>(uri).ConfigureAwait(false);
    }
}
