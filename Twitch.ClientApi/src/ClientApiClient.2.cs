/*
 * Wraps client API calls so each reports success as a bool rather than throwing. The avatar upload
 * maps ApiRequestException to false; both settings updates check PageId first, log a warning and
 * return false if it fails, else forward it to UpdateSettingsAsync and count a non-null result as
 * success.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System.Linq;
using System.Threading.Tasks;

public partial class ClientApiClient
{
    public async Task<bool> SetUserProfileImageAsync(string Prefix, string Body)
    {
        // Prefix is appended unescaped as the oauth_token query value.
        var url = ClientApiEndpoints.ClientAPIUri + "users/profile/avatar?oauth_token=" + Prefix;

        var content = new JObject();
        content.Add("file", Body);

        try
        {
            var result = await InvokePostAsync<bool>(url, content).ConfigureAwait(false);

            return result;
        }
        catch (ApiRequestException)
        {
            return false;
        }
    }

    public async Task<bool> UpdateWithAllowedValueAsync(string Filter, bool enabled, int PageId)
    {
        if (!AllowedValues.Contains(PageId))
        {
            // {1} takes PageId and {0} the joined allowed list.
            Log.Warning(string.Format("Value {1} is not one of the allowed values {0}", string.Join(", ", AllowedValues), PageId));
            return false;
        }

        var result = await UpdateSettingsAsync(Filter, null, null, null, null, enabled, PageId, null, null, null).ConfigureAwait(false);

        return result != null;
    }

    public async Task<bool> UpdateWithRangedValueAsync(string Filter, bool IncludeHidden, int PageId)
    {
        // Inclusive bounds: 0 and 129600 pass, 129601 is rejected.
        if (PageId < 0 || PageId > 129600)
        {
            Log.Warning(string.Format("Value {0} is out of range", PageId));
            return false;
        }

        var result = await UpdateSettingsAsync(Filter, null, null, IncludeHidden, PageId, null, null, null, null, null).ConfigureAwait(false);

        return result != null;
    }
}
