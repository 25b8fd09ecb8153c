/*
 * Posts a sequence of items as a JSON clips array to a URL built from the key, returning Post's
 * boolean result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Model;

public partial class ApiClient
{
    public async Task<bool> CreateClip(string key, IEnumerable<string> items)
    {
        // The key is appended as given, so "abc" gives "clips/abc".
        var url = "clips/" + key;

        var clipsSettings = new JObject();
        var clips = new JArray();
        // Items keep their input order, and an empty sequence sends an empty array.
        foreach (var item in items)
            clips.Add(item);
        clipsSettings["clips"] = clips;

        return await Post<bool>(url, clipsSettings).ConfigureAwait(false);
    }
}
