/*
 * Passes the page name and data to SendPageRequest, with isEnabled carried as the
 * includeLegacyTags setting, and returns the resulting page item unchanged.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Model;

public partial class ApiClient
{
    public async Task<PageItem> EmbedLandingPage_EmbeddedFeatured(string pageName, string pageData, bool isEnabled)
    {
        var settings = new JObject();
        settings["includeLegacyTags"] = isEnabled;

        return await SendPageRequest(pageName, pageData, settings).ConfigureAwait(false);
    }
}
