/*
 * Wraps Twitch API endpoints, both the older kraken paths and the newer helix paths, behind async
 * methods. Each builds a URL from BASE_URL, fetches it through ApiWrapper.Request and deserializes
 * the JSON with Newtonsoft. In the methods written with async here, request and parse failures are
 * logged through Serilog and become a default result (zeros, null, false or a shorter list)
 * instead of an exception. The list methods page through results: kraken by offset and _total,
 * helix by cursor or by id batches, waiting between helix requests. The other methods fill a state
 * machine object with the client and their arguments and return the task of its
 * AsyncTaskMethodBuilder.
 */
using Seldaren.Twitch.Common.Models;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

public partial class ApiClient {
    /// <summary>
    /// Returns (_total from the response, sum of viewers over the streams in this single response).
    /// Only one page is read, so the viewer sum can cover fewer streams than the count reports.
    /// </summary>
    public async Task<Tuple<int, int>> GetDimensionsAsync(string gameId) {
        try {
            var request = await ApiWrapper.Request($"{BASE_URL}/kraken/streams/?game={gameId}").ConfigureAwait(false);
            var pageRootObjectKraken = JsonConvert.DeserializeObject<pageRootObjectKraken>(request);

            int activeStreamsCount = pageRootObjectKraken._total;
            int viewerCount = 0;

            foreach (PageEntry stream in pageRootObjectKraken.streams) {
                try {
                    // Overflow is trapped rather than wrapping to a negative number: 2,000,000,000
                    // plus 500,000,000 throws, and the sum is clamped to int.MaxValue with the
                    // remaining streams skipped.
                    checked {
                        viewerCount += stream.viewers;
                    }
                } catch (OverflowException ex) {
                    Log.Warning(ex, "Overflow in viewerCount");
                    viewerCount = int.MaxValue;
                    break;
                }
            }

            return new Tuple<int, int>(activeStreamsCount, viewerCount);
        } catch (Exception ex) {
            Log.Error(ex, "Failed to get stream counts");

            // Any failure, including a null streams list, yields (0, 0), which looks the same as a
            // game with no live streams.
            return new Tuple<int, int>(0, 0);
        }
    }

    /// <summary>
    /// Pages through kraken top games ten at a time until offset reaches the _total reported by the
    /// latest successful page.
    /// </summary>
    public async Task<List<ChatterItem>> ListItemsAsync(){
        var games = new List<ChatterItem>();
        int offset = 0;
        int total = 0;

        do {
            const int limit = 10;

            string url = $"{BASE_URL}/kraken/games/top?offset={offset}&limit={limit}";

            // Offset advances before the request, so a failed page is skipped instead of retried:
            // after pages at 0 and 10 succeed, a failure at 20 moves on to 30.
            offset += limit;

            pageRootObjectKraken pageRootObjectKraken;
            
            try {
                var request = await ApiWrapper.Request(url).ConfigureAwait(false);

                pageRootObjectKraken = JsonConvert.DeserializeObject<pageRootObjectKraken>(request);
            } catch (Exception ex) {
                Log.Error(ex, "Bad API response weblink: {url}", url);
                // In a do-while, continue jumps to the condition. If the first page fails, total
                // is still 0, so the loop ends and an empty list is returned.
                continue;
            }
            
            // Total is refreshed on every page, so a changing count on the server can lengthen or
            // shorten the loop.
            total = pageRootObjectKraken._total;

            foreach (var item in pageRootObjectKraken.top) {

                string key = item.game.name;

                int viewerCount = item.viewers;
                int streamCount = item.channels;

                games.Add(new ChatterItem(key, viewerCount, streamCount)); 
            }

        } while(offset < total); 

        return games; 
    }
    
    /// <summary>
    /// Pages through helix top games 100 at a time, following the cursor until a response has none.
    /// </summary>
    public async Task<List<Record2>> ListAllRecordsAsync() {
        var gameMatchers = new List<Record2>();
        string cursor = null;

        do {
            const int itemsPerRequest = 100;
            // The first request has no after parameter; later ones append the cursor from the
            // previous response, for example "&after=abc".
            string url = $"{BASE_URL}/helix/games/top?first={itemsPerRequest}" + (cursor != null ? $"&after={cursor}" : "");

            pageRootObjectHelix pageRootObjectHelix;

            try {
                var request = await ApiWrapper.Request(url).ConfigureAwait(false);
                pageRootObjectHelix = JsonConvert.DeserializeObject<pageRootObjectHelix>(request);

                // Paging follows pagination.cursor, as Helix pages. A failed request ends it.
                cursor = pageRootObjectHelix.pagination.cursor;
            } catch (Exception ex) {
                Log.Error(ex, "Bad API response weblink: {url}", url);
                cursor = null;
                continue;
            }

            var gameMatcherList = new List<Record2>();

            foreach (dataHelix pseudoGame in pageRootObjectHelix.data) {

                var gameMatcher = new Record2 {
                    name = pseudoGame.name,
                    id = pseudoGame.id
                };

                gameMatcherList.Add(gameMatcher);
            }

            gameMatchers.AddRange(gameMatcherList);

            // Spaces successive helix requests 200 ms apart, including after the last page.
            await Task.Delay(200).ConfigureAwait(false);

        } while (cursor != null);

        Log.Information("Proceeding with a total of {GameCount} games", gameMatchers.Count);

        return gameMatchers;
    }

