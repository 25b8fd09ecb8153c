/*
 * Wraps prediction-related API calls: ending a prediction builds a JSON body and sends it as a
 * PATCH, listing items gathers every page, fetching one page passes an id, and a generic request
 * forwards a name. Every await uses ConfigureAwait(false).
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class ApiClient
{
    public async Task<ItemList> EndPredictionAsync(PredictionEndType endType, string channelId, Guid sessionId, Guid? fallbackSessionId)
    {
        // The enum name is upper-cased, so Resolved becomes "RESOLVED".
        string status = endType.ToString().ToUpperInvariant();

        JObject body = new JObject();
        body.Add(Module.p<string>(1538929463), channelId);
        body.Add(Module.q<string>(-1348749244), sessionId.ToString(Module.q<string>(1340852787)));
        body.Add(Module.o<string>(-1797261340), status);

        if (endType == PredictionEndType.Resolved)
        {
            // A null fallbackSessionId sends Guid.Empty as the outcome.
            Guid outcomeId = fallbackSessionId ?? Guid.Empty;
            // The indexer is used here, so an existing key is overwritten instead of throwing as
            // Add would.
            body[Module.s<string>(-1530465233)] = outcomeId.ToString(Module.o<string>(-1447626275));
        }

        Envelope<ItemList> response = await this.PatchAsync<Envelope<ItemList>>(Module.p<string>(-1098357765), body)
            .ConfigureAwait(false);

        // Returns the first returned item, or null when the list is empty.
        return response.Data.Count > 0 ? response.Data[0] : null;
    }

    public async Task<List<PredictionItem>> GetPredictionItemsAsync()
    {
        string path = Module.q<string>(938952187);
        return await this.GetAllPagesAsync<PredictionItem>(path, -1)
            .ConfigureAwait(false);
    }

    public async Task<DataPageResponse> GetItemAsync(int id) => await
        this.FetchPageAsync(Module.p<string>(-1263670781), id)
            .ConfigureAwait(false);

    public async Task<T> RequestAsync<T>(string name) => await
        this.SendAsync<T>(name, Module.r<string>(2070314317), null, Module.s<string>(-493589835))
            .ConfigureAwait(false);
}
