using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class ClientApiManager
{
    public async Task<bool> SendChatMessage(string key, string primaryText, string secondaryText)
    {
        // A viewer that cannot be found ends the call with false before anything is sent.
        var viewer = await GetViewerAsync(key).ConfigureAwait(false);
        if (viewer == null)
        {
            return false;
        }

        return await SendToViewerAsync(primaryText, secondaryText, viewer.GetText()).ConfigureAwait(false);
    }

    public async Task<bool> PostJsonValue(string firstPart, string secondPart, string jsonValue)
    {
        // The path is built by plain concatenation, so parts are inserted exactly as given.
        var url = @"[unreadable]" + firstPart + @"[unreadable]" + secondPart;
        var payload = new JObject();
        // The value is stored as a JSON string property, not parsed as JSON.
        payload[@"[unreadable]"] = jsonValue;

        return await PostJsonAsync(url, payload).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns false on either logged failure type; any other exception propagates to the caller.
    /// </summary>
    private async Task<bool> CheckPage(string firstSegment, string secondSegment, string thirdSegment)
    {
        try
        {
            var uri = @"[unreadable]" + firstSegment + @"[unreadable]" + secondSegment + @"[unreadable]" + thirdSegment;
            return await SendRequestAsync<bool>(uri).ConfigureAwait(false);
        }
        catch (UnsuccessfulResponseException)
        {
            Log.Error(@"[unreadable]" + thirdSegment + @"[unreadable]");
        }
        catch (HttpStatusException ex)
        {
            // Logs the status code and message alongside the third segment.
            Log.Error(string.Format(@"[unreadable] {0} {1} {2}", thirdSegment, ex.GetStatusCode(), ex.Message));
        }

        return false;
    }
}