    /// <summary>
    /// Looks up games by id in batches of at most 200. The batches are taken out of the caller's
    /// list, so it is empty when the method returns, and an empty input makes no request at all.
    /// </summary>
    public async Task<List<Record2>> FetchRecordsAsync(List<string> ids) {
        var gameMatchers = new List<Record2>();

        while (ids.Count > 0) {
            const int maximumItemsPerRequest = 200;
            var itemsPerRequestList = new List<string>();

            // With 450 ids the loop sends batches of 200, 200 and 50, removing each batch from the
            // front of the list.
            if (ids.Count > maximumItemsPerRequest) {
                itemsPerRequestList.AddRange(ids.GetRange(0, maximumItemsPerRequest));

                ids.RemoveRange(0, maximumItemsPerRequest);
            }else{
                itemsPerRequestList.AddRange(ids.GetRange(0, ids.Count));

                ids.Clear();
            }

            // Ids ["1", "2", "3"] become "1&id=2&id=3", so the URL reads "?id=1&id=2&id=3".
            var getIdItems = string.Join("&id=", itemsPerRequestList);

            string url = $"{BASE_URL}/helix/games?id={getIdItems}";

            pageRootObjectHelix pageRootObjectHelix;
            
            try {
                var request = await ApiWrapper.Request(url).ConfigureAwait(false);
                pageRootObjectHelix = JsonConvert.DeserializeObject<pageRootObjectHelix>(request);
            } catch (Exception ex) {
                Log.Error(ex, "Bad API response weblink: {url}", url);
                // The batch has already been removed from ids, so a failed request drops those ids
                // and the loop moves on to the next batch.
                continue;
            }
            
            var gameMatcherList = new List<Record2>();

            foreach(dataHelix pseudoGame in pageRootObjectHelix.data){

                var gameMatcher = new Record2{
                    name = pseudoGame.name,
                    id = pseudoGame.id
                };

                gameMatcherList.Add(gameMatcher);
            }

            gameMatchers.AddRange(gameMatcherList);

            await Task.Delay(200).ConfigureAwait(false);
        }
        
        return gameMatchers;
    }
    
    /// <summary>
    /// Returns the kraken stream object for a lowercased channel name. The result is null when the
    /// response carries no stream and on any exception, including a null name failing at ToLower.
    /// </summary>
    public async Task<PageEntry> LoadDocumentAsync(string name){       
        try{
            var omega = name.ToLower();
            var request = await ApiWrapper.Request($"{BASE_URL}/kraken/streams/{omega}").ConfigureAwait(false);

            var _source = JsonConvert.DeserializeObject<pageRootObjectStream>(request);
            PageEntry stream = _source.stream;

            return stream;
        } catch(Exception ex){
            Log.Error(ex, "Failed to retrieve whether {name} was online or not", name);
        }

        return null;
    }

    /// <summary>
    /// Stores the client and key on a new state machine, marks it with state -1 and starts it. The
    /// builder's Start runs the machine on the calling thread until its first incomplete await, and
    /// the returned task completes when the machine sets a result or an exception on the builder.
    /// </summary>
    public Task<ChannelFollower> SendRequestAsync(string key) {
        var stateMachine = new FirstRecordStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<ChannelFollower>.Create();
        stateMachine.Owner = this;
        stateMachine.Key = key;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);

        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Starts a state machine in the same way, passing prefix and suffix instead of a single key.
    /// </summary>
    public Task<ChannelFollower> SendRequestToAsync(string prefix, string suffix) {
        var stateMachine = new FetchItemListStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<ChannelFollower>.Create();
        stateMachine.Client = this;
        stateMachine.Prefix = prefix;
        stateMachine.Suffix = suffix;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);

        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Same start sequence; the task yields an int produced by CountRecordsStateMachine.
    /// </summary>
    public Task<int> CountRecordsAsync(string key) {
        var stateMachine = new CountRecordsStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<int>.Create();
        stateMachine.Owner = this;
        stateMachine.Key = key;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);

        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Same start sequence. skipFilter defaults to true and is passed to the machine unchanged.
    /// </summary>
    public Task<List<PageItem>> SearchRecordsAsync(string path, bool skipFilter = true) {
        var stateMachine = new BatchFetchState();
        stateMachine.Builder = AsyncTaskMethodBuilder<List<PageItem>>.Create();
        stateMachine.Owner = this;
        stateMachine.Path = path;
        stateMachine.SkipFilter = skipFilter;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);

        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Same start sequence, with lowercase field names on RecordListLoader.
    /// </summary>
    public Task<PageItem> FindRecordAsync(string firstPart, string secondPart) {
        var stateMachine = new RecordListLoader();
        stateMachine.builder = AsyncTaskMethodBuilder<PageItem>.Create();
        stateMachine.owner = this;
        stateMachine.firstPart = firstPart;
        stateMachine.secondPart = secondPart;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);

