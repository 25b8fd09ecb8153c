/*
 * Three async wrappers over the client's HTTP helpers. FetchPageAsync turns a JSON response into a
 * CallResult. ReadPageDataAsync looks up a channel by name, then reads a page with its id.
 * DeletePageAsync builds a URL and returns the delete outcome.
 */
using Serilog;
using System.Net;
using System.Threading.Tasks;

public partial class ApiClient
{
    public async Task<CallResult> FetchPageAsync(string path, string pageKey)
    {
        CallResult result = null;
        string url = "" + path + "" + pageKey;

        try
        {
            DataResponse<CallResult> response = await GetJsonAsync<DataResponse<CallResult>>(url).ConfigureAwait(false);
            // Takes only the first element of Data; success is flagged only after the request and
            // this indexing both succeed.
            result = response.Data[0];
            result.SetSuccess(true);
        }
        catch (ApiException e)
        {
            // Only BadRequest and Conflict produce an error result; any other ApiException status
            // leaves result null, so callers receive null.
            if (e.GetStatusCode() == HttpStatusCode.BadRequest)
            {
                Log.Error("" + pageKey + "" + e.Message + "");
                result = new CallResult();
                result.SetError(e.Message);
            }
            else if (e.GetStatusCode() == HttpStatusCode.Conflict)
            {
                Log.Error("");
                result = new CallResult();
                result.SetError(e.Message);
            }
        }

        return result;
    }

    public async Task<CallResult> ReadPageDataAsync(string pageKey, string pageName)
    {
        CallResult result = null;

        Viewer viewer = await GetChannelByName(pageKey).ConfigureAwait(false);
        // If the channel lookup yields null, no page read happens and the method returns null.
        if (viewer != null)
        {
            result = await ReadPageAsync(pageName, viewer.GetId().ToString()).ConfigureAwait(false);
        }

        return result;
    }

    public async Task<bool> DeletePageAsync(string baseUrl, string pageName)
    {
        // baseUrl is placed into the URL twice, before pageName.
        string url = string.Concat(new string[] { "", baseUrl, "", baseUrl, "", pageName });

        return await Delete(url).ConfigureAwait(false);
    }
}
