/*
 * Reloads the cached viewers from the viewer API and logs their count, and holds a chatters URL
 * template.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Twitch.ClientApi;
using Twitch.Common;

public partial class StoreClient : CacheBase
{
    /// <summary>
    /// Doubled braces leave a literal {0} placeholder for string.Format.
    /// </summary>
    public static readonly string DefaultChannel = $"{AccessPoint.TwitchApi.HttpsUrl}/group/user/{{0}}/chatters";

    private async Task FetchViewersAsync()
    {
        List<ChatCommand> viewerList = await viewerApi.GetViewersAsync();

        // Clearing first drops viewers missing from the new list.
        viewers.Clear();
        foreach (ChatCommand viewer in viewerList)
        {
            viewers.Add(viewer.GetKey(), viewer);
        }

        Log.Debug(string.Format("{0}: {1}", Username, viewers.Count));
    }
}
