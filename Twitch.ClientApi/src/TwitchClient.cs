/*
 * Looks up a single record by page id and renames one key to another, both through the class's
 * shared RequestAsync helpers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System.Linq;
using System.Threading.Tasks;

public partial class TwitchClient
{
    private static readonly JsonSerializer Serializer = new JsonSerializer();

    private async Task<ModeratorMessage> GetRecordAsync(string baseUrl, string pageId)
    {
        var url = "" + baseUrl + "" + baseUrl;
        var body = new JObject();
        body.Add("", pageId);

        var envelope = await RequestAsync<Envelope<ModeratorMessage>>(url, body).ConfigureAwait(false);
        // Only an envelope holding exactly one item is a hit; zero or several items log a warning
        // and return null.
        if (envelope.Data.Count == 1)
            return envelope.Data.First();

        Log.Warning("" + baseUrl + "" + pageId);
        return null;
    }

    private async Task<bool> RenameAsync(string sourceKey, string targetKey)
    {
        // Identical keys return false without sending a request.
        if (sourceKey == targetKey)
            return false;

        var url = "" + sourceKey + "" + targetKey;
        return await RequestAsync(url, (JObject)null).ConfigureAwait(false);
    }
}
