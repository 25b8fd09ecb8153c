/*
 * Each method joins strings fetched from Module with the caller's identifiers to form a request
 * address. It then awaits a shared helper that returns a list and shapes that list into the
 * method's result. No state is shared, and the calls need no particular order.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

public partial class ApiClient {
    public async Task<Page> GetPage() {
        return await _Aydz9maGvOC3snSIPOtjREcWZKH(Module.o<string>(69037544)).ConfigureAwait(false);
    }

    public async Task<ApiResponse2> GetResponse(string broadcasterId, string id) {
        string url = Module.o<string>(418672609) + broadcasterId + Module.q<string>(1133191082) + id;
        var items = (await _HDz0J5AU3ydX6Vul9BYZfP2AGmR<ApiResponse2>(url, -1).ConfigureAwait(false));
        // Returns null unless exactly one item came back, so both an empty result and several
        // matches yield null.
        return items.Count == 1 ? items[0] : null;
    }

    public async Task<List<PredictionItem>> GetPredictions(string broadcasterId) {
        string url = Module.s<string>(-871741450) + broadcasterId;
        return await _HDz0J5AU3ydX6Vul9BYZfP2AGmR<PredictionItem>(url, -1).ConfigureAwait(false);
    }

    public async Task<List<string>> GetUserNames(string channel) {
        string url = Module.p<string>(631638132) + channel + Module.q<string>(-1914094646);
        var items = (await _HDz0J5AU3ydX6Vul9BYZfP2AGmR<_Xa8E6kDnrs8gWF6m506aAql0eUz>(url, -1).ConfigureAwait(false));
        // Distinct keeps the first occurrence of each name, so a user appearing on several items
        // is listed once.
        return items.Select(x => x.user_name).Distinct().ToList();
    }

    public async Task<List<Viewer>>
        GetViewers(string broadcasterId) {
        string url = Module.o<string>(-630232586) + broadcasterId + Module.o<string>(981487684);
        var items = await _HDz0J5AU3ydX6Vul9BYZfP2AGmR<_Xa8E6kDnrs8gWF6m506aAql0eUz>(url, -1).ConfigureAwait(false);
        // Duplicates are removed after conversion, using Viewer's own equality.
        return items.Select(x => x.ToViewer()).Distinct().ToList();
    }
}