        return stateMachine.builder.Task;
    }

    /// <summary>
    /// Reports whether the token's own user is live, through the endpoint family chosen by api. Any
    /// other api value returns false without a request, and name is used only in the error log.
    /// </summary>
    public async Task<bool> CheckCompatibilityAsync(string name, string api){
        try{
            LoginClient _loginClient = new LoginClient();
            LoginValidate _loginValidate;

            switch (api) {
                
                case "kraken":
                    // The token is validated first, and the user_id from that check chooses the
                    // stream to query.
                    _loginValidate = await _loginClient.GetValidate(_accessToken);

                    var request = await ApiWrapper.Request($"{BASE_URL}/kraken/streams/{_loginValidate.user_id}?api_version=5&client_id={TwitchConstants.ClientId}", headers: new Dictionary<string, string>(){
                        { "User-Agent", _userAgent },
                        { "Authorization", $"OAuth {_accessToken}" },
                        { "Accept", "application/vnd.twitchtv.v5+json" },
                        { "Client-ID", TwitchConstants.ClientId }
                    });

                    var _source = JsonConvert.DeserializeObject<StreamKrakenSource>(request);
                    PageEntry stream = _source.stream;

                    // Kraken returns a stream object only for a live channel, so a non-null stream
                    // means live.
                    return !(stream is null);

                case "helix":
                    _loginValidate = await _loginClient.GetValidate(_accessToken);                    
                    
                    request = await ApiWrapper.Request($"{BASE_URL}/helix/streams?user_id={_loginValidate.user_id}&client_id={TwitchConstants.ClientId}", headers: new Dictionary<string, string>(){
                        { "User-Agent", _userAgent },
                        { "Authorization", $"Bearer {_accessToken}" },
                        { "Client-ID", TwitchConstants.ClientId },
                        { "Accept", "application/vnd.twitchtv.v5+json" }
                    });

                    var _source2 = JsonConvert.DeserializeObject<StreamHelixSource>(request);

                    // Helix lists live streams in data. Exactly one entry for the single user_id
                    // means live, and zero means offline.
                    return _source2.data.Count == 1;
                default:
                    return false;
            }
        } catch(Exception ex){
            Log.Error(ex, "Failed to retrieve whether {name} was online or not", name);
        }

        // Reached only after an exception was logged, so errors are reported as not live.
        return false;
    }

    /// <summary>
    /// Same start sequence, passing the name to NameListStateMachine.
    /// </summary>
    public Task<List<string>> GetNameListAsync(string name) {
        var stateMachine = new NameListStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<List<string>>.Create();
        stateMachine.Owner = this;
        stateMachine.Name = name;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);

        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Same start sequence, passing both the key and an existing PageItem to the machine.
    /// </summary>
    public Task<PageItem> AttachRecordAsync(string key, PageItem item) {
        var stateMachine = new GetPagesStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<PageItem>.Create();
        stateMachine.Client = this;
        stateMachine.Key = key;
        stateMachine.Item = item;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);

        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Same start sequence. Each of the three flags is nullable, and the machine receives null for
    /// any flag the caller leaves out.
    /// </summary>
    public Task<PageItem> QueryRecordAsync(string route, string name, bool? enabledFlag = null, bool? visibleFlag = null, bool? lockedFlag = null) {
        var stateMachine = new FlagUpdateStateMachine();
        stateMachine.Builder = AsyncTaskMethodBuilder<PageItem>.Create();
        stateMachine.Client = this;
        stateMachine.Route = route;
        stateMachine.Name = name;
        stateMachine.EnabledFlag = enabledFlag;
        stateMachine.VisibleFlag = visibleFlag;
        stateMachine.LockedFlag = lockedFlag;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);

        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Same start sequence, passing the page name, data and enabled flag.
    /// </summary>
    public Task<PageItem> SaveRecordAsync(string pageName, string pageData, bool isEnabled) {
        var stateMachine = new SavePageStateMachine();
        stateMachine.builder = AsyncTaskMethodBuilder<PageItem>.Create();
        stateMachine.owner = this;
        stateMachine.pageName = pageName;
        stateMachine.pageData = pageData;
        stateMachine.isEnabled = isEnabled;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);

        return stateMachine.builder.Task;
    }

    /// <summary>
    /// Same arguments as SaveRecordAsync, but started on LoadPageStateMachine2.
    /// </summary>
    public Task<PageItem> DeleteRecordAsync(string pageName, string pageData, bool isEnabled) {
        var stateMachine = new LoadPageStateMachine2();
        stateMachine.builder = AsyncTaskMethodBuilder<PageItem>.Create();
        stateMachine.owner = this;
        stateMachine.pageName = pageName;
        stateMachine.pageData = pageData;
        stateMachine.isEnabled = isEnabled;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);

        return stateMachine.builder.Task;
    }
}
