/*
 * Runs API requests. Three private helpers report only whether QueryAsync returned a non-null
 * result, and differ in which arguments receive flag and count. FetchAsync builds a URL from
 * baseUrl and resourceId, returns the first item of the response, and turns BadRequest or Conflict
 * failures into an ItemResult that carries the error message.
 */
using System;
using System.Net;
using System.Threading.Tasks;

public partial class ApiClient
{
    private async Task<bool> ProbeAsync(string path, bool flag)
    {
        var result = await QueryAsync(path, null, (int?)null, null, (int?)null, null, (int?)null, (bool?)null, flag, (bool?)null).ConfigureAwait(continueOnCapturedContext: false);
        return result != null;
    }

    private async Task<bool> ExistsAsync(string path, bool flag, int count)
    {
        var result = await QueryAsync(path, flag, count, (bool?)null, (int?)null, null, (int?)null, (bool?)null, null, (bool?)null).ConfigureAwait(continueOnCapturedContext: false);
        return result != null;
    }

    private async Task<bool> ValidateAsync(string path, bool flag)
    {
        var result = await QueryAsync(path, null, (int?)null, null, (int?)null, null, (int?)null, (bool?)null, null, flag).ConfigureAwait(continueOnCapturedContext: false);
        return result != null;
    }

    public async Task<ItemResult> FetchAsync(string baseUrl, string resourceId)
    {
        ItemResult result = null;
        try
        {
            // Only the first item of the response is kept, and it is marked finished before it is
            // returned.
            result = (await GetAsync<ApiResponse<ItemResult>>(Module.o<string>(-1489704977) + baseUrl + Module.s<string>(-174724377) + resourceId).ConfigureAwait(continueOnCapturedContext: false)).Items[0];
            result.SetFinished(true);
            return result;
        }
        catch (ApiException ex)
        {
            // A 400 response is logged with the resource id and the exception message. The caller
            // then gets a new, unfinished ItemResult holding that message.
            if (ex.GetStatusCode() == HttpStatusCode.BadRequest)
            {
                Serilog.Log.Error(Module.p<string>(915470619) + resourceId + Module.p<string>(535845824) + ex.Message + Module.q<string>(884835750));
                result = new ItemResult();
                result.SetMessage(ex.Message);
                return result;
            }
            // A 409 response gets the same kind of result, but it is logged with fixed text only.
            if (ex.GetStatusCode() == HttpStatusCode.Conflict)
            {
                Serilog.Log.Error(Module.p<string>(376035926));
                result = new ItemResult();
                result.SetMessage(ex.Message);
                return result;
            }
            // Any other status code returns result here, which is still null if the request itself
            // threw.
            return result;
        }
    }
}
