/*
 * Three async helpers build requests and hand them to shared loader methods. The first puts
 * encoded user text into a query URL. The second sends a JSON body only for ids in knownIds and is
 * true when exactly one data item returns. The third sends UpdateAsync a body holding only the
 * flags given.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

public partial class PageLoader
{
    public async Task<List<Page>> GetModeratedChannelsAsync(string queryText)
    {
        // Encoding stops characters such as & or spaces from breaking the query string.
        string url = "https://api.twitch.tv/helix/users/follows?first=20&to_id=" + WebUtility.UrlEncode(queryText);
        var channels = await GetStuffFromJsonPathAsync<Page>(url, -1).ConfigureAwait(false);

        return channels;
    }

    public async Task<bool> IsUserAChannelModerator(string searchTerm, int pageIndex)
    {
        // Unknown ids return false without sending any request.
        if (!knownIds.Contains(pageIndex))
        {
            return false;
        }

        JObject jsonRequest = new JObject();
        jsonRequest[Module.LookupText<string>(814062424)] = searchTerm;
        jsonRequest[Module.LookupPrefix<string>(522318449)] = pageIndex;
        string url = Module.LookupUrl<string>(-1866508544);
        var checkResult = await function<ApiResponse<object>>(url, jsonRequest).ConfigureAwait(false);

        // Zero or several returned items both give false.
        return checkResult.Data.Count == 1;
    }

    public async Task<PageItem4> UpdateFlagsAsync(string id, string name, bool? flagOne, bool? flagTwo, bool? flagThree)
    {
        // With no flag given there is nothing to send, so UpdateAsync is never called.
        if (!flagOne.HasValue && !flagTwo.HasValue && !flagThree.HasValue)
        {
            return null;
        }

        JObject jsonRequest = new JObject();
        // Only flags that have a value become keys, so flagOne=true with the others null sends a
        // one-key body.
        if (flagOne.HasValue)
        {
            jsonRequest[Module.LookupText<string>(-1919873347)] = flagOne == true;
        }
        if (flagTwo.HasValue)
        {
            jsonRequest[Module.LookupText<string>(-233520791)] = flagTwo == true;
        }
        if (flagThree.HasValue)
        {
            jsonRequest[Module.LookupSeparator<string>(-1731663665)] = flagThree == true;
        }

        var response = await UpdateAsync(id, name, jsonRequest);
        return response;
    }
}
