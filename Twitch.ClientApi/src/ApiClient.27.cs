/*
 * Wraps three API calls on the partial ApiClient, each returning false or null when an
 * ApiException occurs. The two patch methods send a one-property JSON body through Patch. The
 * chatter lookup returns the first entry from GetList only after ValidateKeyAsync accepts its key
 * for the endpoint.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Common;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class ApiClient
{
    public async Task<bool> PatchValueAsync(string key, string content)
    {
        var url = Module.p<string>(-129485435) + key;
        var jsBody = new JObject();
        jsBody.Add(Module.o<string>(-417030583), content);
        try
        {
            // Only ApiException is caught, so other exceptions still reach the caller.
            return await Patch<bool>(url, jsBody).ConfigureAwait(false);
        }
        catch (ApiException)
        {
            return false;
        }
    }

    public async Task<Chatter> GetChatterAsync(string name, string endpoint)
    {
        try
        {
            var url = Module.s<string>(70472253) + WebUtility.UrlEncode(name);
            var chatters = await GetList<Chatter>(url, -1).ConfigureAwait(false);
            // An empty list is logged as a warning. A first entry whose key fails validation falls
            // through to null without a log entry.
            if (chatters.Count > 0)
            {
                var firstItem = chatters.First();
                if (await ValidateKeyAsync(endpoint, firstItem.GetKey()).ConfigureAwait(false))
                    return firstItem;
            }
            else
            {
                Log.Warning(Module.r<string>(-1754793879) + name);
            }
        }
        catch (ApiException)
        {
            return null;
        }
        return null;
    }

    public async Task<bool> PatchNamesAsync(List<string> names, string route)
    {
        // At most 10 names are allowed; with 11, for example, the method returns false before any
        // name check or request.
        if (names.Count > 10)
        {
            Log.Error(string.Format(Module.o<string>(-417483793), names.Count));
            return false;
        }

        // Names for which IsLongName returns true are collected, so the error reports their count
        // and the joined names together.
        var invalidNames = names.Where(IsLongName).ToList();
        if (invalidNames.Count > 0)
        {
            Log.Error(string.Format(Module.r<string>(-2118248525), invalidNames.Count, string.Join(Module.s<string>(-2104965998), invalidNames)));
            return false;
        }

        var url = Module.r<string>(457471507) + route;
        var jsBody = new JObject();
        jsBody.Add(Module.r<string>(-1837444948), JArray.FromObject(names));
        try
        {
            return await Patch<bool>(url, jsBody).ConfigureAwait(false);
        }
        catch (ApiException)
        {
            return false;
        }
    }
}
