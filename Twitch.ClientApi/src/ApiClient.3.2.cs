/*
 * Passes the page name and data to SendPageRequest, with isEnabled sent as the includeIsDJ
 * setting, and returns the resulting page item.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Model;

public partial class ApiClient
{
    public async Task<PageItem> DirectoryPage_Game(string pageName, string pageData, bool isEnabled)
    {
        var settings = new JObject();
        settings["includeIsDJ"] = isEnabled;

        return await SendPageRequest(pageName, pageData, settings).ConfigureAwait(false);
    }
}
