/*
 * Builds a URL from a field name, a value and an ordering, posts a JSON body to it and returns the
 * hit only when exactly one comes back. SaveDocumentAsync and PostFieldsAsync differ only in the
 * constant they store under the same body key before calling ExecuteCommand, while PostJsonAsync
 * sends the boolean to PatchEntry instead.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
    public async Task<SearchHit> ExecuteCommand(string fieldName, string fieldValue, string orderBy, JObject body)
    {
        // Fixed segments sit between the three arguments, so their order here sets the URL's
        // shape.
        var url = string.Concat(new string[]
        {
            Module.p<string>(-185093900),
            fieldName,
            Module.q<string>(1559661898),
            fieldValue,
            Module.p<string>(-262086980),
            orderBy
        });
        var result2 = await PostAsync<ApiListResponse<List<SearchHit>>>(url, body).ConfigureAwait(false);
        // Zero hits or two hits both yield null.
        SearchHit result = ((result2.Data.Count != 1)
            ? null
            : result2.Data[0]);
        return result;
    }

    public async Task<SearchHit> SaveDocumentAsync(string scope, string key, string value)
    {
        var body = new JObject();
        body[Module.s<string>(1459310204)] = ((JToken)Module.o<string>(1431613808));
        // Scope fills the field name, key the value and value the ordering.
        return await ExecuteCommand(scope, key, value, body).ConfigureAwait(false);
    }

    public async Task<SearchHit> PostFieldsAsync(string scope, string key, string value)
    {
        var body = new JObject();
        body[Module.s<string>(1459310204)] = ((JToken)Module.o<string>(694086263));
        return await ExecuteCommand(scope, key, value, body).ConfigureAwait(false);
    }

    public async Task<ApiItem2> PostJsonAsync(string path, string identifier, bool enabled)
    {
        var body = new JObject();
        body[Module.r<string>(-786558838)] = ((JToken)enabled);
        return await PatchEntry(path, identifier, body).ConfigureAwait(false);
    }
}
