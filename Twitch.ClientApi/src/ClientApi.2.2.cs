using Newtonsoft.Json.Linq;
using Serilog;
using System.Threading.Tasks;

public partial class ClientApi
{
    /// <summary>
    /// Sends a request for the given resource and logs any failure
    /// </summary>
    /// <param name="resource">The first part of the request path</param>
    /// <param name="id">The second part of the request path</param>
    /// <param name="value">The last part of the request path</param>
    public async Task<bool> SendAndLog(string resource, string id, string value)
    {
        // Only ResponseException and ApiException are caught here; any other exception still
        // propagates to the caller.
        try
        {
            string url = string.Concat(new string[] { "", resource, "", id, "", value });
            return await GetResponse<bool>(url).ConfigureAwait(false);
        }
        catch (ResponseException)
        {
            Log.Error("" + value + "");
        }
        catch (ApiException apiEx)
        {
            Log.Error(string.Format("", value, apiEx.ResponseCode, apiEx.Message));
        }
        // Reached only after a caught failure has been logged, so false means the request failed.
        return false;
    }

    /// <summary>
    /// Posts a single value in json format
    /// </summary>
    /// <param name="resource">The first part of the request path</param>
    /// <param name="id">The second part of the request path</param>
    /// <param name="value">The value to post</param>
    public async Task<bool> SendJsonValue(string resource, string id, string value)
    {
        string url = "" + resource + "" + id;
        var jObject = new JObject();
        jObject[""] = value;
        // Unlike SendAndLog, nothing here is caught or logged, so exceptions from PostJson reach
        // the caller.
        return await PostJson(url, jObject).ConfigureAwait(false);
    }
}
